/*
 * Two flags, both off by default, selecting source and server UTC timestamps.
 */
namespace Lorvilio.NightWatch.Models.Sinks;

public class InfluxSinkFieldConfig
{
    public bool SourceUtcTimestamp { get; set; } = false;
    public bool ServerUtcTimestamp { get; set; } = false;
}
