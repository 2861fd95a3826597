namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Message broker types.
    /// </summary>
    public enum MqBrokerTypes
    {
        /// <summary>
        /// Not a Message broker.
        /// </summary>
        None = 0,
        /// <summary>
        /// MQTT message queue. 1883 or 3883.
        /// </summary>
        Mqtt = 10,
        /// <summary>
        /// RabbitMQ message queue. 5672.
        /// </summary>
        RabbitMQ = 20,
        /// <summary>
        /// Redis message queue. 6379.
        /// </summary>
        Redis = 30,
    }
}
