/*
 * Four Guids identifying tenant, instance, device and unit for a work order payload.
 */
namespace Lorvilio.NightWatch.Models.WorkOrder;

public class MesWorkOrderPayloadUnitId
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public Guid DeviceUid { get; set; }
    public Guid UnitUid { get; set; }
}
