namespace Lorvilio.Mes.ActorModel.Models;

/// <summary>
/// Request raised by processors to publish a state change, optionally with a counter snapshot.
/// </summary>
public class PublishStateChangeToBrokerEventArgs
{
    /// <summary>
    /// MQTT topic or first value of the "routing key" for RabbitMQ topic exchange.
    /// For example as: ("lorvilio.signals", "signal.stoppage")
    /// </summary>
    public (string mqttTopic, string rabbitMqRoutingKey) Topic { get; set; }
    
    /// <summary>
    /// When true, the publisher also takes a counter snapshot, labelled by
    /// TakeCounterSnapshotTriggeredBy.
    /// </summary>
    public bool TakeCounterSnapshot { get; set; }
    
    public string? TakeCounterSnapshotTriggeredBy { get; set; }

    public object Data { get; set; }
}
