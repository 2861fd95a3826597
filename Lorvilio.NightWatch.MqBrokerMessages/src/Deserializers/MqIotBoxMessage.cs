/*
 * Turns messages carrying a port, company, IP, workstation and a raw Data string into MqRawData
 * readings. The Data text goes to the first registered signal parser whose CanParse accepts it.
 * The resulting signals are named "PORT.SIGNAL" in upper case and tagged with the message's Ip,
 * CompanyId and WorkstationId. A message whose Data yields fewer than two signals produces
 * nothing.
 */
using Newtonsoft.Json;

using Lorvilio.NightWatch.IoBox;
using Lorvilio.NightWatch.IoBox.Parsers;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.MqBrokerMessages.Deserializers;

/// <summary>
/// Newtonsoft reads these internal properties because each one carries JsonProperty.
/// </summary>
class MqIotBoxMessage
{
    [JsonProperty("Port")]
    internal string Port { get; set; }
    [JsonProperty("CompanyId")]
    internal int? CompanyId { get; set; }
    [JsonProperty("Ip")]
    internal string Ip { get; set; }
    [JsonProperty("WorkstationId")]
    internal int? WorkstationId { get; set; }
    [JsonProperty("Data")]
    internal string Data { get; set; }
}

public class MqIotBoxMessageDeserializer : MqMessageDeserializerBase
{
    public override MqMessageDeserializerTypes Type => MqMessageDeserializerTypes.IotBox;
    private List<SignalParser> _parsers = new List<SignalParser>();

    /// <summary>
    /// Parser order matters because TryParse stops at the first parser that accepts the data, so
    /// the ID card parser is tried before the M card parser.
    /// </summary>
    public MqIotBoxMessageDeserializer()
    {
        var idParser = new SignalParserIDCardsAlt();
        var mcardParser = new SignalParserMCardsAlt();
        _parsers.Add(idParser);
        _parsers.Add(mcardParser);
    }


    /// <summary>
    /// Returns null for blank data or when no parser accepts it.
    /// </summary>
    public List<Signal> TryParse(string data)
    {
        if (String.IsNullOrWhiteSpace(data))
        {
            return null;
        }

        List<Signal> signals = null;

        foreach (var parser in _parsers)
        {
            if (parser.CanParse(data))
            {
                signals = parser.Parse(data);
                break;
            }
        }


        return signals;
    }

    public override List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json)) { return null; }

        var device = JsonConvert.DeserializeObject<MqIotBoxMessage>(json);
        if (device == null) { return null; }
        var signals = TryParse(device.Data);
        // Zero or one signal is treated the same as no result and yields null.
        if (signals == null || signals.Count <= 1) { return null; }
        var values = new List<MqRawData>();

        foreach (var sig in signals)
        {
            // The name joins the trimmed port and signal name, then upper-cases them. For example,
            // port " com1 " and signal "Id" give "COM1.ID", and a null port gives ".ID".
            var rawData = new MqRawData()
            {
                Name = $"{device?.Port?.Trim()}.{sig.Name?.Trim()}".ToUpperInvariant(),
                Value = sig.ValueUntyped,
                ExtraTags = new { Ip = device.Ip, CompanyId = device.CompanyId, WorkstationId = device.WorkstationId },
                TimestampUtc = NwTimeService.UtcNow
            };
            values.Add(rawData);
        }

        return values;
    }

    public override List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json)) { return null; }

        var devices = JsonConvert.DeserializeObject<MqIotBoxMessage[]>(json);
        // A null or empty array returns null, but an array whose messages are all skipped returns
        // an empty list.
        if (devices == null || devices.Length <= 0) { return null; }
        var returnValues = new List<MqRawData[]>();

        foreach (var device in devices)
        {
            // A message with blank Data or fewer than two signals is skipped without affecting the
            // others, and each kept message adds one array.
            if (String.IsNullOrWhiteSpace(device.Data))
            {
                continue;
            }
            var signals = TryParse(device.Data);
            if (signals == null || signals.Count <= 1) { continue; }

            var values = new List<MqRawData>();

            foreach (var sig in signals)
            {
                var rawData = new MqRawData()
                {
                    Name = $"{device?.Port?.Trim()}.{sig.Name?.Trim()}".ToUpperInvariant(),
                    Value = sig.ValueUntyped,
                    ExtraTags = new { Ip = device.Ip, CompanyId = device.CompanyId, WorkstationId = device.WorkstationId },
                    TimestampUtc = NwTimeService.UtcNow
                };
                values.Add(rawData);
            }

            returnValues.Add(values.ToArray());
        }

        return returnValues;
    }
}
