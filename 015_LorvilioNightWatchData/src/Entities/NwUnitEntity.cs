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
}
