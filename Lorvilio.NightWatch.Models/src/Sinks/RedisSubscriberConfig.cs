/*
 * Configures a Redis work-order subscriber whose SinkType is fixed to Redis and whose SinkKind is
 * fixed to Integration and read-only in the grid. It adds a connection-check interval, a
 * Configuration string and an optional database number.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public sealed class RedisSubscriberConfig : MqConfigBase
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.Redis;
        
        [ReadOnly(true)]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind => SinkKinds.Integration;

        private int _CheckConnectionIntervalInSeconds = 5;
        [Category("Connection")]
        public int CheckConnectionIntervalInSeconds
        {
            get => _CheckConnectionIntervalInSeconds;
            // Zero or a negative value falls back to 5 seconds; for example, -1 reads as 5.
            set => _CheckConnectionIntervalInSeconds = value <= 0 ? 5 : value;
        }
        
        public string Configuration { get; set; }
        
        //use same database no with publish
        private int? _redisDatabaseNo;
        [Category("Connection")]
        [DisplayName("Redis Database No")]
        [Description("Optional")]
        public int? RedisDatabaseNo
        {
            get => _redisDatabaseNo;
            // Uses the same coercion as the sink's RedisDatabaseNo: null and non-positive values
            // read back as null.
            set => _redisDatabaseNo = value is <= 0 ? null : value;
        }
    }
}
