/*
 * Defines MQTT settings in three shapes. MqttSubscriberConfig is a subscriber connection that
 * other configs list, MqttSinkConfig is a publishing sink with a list of MqttTopic entries, and
 * MqttTopic adds a QoS level to the base topic settings. Both connection types keep their own
 * copies of the pending-message, reconnect-delay and clean-session settings, with identical
 * defaults.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public sealed class MqttSubscriberConfig : MqConfigBase
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.MQTT;

        [Category("Publish")]
        public Int32? MaxPendingMessages { get; set; } = 1000;

        [Category("Connection")]
        public Int32? AutoReconnectDelayInSeconds { get; set; } = 10;

        [Category("Connection")]
        public Boolean CleanSession { get; set; } = true;

        [Category("Connection")]
        public Int32 CheckConnectionIntervalInSeconds
        {
            get => _CheckConnectionIntervalInSeconds;
            // Zero or negative values are replaced by 5, so 0 becomes 5, -3 becomes 5 and 12 stays
            // 12; the backing field also starts at 5.
            set => _CheckConnectionIntervalInSeconds = value <= 0 ? 5 : value;
        }

        private Int32 _CheckConnectionIntervalInSeconds = 5;

        /// <summary>
        /// Overrides only the getter, so writes reach the base setter but reads always return
        /// Integration.
        /// </summary>
        [ReadOnly(true)]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind => SinkKinds.Integration;
    }

    public sealed class MqttSinkConfig : MqSinkConfigBase<MqttTopic>
    {
        public override string type => "mqtt_sink";

        [JsonConverter(typeof(JsonStringEnumConverter))]
        [DisplayName("Sink Type")]
        public override SinkTypes SinkType => SinkTypes.MQTT;

        [Category("Publish")]
        [DisplayName("Max Pending Messages")]
        public Int32? MaxPendingMessages { get; set; } = 1000;

        [Category("Connection")]
        [DisplayName("Auto Reconnect Delay In Seconds")]
        public Int32? AutoReconnectDelayInSeconds { get; set; } = 10;

        [Category("Connection")]
        [DisplayName("Clean Session")]
        public Boolean CleanSession { get; set; } = true;

        /// <summary>
        /// Defaults to MQTTnet's V311.
        /// </summary>
        [Category("Protocol")]
        [DisplayName("Protocol Version")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public MQTTnet.Formatter.MqttProtocolVersion ProtocolVersion { get; set; } = MQTTnet.Formatter.MqttProtocolVersion.V311;

        [ReadOnly(true)]
        [JsonIgnore]
        public Boolean ProtocolSupportsContentType => (Int32)this.ProtocolVersion >= 5;
    }

    public sealed class MqttTopic : MqPubTopicBase
    {
        /// <summary>
        /// Has no initializer, so QoS defaults to AtMostOnce (0).
        /// </summary>
        [Category("Publish")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public MQTTnet.Protocol.MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }
    }
}
