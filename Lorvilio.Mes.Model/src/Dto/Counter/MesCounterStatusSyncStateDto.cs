/*
 * Counter status data tagged with the fixed CounterStatus entity type for state sync.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterStatusSyncStateDto : MesCounterStatusDto, IStateSyncDtoBase
{
    public SyncEntityTypes EntityType => SyncEntityTypes.CounterStatus;
}
