/*
 * Plain carriers that pair an outgoing message with its destination, for Service Bus and RabbitMQ.
 */
using Azure.Messaging.ServiceBus;

namespace Lorvilio.NightWatch.ActorModel.Support
{
    public class AzureServiceBusMessageTopicQueue
    {
        public string TopicOrQueueName { get; set; }
        public ServiceBusMessage Message { get; set; }
    }
    public class RabbitMessage
    {
        public byte[] Body { get; private set; }
        public string RoutingKey { get; private set; }
        public string Exchange { get; set; }
        /// <summary>
        /// The body is encoded to UTF-8 once here. Body and RoutingKey can be set only by this
        /// constructor, while Exchange stays settable.
        /// </summary>
        public RabbitMessage(string exchange, string routingKey, string body)
        {
            Body = System.Text.Encoding.UTF8.GetBytes(body);
            RoutingKey = routingKey;
            Exchange = exchange;
        }
    }
}
