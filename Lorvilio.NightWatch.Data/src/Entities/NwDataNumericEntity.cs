using Microsoft.EntityFrameworkCore;
using Lorvilio.NightWatch.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents the data logged from device for a given reading definition at a given point in time and for a given index.
/// </summary>
[Table("lorvilio_nightwatch_data")]
public class NwDataNumericEntity : NwBaseData
{
    /// <summary>
    /// Data logged from device for a given reading definition at a given point in time and for a given index (if any).
    /// </summary>
    [Column("value")]
    public double? Value { get; set; }

    /// <summary>
    /// Tells of the Aggregation method applied, if it is an aggregated entry.
    /// </summary>
    [Column("agg_method")]
    public NwReadingAggregations AggregationMethod { get; set; }
}
