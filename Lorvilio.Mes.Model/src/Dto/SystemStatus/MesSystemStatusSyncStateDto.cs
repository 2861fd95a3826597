namespace Lorvilio.Mes.Model.Dto.SystemStatus;

/// <summary>
/// Model used to handle system status for data sync
/// </summary>
public class MesSystemStatusSyncStateDto : MesSystemStatusDto, IStateSyncDtoBase
{
    /// <summary>
    /// Fixed tag used by the sync handler to route status records.
    /// </summary>
    public SyncEntityTypes EntityType => SyncEntityTypes.MesStatus;
}
