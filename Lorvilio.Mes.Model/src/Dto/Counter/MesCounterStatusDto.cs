/*
 * Counter status fields with a required, non-nullable Id.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterStatusDto : MesCounterStatusBaseDto
{
    public Guid Id { get; set; }
}
