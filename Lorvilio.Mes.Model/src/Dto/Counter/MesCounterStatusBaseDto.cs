/*
 * Shared counter status fields: index, signal type, unit, previous and current values, update and
 * reset times, a remote id, and flags for purge, sync, removal, pulse counters and OEE exclusion.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterStatusBaseDto : CoreMesBaseDto
{
    public int? Index { get; set; }
    public string? SignalType { get; set; }
    public string? MeasureUnit { get; set; }
    public double PrevValue { get; set; }
    public double CurrentValue { get; set; }
    public DateTimeOffset? UpdatedOn { get; set; }
    public DateTimeOffset? ResetOn { get; set; }
    public Guid? RemoteId { get; set; }
    public bool Purge { get; set; }
    public bool Sync { get; set; }
    public bool Remove { get; set; }
    public bool IsPulse { get; set; }
    public bool ExcludeFromOee { get; set; }
}
