/*
 * Settings for a DCAS energy sink. It holds a connection string kept only in encrypted form, a
 * zero-value discard flag, an optional company filter, and the reading names and measurement units
 * to map. SinkKind is fixed to Integration.
 */
namespace Lorvilio.NightWatch.Models.Sinks;

public class DcasEnergySinkConfig : NwSinkBase
{
    public override string type => "dcas_energy_sink";

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkTypes SinkType => SinkTypes.DcasEnergy;

    [Browsable(false)]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkKinds SinkKind { get => SinkKinds.Integration; set { } }

    [Category("Connection")]
    [PasswordPropertyText(true)]
    [JsonIgnore]
    public string ConnectionString
    {
        // There is no plain-text override here: every read passes ConnectionStringEnc to
        // DecryptString and every write replaces it with the EncryptString result.
        get => EncryiptionUtils.DecryptString(ConnectionStringEnc);
        set
        {
            var enc = EncryiptionUtils.EncryptString(value);
            ConnectionStringEnc = enc;
        }
    }

    [Browsable(false)]
    public string ConnectionStringEnc { get; set; }

    [Category("Publish")]
    public bool DiscardZeroValues { get; set; } = false;

    [Category("Publish")]
    [Description("This value maps to Device.ExternalId in data collector configuration")]
    public int? Filter_CompanyId { get; set; } = null;

    [Category("Mappings")]
    public string EnergyReadingName { get; set; }

    [Category("Mappings")]
    public string EnergyReadingMeasurementUnit { get; set; }

    [Category("Mappings")]
    public string EnergyModeReadingName { get; set; }

    [Category("Mappings")]
    public string EnergyModeReadingMeasurementUnit { get; set; }

    public override string ToString()
    {
        return $"{GetType().Name} Name:{Name} Enabled:{Enabled}";
    }
}
