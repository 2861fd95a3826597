/*
 * Describes a database sink: the database kind, a connection string stored encrypted, and flags
 * that drop zero, empty or minimum values or keep only the latest string, Guid or DateTime value.
 * It also holds three lists of MQTT, Redis and Rabbit subscribers for work orders.
 * ConnectionString and ClearTextConnectionString use identical getter and setter logic over
 * ConnectionStringEnc. Both are JSON-ignored, while ConnectionStringEnc and
 * PlainTextConnectionString are not. A non-blank PlainTextConnectionString takes precedence on
 * every read.
 */
namespace Lorvilio.NightWatch.Models.Sinks;

public class DatabaseSinkConfig : NwSinkBase
{
    public override string type => "db_sink";

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkTypes SinkType => SinkTypes.Database;

    [Browsable(false)]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkKinds SinkKind { get => SinkKinds.Integration; set { } }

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

    [Category("Connection")]
    [JsonIgnore]
    public string ClearTextConnectionString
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

    [Browsable(false)]
    public string PlainTextConnectionString { get; set; }

    [Category("Connection")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SupportedDatabases DbType { get; set; }

    [Category("Publish Discards")]
    [DisplayName("Discard Zero (Numeric)")]
    public bool DiscardZeroValues { get; set; } = false;

    [Category("Publish Discards")]
    [DisplayName("Discard Empty String")]
    public bool DiscardEmptyString { get; set; } = false;

    [Category("Publish Discards")]
    [DisplayName("Discard Empty Guid")]
    public bool DiscardEmptyGuid { get; set; } = false;

    [Category("Publish Discards")]
    [DisplayName("Discard Min DateTime Values")]
    public bool DiscardMinDateTime { get; set; } = false;

    [Category("Publish")]
    [DisplayName("Publish Only Configuration")]
    [Description("If this flag is set to true values will be discarded and only device, unit and reading definitions are published. ")]
    public bool DoNotPublishValues { get; set; } = false;

    [Category("Publish")]
    [DisplayName("Publish Only Latest String Values")]
    public bool PublishOnlyLatestStringValues { get; set; } = false;

    [Category("Publish")]
    [DisplayName("Publish Only Latest Guid Values")]
    public bool PublishOnlyLatestGuidValues { get; set; } = false;

    [Category("Publish")]
    [DisplayName("Publish Only Latest DateTime Values")]
    public bool PublishOnlyLatestDateTimeValues { get; set; } = false;

    [Category("Work Order MQ Subscriptions")]
    [DisplayName("MQTT Subscribers")]
    public List<MqttSubscriberConfig> MqttWorkOrderSubscribers { get; set; } = new();

    [Category("Work Order MQ Subscriptions")]
    [DisplayName("Redis Subscribers")]
    public List<RedisSubscriberConfig> RedisWorkOrderSubscribers { get; set; } = new();

    [Category("Work Order MQ Subscriptions")]
    [DisplayName("Rabbit Subscribers")]
    public List<RabbitSubscriberConfig> RabbitWorkOrderSubscribers { get; set; } = new();

    /// <summary>
    /// Built fresh on each read in MQTT, Redis, Rabbit order, so adding to or removing from the
    /// result leaves the three source lists unchanged.
    /// </summary>
    public List<MqConfigBase> WorkOrderSubscribers
    {
        get
        {
            List<MqConfigBase> list = new List<MqConfigBase>();
            list.SafeAddRange(MqttWorkOrderSubscribers);
            list.SafeAddRange(RedisWorkOrderSubscribers);
            list.SafeAddRange(RabbitWorkOrderSubscribers);
            return list;
        }
    }


    /// <summary>
    /// Uses the runtime type name, so a subclass prints its own name ahead of Name, Enabled and
    /// DbType.
    /// </summary>
    public override string ToString()
    {
        return $"{GetType().Name} Name:{Name} Enabled:{Enabled} DbType:{DbType}";
    }
}
