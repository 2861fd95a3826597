/*
 * Holds shared collector settings: timestamp options and the chosen deserializer type.
 * System.ComponentModel attributes supply the property-grid category, label and help text.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.MqBrokerMessages;

public abstract class MqDataCollectorConfigBase
{
    [Category("Timestamp")]
    [DisplayName("Is Timestamp UTC?")]
    [Description("Valid only if MessageType is PropDictionary OR NameValueTimestamp")]
    public virtual bool IsTimestampUtc { get; set; }

    [Category("Timestamp")]
    [DisplayName("Timestamp Property Name")]
    [Description("Valid only if MessageType is PropDictionary")]
    public virtual string TimestampPropertyName { get; set; }


    /// <summary>
    /// System.Text.Json writes this as the enum member name rather than its number.
    /// </summary>
    [DisplayName("Message Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public MqMessageDeserializerTypes MessageDeserializerType { get; set; }


    /// <summary>
    /// Hidden from property browsing, and it starts as an empty string.
    /// </summary>
    [Browsable(false)]
    public string DeserializerClassSourceCode { get; set; } = string.Empty;
}
