/*
 * Represents one named reading: its value, UTC timestamp, optional Index and any extra tag object.
 */
namespace Lorvilio.NightWatch.MqBrokerMessages;

public class MqRawData
{
    public String Name { get; set; }

    public object Value { get; set; }

    public DateTimeOffset TimestampUtc { get; set; }

    public Int32? Index { get; set; }
    public object ExtraTags { get; set; }
}
