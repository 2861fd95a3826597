using Akka.Actor;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.ActorModel.Commons.Events;

/// <summary>
/// Readings that changed since the last pass (or every reading of a subscription-model device).
/// Also sent to a remote MES actor.
/// </summary>
public class CollectorDataReceivedEvent
{
    public CollectorDataReceivedEvent(DataReadingResult payload)
    {
        Payload = payload;
    }

    public DataReadingResult Payload { get; }

    /// <summary>The data collector actor that published the readings.</summary>
    public IActorRef Sender { get; set; }
}
