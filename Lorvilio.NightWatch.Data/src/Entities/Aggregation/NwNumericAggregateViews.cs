/*
 * Row types for the daily, weekly, monthly and yearly numeric aggregate views. The four subclasses
 * add no members; each view gets its own CLR type while sharing the tenant, instance,
 * time-dimension and interval-end columns of the base.
 */
using Lorvilio.NightWatch.Models;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities.Aggregation;

/// <summary>
/// Rows of the keyless aggregate views (see NwNumericAggregateViewEntityTypeConfigs).
/// </summary>
public abstract class NwNumericAggregateViewBase
{
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    [Column("time_dim")]
    public NwReadingTimeDimensions TimeDim { get; set; }

    [Column("time_end")]
    public DateTimeOffset TimeEnd { get; set; }
}

public class NwNumericAggregateViewDaily : NwNumericAggregateViewBase { }

public class NwNumericAggregateViewWeekly : NwNumericAggregateViewBase { }

public class NwNumericAggregateViewMonthly : NwNumericAggregateViewBase { }

public class NwNumericAggregateViewYearly : NwNumericAggregateViewBase { }
