/*
 * Records who triggered the request and when it was requested, nothing more.
 */
namespace Lorvilio.Mes.ActorModel.Messages;

internal class SavePulseCounterSlicesMessage
{
	public string TriggeredBy { get; set; }
	public DateTimeOffset RequestedOn { get; set; }
}
