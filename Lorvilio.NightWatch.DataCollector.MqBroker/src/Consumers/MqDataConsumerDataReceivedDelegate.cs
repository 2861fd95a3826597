namespace Lorvilio.NightWatch.DataCollector.MqBroker.Consumers
{
    /// <summary>
    /// Raised by a consumer for each set of readings deserialized from one broker message.
    /// </summary>
    public delegate void MqDataConsumerDataReceivedDelegate(object sender, MqDataPayload payload);
}
