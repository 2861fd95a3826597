namespace Lorvilio.Mes.Model.Dto.Stoppage;

/// <summary>
/// Model used to handle stoppage for data sync
/// </summary>
public class MesStoppageSyncStateDto : MesStoppageDto, IStateSyncDtoBase
{
    /// <summary>
    /// Fixed tag used by the sync handler to route stoppage records.
    /// </summary>
    public SyncEntityTypes EntityType => SyncEntityTypes.Stoppage;
}
