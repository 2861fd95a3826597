/*
 * Entity for the numeric aggregate table. Each row is keyed by a Guid and tagged with tenant,
 * instance and time dimension; TimeEnd holds the end of the aggregated interval.
 */
using Lorvilio.NightWatch.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities.Aggregation;

/// <summary>
/// Numeric data aggregated over one interval of a time dimension.
/// </summary>
[Table("lorvilio_nightwatch_numeric_agg")]
public class NwNumericAggregation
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

    [Column("time_end")]
    public DateTimeOffset TimeEnd { get; set; }
}
