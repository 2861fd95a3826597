namespace Lorvilio.NightWatch.Models.Configuration;

/// <summary>
/// Maps a config item (device, unit, reading definition...) to an external reference.
/// </summary>
public class DataCollectorConfigItemRef
{
    public Guid ItemId { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public DataCollectorConfigItemTypes ItemType { get; set; }

    public Guid RefId { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public DataCollectorConfigItemRefTypes RefType { get; set; }

    public string RefName { get; set; }
}
