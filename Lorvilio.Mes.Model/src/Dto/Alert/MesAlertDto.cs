/*
 * Alert transfer object: an id, a start time and optional end time, an optional index, an array
 * flag, a value, a duration and a remote id, plus Purge, Remove and Sync flags.
 */
namespace Lorvilio.Mes.Model.Dto.Alert;

public class MesAlertDto : CoreMesBaseDto
{
    public Guid Id { get; set; }
    public DateTimeOffset StartedOnUtc { get; set; }
    public DateTimeOffset? EndedOnUtc { get; set; }
    public int? Index { get; set; }
    public bool IsArray { get; set; }
    public bool? IsUnitOn { get; set; }
    public string? Value { get; set; }
    public double? DurationMilliseconds { get; set; }
    public Guid? RemoteId { get; set; }
    public bool Purge { get; set; }
    public bool Remove { get; set; }
    public bool Sync { get; set; }
}
