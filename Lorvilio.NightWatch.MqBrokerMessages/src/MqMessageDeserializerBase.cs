namespace Lorvilio.NightWatch.MqBrokerMessages;

/// <summary>
/// Turns one broker message into raw values: Deserialize for a single JSON object, DeserializeArray
/// for a JSON array.
/// </summary>
public abstract class MqMessageDeserializerBase
{
    public abstract MqMessageDeserializerTypes Type { get; }

    public abstract List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null);

    public abstract List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null);
}
