/*
 * Entity for the aggregation history table. Each Guid-keyed row records, per tenant, instance and
 * time dimension, the start of an interval already aggregated, whereas aggregate rows store the
 * interval's end.
 */
using Lorvilio.NightWatch.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities.Aggregation;

/// <summary>
/// Keeps track of the intervals already aggregated per time dimension.
/// </summary>
[Table("lorvilio_nightwatch_numeric_agg_history")]
public class NwNumericAggregationHistory
{
    [Key]
    [Column("id")]
    public Guid Id { get; set; }

    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    [Column("time_dim")]
    public NwReadingTimeDimensions TimeDim { get; set; }

    [Column("interval_start")]
    public DateTimeOffset IntervalStart { get; set; }
}
