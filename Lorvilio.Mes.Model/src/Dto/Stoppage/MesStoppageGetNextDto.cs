/*
 * Query key of tenant, instance and unit, with the same members as MesUnitCriteriaDto.
 */
namespace Lorvilio.Mes.Model.Dto.Stoppage;

public class MesStoppageGetNextDto
{
    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }

    /// <summary>
    /// <see cref="NightWatch.Models.NamedModel.Uid"/>
    /// </summary>
    public Guid UnitUid { get; set; }
}
