/*
 * A message class with no members; receivers can only match on its type.
 */
namespace Lorvilio.Mes.ActorModel.Messages;

public class AttemptEasyMesSync
{
    
}
