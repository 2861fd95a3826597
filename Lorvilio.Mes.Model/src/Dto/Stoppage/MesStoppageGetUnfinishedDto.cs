/*
 * Adds no members to CoreMesBaseDto, so only its type differs.
 */
namespace Lorvilio.Mes.Model.Dto.Stoppage;

public class MesStoppageGetUnfinishedDto : CoreMesBaseDto
{
    
}
