/*
 * Holds the settings of an Azure Service Bus sink: a list of queue or topic entries, each with its
 * own publish modes and MES filter, plus a connection string kept in encrypted form. The
 * connection string is reached through three members. ConnectionString is the editable view and is
 * JSON-ignored, and ConnectionStringEnc holds the encrypted value. A non-blank
 * PlainTextConnectionString takes precedence over both on every read.
 */
namespace Lorvilio.NightWatch.Models.Sinks;

public sealed class AzureServiceBusSinkConfig : NwSinkBase
{

    public override string type => "azure_service_bus_sink";

    [JsonConverter(typeof(JsonStringEnumConverter))]
    [DisplayName("Sink Type")]
    public override SinkTypes SinkType => SinkTypes.AzureServiceBus;

    [Category("Queue and Topic Settings")]
    [DisplayName("Queue or Topic List")]
    public List<AzureServiceBusItemConfig> AzureServiceBusItemConfigs { get; set; } = new();

    [Category("Connection")]
    [PasswordPropertyText(true)]
    [JsonIgnore]
    public string ConnectionString
    {
        get
        {
            if (String.IsNullOrWhiteSpace(PlainTextConnectionString))
                return EncryiptionUtils.DecryptString(ConnectionStringEnc);
            return PlainTextConnectionString;
        }
        set
        {
            var enc = EncryiptionUtils.EncryptString(value);
            ConnectionStringEnc = enc;
        }
    }

    private string _connectionStringEnc;

    [Browsable(false)]
    public string ConnectionStringEnc
    {
        get
        {
            if (String.IsNullOrWhiteSpace(PlainTextConnectionString))
                return _connectionStringEnc;
            return EncryiptionUtils.EncryptString(PlainTextConnectionString);
        }
        set => _connectionStringEnc = value;
    }

    [Browsable(false)]
    public string PlainTextConnectionString { get; set; }
}

public class AzureServiceBusItemConfig
{
    /// <summary>
    /// New entries are topics unless IsTopic is set to false.
    /// </summary>
    public bool IsTopic { get; set; } = true;

    public string QueueOrTopicName { get; set; }

    [Category("Publish")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public virtual ReadingPublishTypes? PublishType
    {
        get => publishType;
        set
        {
            if (value != null) publishType = value.Value;
        }
    }
    protected ReadingPublishTypes publishType;

    [Category("Publish")]
    [DisplayName("Reading Alert Publish Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public virtual AlertPublishTypes? AlertPublishType
    {
        // Same null-ignoring rule as PublishType, but the backing field starts at PerAlertMessage
        // rather than the enum default.
        get => alertPublishType;
        set
        {
            if (value != null) alertPublishType = value.Value;
        }
    }
    protected AlertPublishTypes alertPublishType = AlertPublishTypes.PerAlertMessage;

    [Category("Publish")]
    [DisplayName("Device Alert Publish Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public virtual DeviceAlertPublishTypes? DeviceAlertPublishType
    {
        get => deviceAlertPublishType;
        set
        {
            if (value != null) deviceAlertPublishType = value.Value;
        }
    }
    protected DeviceAlertPublishTypes deviceAlertPublishType = DeviceAlertPublishTypes.PerAlertMessage;


    // MES related configurations
    [Category("MES")]
    [DisplayName("MES Mode")]
    [Description("If None all signals will be published, if Signal only MES " +
        "signals will be published, if NonSignal MES signals will not be published")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public TopicMesMode MesMode { get; set; }
}
