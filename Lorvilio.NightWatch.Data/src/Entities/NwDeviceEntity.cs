using Lorvilio.NightWatch.Models.Configuration;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents the Database Object definition for SecureData Device table.
/// </summary>
[Table("lorvilio_nightwatch_device")]
public class NwDeviceEntity : NwBaseDefinition
{
    /// <summary>
    /// Data Collector Instance Name
    /// </summary>
    [Column("instance_name")]
    public string? InstanceName { get; set; }

    /// <summary>
    /// Version number of the currently serialized device with all the configuration information.
    /// </summary>
    [Column("version")]
    public string? Version { get; set; }

    /// <summary>
    /// Data Collector's Unique Identifier defined in the Configuration module.
    /// </summary>
    [Column("config_uid")]
    public Guid? ConfigUid { get; set; }

    /// <summary>
    /// Unique Identifier of the Device Group being monitored.
    /// </summary>
    [Column("device_group_uid")]
    public Guid DeviceGroupUid { get; set; }

    /// <summary>
    /// Unique Identifier of the device being monitored.
    /// </summary>
    [Column("device_uid")]
    public Guid DeviceUid { get; set; }

    /// <summary>
    /// Name of the device being monitored.
    /// </summary>
    [Column("name")]
    public string? Name { get; set; }

    /// <summary>
    /// IP Address of the device.
    /// </summary>
    [Column("ip_address")]
    public string? IpAddress { get; set; }

    /// <summary>
    /// IP Port of the device.
    /// </summary>
    [Column("port_no")]
    public int PortNo { get; set; }

    /// <summary>
    /// When was this entry inserted.
    /// </summary>
    [Column("inserted_on")]
    public DateTimeOffset InsertedOn { get; set; }

    /// <summary>
    /// Indicates the Data Collector Type used for collecting latest measurements.
    /// </summary>
    [Column("collector_type")]
    public DataCollectorTypes? DataCollectorType { get; set; }

    /// <summary>
    /// Indicates the Data Collector Type's Name used for collecting latest measurements.
    /// </summary>
    [Column("collector_type_name")]
    public string? DataCollectorTypeName { get; set; }

    /// <summary>
    /// List of units mapped against a device. Against each unit, there may be one or more reading defintions.
    /// </summary>
    public virtual List<NwUnitEntity> Units { get; set; } = new List<NwUnitEntity>();
}
