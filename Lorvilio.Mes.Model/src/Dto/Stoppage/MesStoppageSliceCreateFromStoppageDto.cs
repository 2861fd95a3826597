/*
 * Links a new slice to an existing stoppage through StoppageId, with optional start times and
 * flags. It reports its sync entity type as StoppageSlice.
 */
namespace Lorvilio.Mes.Model.Dto.Stoppage;

public class MesStoppageSliceCreateFromStoppageDto : CoreMesBaseDto, IStateSyncDtoBase
{
    public Guid StoppageId { get; set; }

    public bool? IsUnitOn { get; set; }

    public bool? IsTestProd { get; set; }

    public DateTimeOffset? StartedOnUtc { get; set; }
    public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }

    public SyncEntityTypes EntityType => SyncEntityTypes.StoppageSlice;

    public bool ExcludeFromOee { get; set; }
}
