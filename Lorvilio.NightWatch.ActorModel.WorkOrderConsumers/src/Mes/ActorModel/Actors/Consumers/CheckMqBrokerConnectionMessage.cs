/*
 * Payload-free timer tick that makes subscriber actors recheck their broker connection.
 */
namespace Lorvilio.Mes.ActorModel.Actors.Consumers;

internal class CheckMqBrokerConnectionMessage
{
}
