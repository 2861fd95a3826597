/*
 * Database entity for a reading definition. It extends the shared base definition with the
 * reading's data type, measurement unit, optional array slice bounds, JSON extra properties,
 * aggregation method, OEE exclusion flag and the multiplier, divisor and constant scaling values.
 */
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents the Database Object definition for a reading definition.
/// </summary>
[Table("lorvilio_nightwatch_reading_def")]
public class NwReadingDefEntity : NwBaseDefinition
{
    [Column("readingdef_uid")]
    public Guid ReadingDefinitionUid { get; set; }

    [Column("reading_type")]
    public NwDataTypes ReadingType { get; set; }

    [Column("measurement_unit")]
    public string MeasurementUnit { get; set; }

    /// <summary>
    /// Both slice bounds are nullable, so a definition can be stored without an array slice.
    /// </summary>
    [Column("array_start_idx")]
    public int? ArrayStartIdx { get; set; }

    [Column("array_end_idx")]
    public int? ArrayEndIdx { get; set; }

    /// <summary>
    /// Stored as JSON text (see NwReadingDefEntityTypeConfig).
    /// </summary>
    [Column("extra_props")]
    public ReadingDefinitionExtraProps ExtraProps { get; set; }

    [Column("agg_method")]
    public NwReadingAggregations AggregationMethod { get; set; }

    [Column("exclude_from_oee")]
    public bool? ExcludeFromOee { get; set; }

    [Column("multiplier")]
    public double Multiplier { get; set; }

    [Column("divisor")]
    public double Divisor { get; set; }

    [Column("constant")]
    public double Constant { get; set; }
}
