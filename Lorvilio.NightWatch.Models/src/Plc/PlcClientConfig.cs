/*
 * Settings identifying a PLC's CPU type, rack and slot, plus whether addresses are parsed from
 * reading definition names.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Plc;

public class PlcClientConfig
{
    [Category("CPU")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public PlcCpuTypes CpuType { get; set; }

    [Category("CPU")]
    public short Rack { get; set; } = 0;

    /// <summary>
    /// Without an initializer, Slot defaults to 0, the same as Rack.
    /// </summary>
    [Category("CPU")]
    public short Slot { get; set; }

    [Category("Data")]
    [DisplayName("Parse Addresses From ReadingDef Name")]
    public bool ParsePlcAddressesFromName { get; set; } = true;
}
