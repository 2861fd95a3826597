/*
 * Configures a Redis publish sink that uses RedisTopic topics. It reports SinkTypes.Redis and the
 * "redis_sink" type string, and adds chart-data publishing and an optional database number. Both
 * numeric setters coerce invalid input rather than throwing.
 */
using System.ComponentModel;
using Lorvilio.NightWatch.Commons;
using System.Text.Json.Serialization;
using static Lorvilio.NightWatch.Commons.UtilityExtensions;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public sealed class RedisSinkConfig : MqSinkConfigBase<RedisTopic>
    {
        private const int DEFAULT_CHART_DATA_POINTS = 25;
        private const int MAX_CHART_DATA_POINTS = 100;

        public override string type => "redis_sink";
        
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.Redis;

        private int _maxChartDataPoints = DEFAULT_CHART_DATA_POINTS;

        [Category("Chart Data")]
        [DisplayName("Publish Chart Data")]
        [Description("Publish Chart Widget data to Redis." +
                     "\r\nEffective only when SinkKind is set to Integration.")]
        public bool PublishChartData { get; set; }

        [Category("Chart Data")]
        [DisplayName("Chart Data Point Count")]
        [Description("Maximum number of chart data point that will be stored in Redis." +
                     "\r\nMin value is 10, Max value is 100." +
                     "\r\nEffective only when SinkKind is set to Integration and Publish Chart Data is set to true.")]
        public int MaxChartDataPointCount
        {
            get => _maxChartDataPoints;
            set
            {
                // Values above 100 clamp to 100, but values below 10 reset to the default 25
                // rather than to 10. For example, 150 reads as 100, 5 as 25 and 10 as 10.
                if (value > MAX_CHART_DATA_POINTS)
                    _maxChartDataPoints = MAX_CHART_DATA_POINTS;
                else if (value < 10)
                    _maxChartDataPoints = DEFAULT_CHART_DATA_POINTS;
                else
                    _maxChartDataPoints = value;
            }
        }


        //use same database no with Subscribe
        private int? _redisDatabaseNo;
        [Category("Publish")]
        [DisplayName("Redis Database No")]
        [Description("Optional")]
        public int? RedisDatabaseNo
        {
            get => _redisDatabaseNo;
            // Null stays null because it does not match the <= 0 pattern. Zero or a negative value
            // becomes null, so 0 means unset, while 3 stays 3.
            set => _redisDatabaseNo = value is <= 0 ? null : value;
        }
    }
}
