namespace Lorvilio.Mes.ActorModel.Messages;

/// <summary>
/// Message to tell the MqBrokerActor that it needs to check the broker connection status.
/// </summary>
public record CheckMqBrokerConnectionMessage;
