/*
 * Shared identifier set (tenant, instance, unit and reading definition) that the stoppage and
 * work-order query DTOs inherit.
 */
namespace Lorvilio.Mes.Model.Dto;

public class CoreMesBaseDto
{
    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }

    public Guid UnitUid { get; set; }
    
    public Guid ReadingDefUid { get; set; }
}
