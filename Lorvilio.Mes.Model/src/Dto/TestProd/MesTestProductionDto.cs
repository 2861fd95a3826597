namespace Lorvilio.Mes.Model.Dto.TestProd;

/// <summary>
/// Test production signal record, one per high or low switch period.
/// </summary>
public class MesTestProductionDto
{
    public Guid Id { get; set; }

    public Guid TenantId { get; set; }

    public Guid InstanceId { get; set; }

    /// <summary>
    /// <see cref="NightWatch.Models.NamedModel.Uid"/>
    /// </summary>
    public Guid UnitUid { get; set; }

    /// <summary>
    /// Droop time/start time
    /// </summary>
    public DateTimeOffset StartedOnUtc { get; set; }

    /// <summary>
    /// End time/signal reset time
    /// </summary>
    public DateTimeOffset? EndedOnUtc { get; set; }

    /// <summary>
    /// Which times the switch has gone high/low since machine on
    /// </summary>
    public int? Index { get; set; }

    /// <summary>
    /// Level of the switch during this period.
    /// </summary>
    public bool Value { get; set; }

    /// <summary>
    /// Null while EndedOnUtc is still unset.
    /// </summary>
    public double? DurationMilliseconds { get; set; }

    /// <summary>
    /// remote Mongo ID if sent to remote server
    /// </summary>
    public Guid? RemoteId { get; set; }

    /// <summary>
    /// State markers for data sync, same as the other synced records.
    /// </summary>
    public bool Purge { get; set; }

    public bool Sync { get; set; }

    public bool Remove { get; set; }
}
