/*
 * Counter slice data tagged with the fixed CounterSlice entity type for state sync.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterSliceSyncStateDto : MesCounterSliceDto, IStateSyncDtoBase
{
    public SyncEntityTypes EntityType => SyncEntityTypes.CounterSlice;
}
