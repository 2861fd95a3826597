/*
 * Full work-order record with identifiers for tenant, instance, device, unit and reading
 * definition, plus external keys, descriptive text, start and end times, kind flags and stock
 * cycle settings. It also holds the RemoteId and the Purge, Sync and Remove flags that
 * MesWorkOrderSyncStateDto inherits.
 */
namespace Lorvilio.Mes.Model.Dto.WorkOrder;

public class MesWorkOrderDto
{
    public Guid Id { get; set; }

    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }

    public Guid DeviceUid { get; set; }

    public Guid UnitUid { get; set; }

    public Guid ReadingDefUid { get; set; }

    public string? ExternalId { get; set; }

    public string? ExternalGroupCode { get; set; }

    public string? DisplayName { get; set; }

    public string? Description { get; set; }

    public DateTimeOffset StartedOnUtc { get; set; }
    /// <summary>
    /// Optional second start timestamp beside StartedOnUtc, the same pair that the stoppage slice
    /// DTOs carry.
    /// </summary>
    public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }

    /// <summary>
    /// When the WO was completed.
    /// </summary>
    public DateTimeOffset? EndedOnUtc { get; set; }
    
    public string? OrderNo { get; set; }

    public bool IsWorkOrder { get; set; }
    
    public bool IsStock { get; set; }

    public bool? IsUnitOn { get; set; }

    public double? DurationMilliseconds { get; set; }

    #region Stock config parms

    /// <summary>
    /// Same three stock settings, with the same types, as MesWorkOrderCreateDto.
    /// </summary>
    public double? StockCycle { get; set; }

    public string? StockCycleType { get; set; }

    public string? StockCycleDurationType { get; set; }

    #endregion

    public string? StockExternalId { get; set; }

    public string? Source { get; set; }

    /// <summary>
    /// remote Mongo ID if sent to remote server
    /// </summary>
    public Guid? RemoteId { get; set; }

    public bool Purge { get; set; }

    public bool Sync { get; set; }

    public bool Remove { get; set; }
}
