using Akka.Actor;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.ActorModel.Commons.Messages;

/// <summary>
/// Every reading of a collection pass, before change filtering. Also sent to a remote MES actor.
/// </summary>
public class CollectorDataMessage
{
    public CollectorDataMessage(DataReadingResult payload)
    {
        Payload = payload;
    }

    public DataReadingResult Payload { get; }

    /// <summary>The data collector actor that published the readings.</summary>
    public IActorRef Sender { get; set; }
}
