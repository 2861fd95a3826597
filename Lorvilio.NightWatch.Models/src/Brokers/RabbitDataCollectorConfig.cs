using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.Models.Brokers
{
    /// <summary>
    /// RabbitMQ broker as a data source: QueueName is bound to ExchangeName with RoutingKey.
    /// </summary>
    public class RabbitDataCollectorConfig : MqDataCollectorConfigBase
    {
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RabbitConnectionConfig Connection { get; set; } = new RabbitConnectionConfig();

        public string QueueName { get; set; }

        public string ExchangeName { get; set; }

        public string RoutingKey { get; set; }

        public bool IsValid() => (Connection?.IsValid() ?? false)
            && !String.IsNullOrWhiteSpace(QueueName) && !String.IsNullOrWhiteSpace(ExchangeName);
    }
}
