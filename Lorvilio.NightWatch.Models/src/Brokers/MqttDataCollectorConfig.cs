/*
 * Describes an MQTT subscription source: the broker connection plus the topic and QoS level used
 * to subscribe.
 */
using MQTTnet.Protocol;
using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.Models.Brokers
{
    /// <summary>
    /// MQTT broker as a data source: the collector subscribes to Topic.
    /// </summary>
    public class MqttDataCollectorConfig : MqDataCollectorConfigBase
    {
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public MqttConnectionConfig Connection { get; set; } = new MqttConnectionConfig();

        public string Topic { get; set; }

        /// <summary>
        /// Stored in JSON by its enum name.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public MqttQualityOfServiceLevel QOS { get; set; }

        /// <summary>
        /// A null Connection makes the config invalid, and so does a blank Topic.
        /// </summary>
        public bool IsValid() => (Connection?.IsValid() ?? false) && !String.IsNullOrWhiteSpace(Topic);
    }
}
