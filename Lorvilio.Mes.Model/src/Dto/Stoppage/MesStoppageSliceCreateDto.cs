/*
 * Defines the shared field set of a stoppage slice on top of the CoreMesBaseDto identifiers:
 * times, planning, priority, trigger, unit and test flags, duration and OEE exclusion.
 */
namespace Lorvilio.Mes.Model.Dto.Stoppage;

public class MesStoppageSliceBaseDto : CoreMesBaseDto
{
    public DateTimeOffset StartedOnUtc { get; set; }
    public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }

    public DateTimeOffset? EndedOnUtc { get; set; }

    public bool IsPlanned { get; set; }

    public double? PlannedDurationMilliseconds { get; set; }

    public int? Priority { get; set; }

    public string? TriggeredBy { get; set; }

    #region Emulation of original message MesStoppageBase

    public bool IsUnitOn { get; set; }

    #endregion

    #region durations

    /// <summary>
    /// Nullable, unlike IsUnitOn, so a slice can carry no duration at all.
    /// </summary>
    public double? DurationMilliseconds { get; set; }

    #endregion

    #region Oee flags

    public bool? IsTestProd { get; set; }

    #endregion

    #region segment control

    /// <summary>
    /// Non-nullable, so it defaults to false and slices count toward OEE unless this is set.
    /// </summary>
    public bool ExcludeFromOee { get; set; }

    #endregion
}

/// <summary>
/// Empty subclass whose instances carry exactly the base fields.
/// </summary>
public class MesStoppageSliceCreateDto : MesStoppageSliceBaseDto
{
    
}
