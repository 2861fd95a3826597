/*
 * Has no fields or members; the type itself is the whole message.
 */
namespace Lorvilio.Mes.ActorModel.Messages;

internal class PulseCounterTimerMessage
{
}
