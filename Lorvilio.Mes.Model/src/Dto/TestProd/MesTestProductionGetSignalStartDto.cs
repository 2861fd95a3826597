/*
 * Query key of tenant, instance and unit plus an optional Index.
 */
namespace Lorvilio.Mes.Model.Dto.TestProd;

public class MesTestProductionGetSignalStartDto
{
    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }
    
    public Guid UnitUid { get; set; }
    
    public int? Index { get; set; }
}
