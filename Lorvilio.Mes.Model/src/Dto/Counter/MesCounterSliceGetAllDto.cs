/*
 * Query input naming a tenant, an instance and a unit. It does not derive from CoreMesBaseDto.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterSliceGetAllDto
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public Guid UnitUid { get; set; }
}
