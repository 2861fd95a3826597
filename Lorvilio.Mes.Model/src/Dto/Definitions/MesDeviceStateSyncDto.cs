namespace Lorvilio.Mes.Model.Dto.Definitions;

/// <summary>
/// Model used to handle device for data sync
/// </summary>
public class MesDeviceStateSyncDto : MesDeviceDto, IStateSyncDtoBase
{
    /// <summary>
    /// Fixed tag used by the sync handler to route device records.
    /// </summary>
    public SyncEntityTypes EntityType => SyncEntityTypes.Device;
}
