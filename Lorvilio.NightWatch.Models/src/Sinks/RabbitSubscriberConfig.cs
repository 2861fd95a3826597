/*
 * Defines RabbitMQ settings in two shapes. RabbitSubscriberConfig is a subscriber connection with
 * a virtual host and a connection-check interval, and RabbitSinkConfig is a publishing sink with
 * RabbitTopic entries. The subscriber's IsValid extends the base check by also requiring a virtual
 * host, while the sink keeps the base check.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public sealed class RabbitSubscriberConfig : MqConfigBase
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.RabbitMQ;

        [Category("Connection")]
        public String VirtualHost { get; set; }


        [Category("Connection")]
        public Int32 CheckConnectionIntervalInSeconds
        {
            get => _CheckConnectionIntervalInSeconds;
            // Zero or negative values fall back to 5 seconds, the same as the field's initial
            // value.
            set => _CheckConnectionIntervalInSeconds = value <= 0 ? 5 : value;
        }

        private Int32 _CheckConnectionIntervalInSeconds = 5;

        /// <summary>
        /// Getter-only override: the inherited setter still runs, but reads return Integration.
        /// </summary>
        [ReadOnly(true)]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind => SinkKinds.Integration;

        /// <summary>
        /// Valid only with a non-blank server, a positive port and a non-blank VirtualHost.
        /// </summary>
        public override Boolean IsValid()
        {
            return base.IsValid() && !string.IsNullOrWhiteSpace(VirtualHost);
        }
    }

    public sealed class RabbitSinkConfig : MqSinkConfigBase<RabbitTopic>
    {
        public override string type => "rabbitmq_sink";

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.RabbitMQ;

        [Category("Connection")]
        public String VirtualHost { get; set; }

    }
}
