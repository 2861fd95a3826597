/*
 * Counter status input whose Id is nullable, unlike MesCounterStatusDto.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterStatusCreateOrUpdateDto : MesCounterStatusBaseDto
{
    public Guid? Id { get; set; }
}
