/*
 * Settings for a PLC connection made through LibPlc, arranged by category and display name for a
 * property grid.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.LibPlc;

public class LibPlcClientConfig
{
    /// <summary>
    /// The converter writes the enum in JSON by name instead of by number.
    /// </summary>
    [Category("General")]
    [DisplayName("Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LibPlcTypes PlcType { get; set; }

    [Category("General")]
    [DisplayName("Protocol")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LibPlcProtocols Protocol { get; set; }

    [Category("Intervals")]
    [DisplayName("AutoSync Read Interval In Milliseconds")]
    public int? AutoSyncReadIntervalInMilliseconds { get; set; } = null;

    /// <summary>
    /// Null by default, and Browsable(false) hides it from the property grid.
    /// </summary>
    [Category("Intervals")]
    [DisplayName("AutoSync Write Interval In Milliseconds")]
    [Browsable(false)]
    public int? AutoSyncWriteIntervalInMilliseconds { get; set; } = null;

    [Category("Intervals")]
    [DisplayName("Timeout In Milliseconds")]
    public int TimeoutInMilliseconds { get; set; } = 5_000;
}
