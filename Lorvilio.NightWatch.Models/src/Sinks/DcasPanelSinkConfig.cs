/*
 * Targets a DCAS panel by IPv4 address and port, with a hidden list pairing a source uid and
 * optional index with a target tag; SinkKind is fixed to Integration.
 */
namespace Lorvilio.NightWatch.Models.Sinks;

public class DcasPanelSinkConfig : NwSinkBase
{
    public override string type => "dcas_panel_sink";

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkTypes SinkType => SinkTypes.DcasPanel;

    [Browsable(false)]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkKinds SinkKind { get => SinkKinds.Integration; set { } }

    [Category("Destination")]
    [DisplayName("DCAS Panel IP Address")]
    public string IpAddress { get; set; }
    
    [Category("Destination")]
    [DisplayName("DCAS Panel Port")]
    public int Port { get; set; } = 1453;

    [Browsable(false)]
    public List<DcasPanelWriteValue> WriteValues { get; set; } = new();

    public bool IsValidConfig()
    {
        // The null-or-empty check runs first and short-circuits, so IsValidIpV4 is reached only
        // with a non-empty address; a port of zero or less fails.
        return Port > 0 && !String.IsNullOrEmpty(IpAddress) && IpAddress.IsValidIpV4();
    }
}

public class DcasPanelWriteValue
{
    public Guid SourceUid { get; set; }
    public int? SourceIndex { get; set; }

    [Description("OPC Tag (should be in Device.Channel.TagName format) in Lorvilio DCAS database")]
    public string TargetTag { get; set; }
}
