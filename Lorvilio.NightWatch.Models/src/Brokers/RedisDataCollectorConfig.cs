using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.Models.Brokers
{
    /// <summary>
    /// Redis pub/sub as a data source: the collector subscribes to Channel.
    /// </summary>
    public class RedisDataCollectorConfig : MqDataCollectorConfigBase
    {
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RedisConnectionConfig Connection { get; set; } = new RedisConnectionConfig();

        public string Channel { get; set; }

        public bool IsValid() => (Connection?.IsValid() ?? false) && !String.IsNullOrWhiteSpace(Channel);
    }
}
