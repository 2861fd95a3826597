using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Commons.Events;

/// <summary>
/// A data collector configuration was loaded. Also sent to the remote chart configurator, so the
/// constructor parameter is named like the property for JSON deserialization.
/// </summary>
public class ConfigLoadedEvent
{
    public ConfigLoadedEvent(DataCollectorConfig config)
    {
        Config = config;
    }

    public DataCollectorConfig Config { get; }
}
