/*
 * Defines messages that pair a broker payload with an (MQTT topic, RabbitMQ routing key) tuple,
 * plus an extension that wraps a value with Wrap and builds such a message from it. The generic
 * subclass only narrows the payload type to BrokerPayload<TData>, and both values are fixed at
 * construction.
 */
using Lorvilio.Mes.Model.Dto;

namespace Lorvilio.Mes.ActorModel.Messages
{
    public abstract class BrokerPublishMessageBase
    {
        /// <summary>
        /// MQTT topic or first value of the "routing key" for RabbitMQ topic exchange.
        /// For example as: ("lorvilio.signals", "signal.stoppage")
        /// </summary>
        public (string mqttTopic, string rabbitMqRoutingKey) RoutingKeyOrTopic { get; }

        public BrokerPayloadBase Payload { get; }


        public BrokerPublishMessageBase(BrokerPayloadBase payload, (string mqttTopic, string rabbitMqRoutingKey) routingKeyOrTopic)
        {
            RoutingKeyOrTopic = routingKeyOrTopic;
            Payload           = payload;
        }
    }

    public class BrokerPublishMessage<TData> : BrokerPublishMessageBase
    {
        public BrokerPublishMessage(
            BrokerPayload<TData> data, 
            (string mqttTopic, string rabbitMqRoutingKey) routingKeyOrTopic) : base(data, routingKeyOrTopic)
        {
        }
    }

    public static class BrokerPublishMessageExtensions
    {
        /// <summary>
        /// Returns null instead of a message whenever Wrap yields null, so callers must check the
        /// result before publishing.
        /// </summary>
        public static BrokerPublishMessage<TData>? ToBrokerPublishMessage<TData>(this TData? data, (string, string) routingKeyOrTopic)
        {
            var a = data.Wrap<TData>();
            if (a == null) 
            {
                return null;
            }
            var b = new BrokerPublishMessage<TData>(a, routingKeyOrTopic);
            return b;
        }
    }
}
