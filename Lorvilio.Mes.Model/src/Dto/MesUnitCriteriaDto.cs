/*
 * Lookup key of tenant, instance and unit identifiers, without a reading definition.
 */
namespace Lorvilio.Mes.Model.Dto;

public class MesUnitCriteriaDto
{
    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }

    public Guid UnitUid { get; set; }
}
