/*
 * Has no fields or members, so an instance carries nothing beyond its type.
 */
namespace Lorvilio.Mes.ActorModel.Messages;

internal class CounterSliceTimerMessage
{
}
