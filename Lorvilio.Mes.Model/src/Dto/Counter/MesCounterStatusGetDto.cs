/*
 * Lookup input: the base fields plus an optional Id, an optional index and a pulse flag.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterStatusGetDto : CoreMesBaseDto
{
    public Guid? Id { get; set; }
    public int? Index { get; set; }
    public bool IsPulse { get; set; }
}
