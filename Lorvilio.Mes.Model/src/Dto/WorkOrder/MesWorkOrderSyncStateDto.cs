namespace Lorvilio.Mes.Model.Dto.WorkOrder;

/// <summary>
/// Model used to handle Work Orders for data sync
/// </summary>
public class MesWorkOrderSyncStateDto : MesWorkOrderDto, IStateSyncDtoBase
{
    /// <summary>
    /// Fixed tag so the sync handler can route this record without checking its type.
    /// </summary>
    public SyncEntityTypes EntityType => SyncEntityTypes.WorkOrder;
}
