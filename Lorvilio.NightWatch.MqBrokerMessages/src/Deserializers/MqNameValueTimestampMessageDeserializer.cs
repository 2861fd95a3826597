/*
 * Turns JSON messages with name, value and "ts" fields into MqRawData records with a UTC
 * timestamp. Deserialize handles a single object and returns a one-item list, while
 * DeserializeArray handles a JSON array and returns a list holding one array. Blank input or a
 * null parse result gives null, and so does an empty array.
 */
using Newtonsoft.Json;

using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.MqBrokerMessages.Deserializers;

/// <summary>
/// Like MqNameValueMessage, but adds a "ts" timestamp parsed by Newtonsoft.
/// </summary>
class MqNameValueTimestampMessage
{
    [JsonProperty("name")]
    internal string Name { get; set; }

    [JsonProperty("value")]
    internal object Value { get; set; }

    /// <summary>
    /// When "ts" is missing this stays default(DateTimeOffset) and is passed through unchanged.
    /// </summary>
    [JsonProperty("ts")]
    internal DateTimeOffset Timestamp { get; set; }
}

public class MqNameValueTimestampMessageDeserializer : MqMessageDeserializerBase
{
    public override MqMessageDeserializerTypes Type => MqMessageDeserializerTypes.NameValueTimestamp;


    public override List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json)) { return null; }
        
        var message = JsonConvert.DeserializeObject<MqNameValueTimestampMessage>(json);
        // A JSON literal null parses to a null message, so this returns null instead of
        // dereferencing it.
        if (message == null) { return null; }
        return new List<MqRawData>()
            {
                new MqRawData()
                {
                    // With IsTimestampUtc true, a "ts" of 10:00+02:00 keeps its clock time and
                    // becomes 10:00+00:00. Otherwise it is converted to the same instant,
                    // 08:00+00:00.
                    Name = message.Name,
                    Value = message.Value,
                    TimestampUtc = (config?.IsTimestampUtc == true) ? new DateTimeOffset(message.Timestamp.DateTime, TimeSpan.Zero) : message.Timestamp.ToUniversalTime()
                }
            };
    }


    public override List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json)) { return null; }

        var messages = JsonConvert.DeserializeObject<MqNameValueTimestampMessage[]>(json);
        if (messages == null || messages.Length <= 0) { return null; }

        // Each element is converted on its own, following the same UTC rule as Deserialize.
        var values = messages.Select(message => new MqRawData()
        {
            Name = message.Name,
            Value = message.Value,
            TimestampUtc = (config?.IsTimestampUtc == true) ? new DateTimeOffset(message.Timestamp.DateTime, TimeSpan.Zero) : message.Timestamp.ToUniversalTime()
        }).ToArray();

        // All converted elements go out as a single batch, the list's only entry.
        return new List<MqRawData[]>() { values };
    }
}
