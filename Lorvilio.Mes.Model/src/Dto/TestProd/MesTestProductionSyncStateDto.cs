namespace Lorvilio.Mes.Model.Dto.TestProd;

/// <summary>
/// Model used to handle test production for data sync
/// </summary>
public class MesTestProductionSyncStateDto : MesTestProductionDto, IStateSyncDtoBase
{
    /// <summary>
    /// Fixed tag used by the sync handler to route test production records.
    /// </summary>
    public SyncEntityTypes EntityType => SyncEntityTypes.TestProduction;
}
