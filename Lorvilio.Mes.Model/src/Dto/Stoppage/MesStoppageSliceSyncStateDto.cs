namespace Lorvilio.Mes.Model.Dto.Stoppage;

/// <summary>
/// Model used to handle stoppage slices for data sync
/// </summary>
public class MesStoppageSliceSyncStateDto : MesStoppageSliceDto, IStateSyncDtoBase
{
    /// <summary>
    /// Fixed tag used by the sync handler to route slice records.
    /// </summary>
    public SyncEntityTypes EntityType => SyncEntityTypes.StoppageSlice;
}
