/*
 * Holds the settings of an EasyThings data sink, identified by TenantId and an optional BaseUrl,
 * with an expandable identity client block. It carries the same publish and discard flags and the
 * same three work-order subscriber lists as the database sink. WorkOrderSubscribers merges those
 * lists on read, and SinkKind is fixed to Integration.
 */
using Lorvilio.NightWatch.Models.EasyThings;

namespace Lorvilio.NightWatch.Models.Sinks;

public class EasyThingsDataSinkConfig : NwSinkBase
{
    public override string type => "easythings_sink";

    public Guid TenantId { get; set; }
    public string? BaseUrl { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkTypes SinkType => SinkTypes.EasyThingsData;

    /// <summary>
    /// The getter always returns Integration and the empty setter drops any assigned value.
    /// </summary>
    [Browsable(false)]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public override SinkKinds SinkKind { get => SinkKinds.Integration; set { } }

    [Category("Publish")]
    [DisplayName("Publish Only Configuration")]
    [Description("If this flag is set to true values will be discarded and only device, unit and reading definitions are published. ")]
    public bool DoNotPublishValues { get; set; } = false;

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
    /// A new list is built on each read, MQTT entries first, then Redis, then Rabbit; changes to it
    /// do not reach the source lists.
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
    /// ExpandableObjectConverter lets a property grid edit the client's nested fields in place; it
    /// starts as a new instance, not null.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public EasyThingsDataSinkClientConfig IdentityClient { get; set; } = new();

    /// <summary>
    /// Prints the runtime type name, Name, Enabled and SinkType, which for this class is always
    /// EasyThingsData.
    /// </summary>
    public override string ToString()
    {
        return $"{GetType().Name} Name:{Name} Enabled:{Enabled} SinkType:{SinkType}";
    }
}


/// <summary>
/// Adds no members; it reuses EasyThingsApiClientConfig under a sink-specific type name.
/// </summary>
public class EasyThingsDataSinkClientConfig : EasyThingsApiClientConfig
{
    
}
