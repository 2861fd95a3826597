/*
 * Has no fields or members, so receiving it carries only its type.
 */
namespace Lorvilio.Mes.ActorModel.Messages;
internal class MesHeartbeatMessage
{
}
