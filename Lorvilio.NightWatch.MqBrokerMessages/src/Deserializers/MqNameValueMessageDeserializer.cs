/*
 * Maps JSON objects with name and value keys onto MqRawData and stamps each one with the current
 * clock time.
 */
using Newtonsoft.Json;

using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.MqBrokerMessages.Deserializers;

class MqNameValueMessage
{
    [JsonProperty("name")]
    internal string Name { get; set; }

    [JsonProperty("value")]
    internal object Value { get; set; }
}

public class MqNameValueMessageDeserializer : MqMessageDeserializerBase
{
    public override MqMessageDeserializerTypes Type => MqMessageDeserializerTypes.NameValue;

    public override List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json)) { return null; }

        var message = JsonConvert.DeserializeObject<MqNameValueMessage>(json);
        if (message == null) { return null; }
        // A single message always yields a one-element list, and the value keeps whatever object
        // type Newtonsoft produced.
        return new List<MqRawData>()
        {
            new MqRawData()
            {
                Name = message.Name,
                Value = message.Value,
                TimestampUtc = NwTimeService.UtcNow
            }
        };
    }

    public override List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json)) { return null; }

        var messages = JsonConvert.DeserializeObject<MqNameValueMessage[]>(json);
        if (messages == null || messages.Length <= 0) { return null; }

        // The clock is read per element, so timestamps within one batch may differ slightly.
        var values = messages.Select(message => new MqRawData()
        {
            Name = message.Name,
            Value = message.Value,
            TimestampUtc = NwTimeService.UtcNow
        }).ToArray();

        // All messages go into one array inside a single-element list, not one array per message.
        return new List<MqRawData[]>() { values };
    }
}
