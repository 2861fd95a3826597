using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Rabbit-specific queue and exchange settings for a published topic. Queue and exchange are
    /// durable by default.
    /// </summary>
    public sealed class RabbitTopic : MqPubTopicBase
    {
        /// <summary>
        /// If true the queue will not be available for public access
        /// </summary>
        [Category("Queue")]
        public bool QueueExclusive { get; set; } = false;
        /// <summary>
        /// if true, the queue will be deleted when the last subscriber unsubscribes from the queue. Note that if the queue had no subscriber to begin with, it won't be deleted.
        /// </summary>
        [Category("Queue")]
        public bool QueueAutoDelete { get; set; } = false;
        
        /// <summary>
        /// Null means no message TTL is set on the queue.
        /// </summary>
        [DisplayName("Message Time To Live (Milliseconds)")]
        [Description("A message that has been in the queue for longer than the configured TTL is said to be dead.")]
        [Category("Queue")]
        public int? QueueMessageTtlInMilliseconds { get; set; }
        
        [Category("Exchange")]
        public bool ExchangeAutoDelete { get; set; } = false;


        /// <summary>
        /// Routing key = Subscription topic
        /// </summary>
        public string RoutingKey(Guid tenantId, Guid instanceId, SinkKinds sinkKind, string descriptor)
        {
            // Routing key and queue name are built the same way, so a queue bound with its routing
            // key matches the topic. Changing one format without the other breaks the
            // subscription.
            return $"nw_{tenantId}_{instanceId}_{sinkKind.GetCode()}_{descriptor}";
        }
        public string QueueName(Guid tenantId, Guid instanceId, SinkKinds sinkKind, string descriptor)
        {
            return $"nw_{tenantId}_{instanceId}_{sinkKind.GetCode()}_{descriptor}";
        }

        [Category("Queue")]
        public bool QueueDurable { get; set; } = true;

        [Category("Exchange")]
        public string ExchangeName { get; set; } = "nw";
        [Category("Exchange")]
        public bool ExchangeDurable { get; set; } = true;
    }
}
