namespace Lorvilio.Mes.ActorModel.Models;

/// <summary>
/// Raised by the processors when a state change is to be published to the broker.
/// </summary>
public delegate void PublishStateChangeToBrokerEventHandler(object sender, PublishStateChangeToBrokerEventArgs e);
