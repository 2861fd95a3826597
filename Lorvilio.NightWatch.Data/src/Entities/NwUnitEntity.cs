/*
 * Database entity for one unit of a device, linked by DeviceUid and identified by UnitUid. It
 * stores nullable warming and optimum minimums and warmup, peak-lifetime and cooling durations in
 * seconds; a null column stores no value.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents the Database Object definition for a unit of a device.
/// </summary>
[Table("lorvilio_nightwatch_unit")]
public class NwUnitEntity : NwBaseDefinition
{
    [Column("device_uid")]
    public Guid DeviceUid { get; set; }

    [Column("unit_uid")]
    public Guid UnitUid { get; set; }

    [Column("min_warming")]
    public double? MinWarming { get; set; }

    [Column("warmup_timeout_sec")]
    public int? WarmupTimeoutSec { get; set; }

    [Column("min_optimum")]
    public double? MinOptimum { get; set; }

    [Column("peak_lifetime_sec")]
    public int? PeakLifetimeSec { get; set; }

    [Column("cooling_timeout_sec")]
    public int? CoolingTimeoutSec { get; set; }
}
