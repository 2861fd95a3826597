namespace Lorvilio.Mes.Model.Dto.SystemStatus;

/// <summary>
/// Online or offline status period for one instance.
/// </summary>
public class MesSystemStatusDto
{
    public Guid Id { get; set; }

    public Guid TenantId { get; set; }
    
    public Guid InstanceId { get; set; }

    /// <summary>
    /// Status start time
    /// </summary>
    public DateTimeOffset StartedOnUtc { get; set; }

    /// <summary>
    /// Status end time
    /// </summary>
    public DateTimeOffset? EndedOnUtc { get; set; }

    /// <summary>
    /// Last heartbeat seen, so an open period can be judged live or stale.
    /// </summary>
    public DateTimeOffset? HeartbeatOnUtc { get; set; }

    public bool? IsPlanned { get; set; }

    /// <summary>
    /// Status duration in milliseconds
    /// </summary>
    public double? DurationMilliseconds { get; set; }

    /// <summary>
    /// Purge, Sync and Remove that follow are sync state markers.
    /// </summary>
    public bool IsOnline { get; set; }

    /// <summary>
    /// remote Mongo ID if sent to remote server
    /// </summary>
    public Guid? RemoteId { get; set; }

    public bool Purge { get; set; }

    public bool Sync { get; set; }

    public bool Remove { get; set; }
}
