namespace Lorvilio.Mes.Model.Dto.Stoppage;

/// <summary>
/// Whole stoppage record; its slices hold the segments.
/// </summary>
public class MesStoppageDto
{
    /// <summary>
    /// Primary Key
    /// </summary>
    public Guid Id { get; set; }

    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }

    public Guid UnitUid { get; set; }

    /// <summary>
    /// Unique per device
    /// <see cref="NightWatch.Models.NamedModel.Uid"/>
    /// </summary>
    public Guid ReadingDefUid { get; set; }

    /// <summary>
    /// Wall clock stoppage time
    /// </summary>
    public DateTimeOffset StartedOnUtc { get; set; }
    /// <summary>
    /// Kept apart from wall clock start in case the clocks differ.
    /// </summary>
    public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }

    /// <summary>
    /// Wall clock end
    /// </summary>
    public DateTimeOffset? EndedOnUtc { get; set; }

    /// <summary>
    /// Marks that this stoppage is planned rather than unplanned
    /// </summary>
    public bool IsPlanned { get; set; }

    /// <summary>
    /// Importance in pareto diagram
    /// </summary>
    public int? Priority { get; set; }

    public string? TriggeredBy { get; set; }

    /// <summary>
    /// Machine on/off during stoppage
    /// </summary>
    public bool IsUnitOn { get; set; }

    #region durations
    public double? PlannedDurationMilliseconds { get; set; }

    /// <summary>
    /// Not nullable, so zero means no planned time used yet.
    /// </summary>
    public double UsedPlannedDurationMilliseconds { get; set; }
    #endregion

    #region Oee flags

    public bool? IsTestProd { get; set; }

    #endregion

    /// <summary>
    /// remote Mongo ID if sent to remote server
    /// </summary>
    public Guid? RemoteId { get; set; }

    /// <summary>
    /// Purge, Sync and Remove are state markers for data sync.
    /// </summary>
    public bool Purge { get; set; }

    public bool Sync { get; set; }

    public bool Remove { get; set; }

    /// <summary>
    /// When true, the stoppage is kept but left out of OEE figures.
    /// </summary>
    public bool ExcludeFromOee { get; set; }
}
