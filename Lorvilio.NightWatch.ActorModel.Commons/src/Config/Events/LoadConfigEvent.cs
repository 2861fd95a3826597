using Lorvilio.NightWatch.Commons.Configuration;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Config.Events;

/// <summary>A configuration was loaded; carries it with its MD5 hash.</summary>
public class LoadConfigEvent
{
    public LoadConfigEvent(NwConfigurationWrapper<DataCollectorConfig> wrapper)
    {
        Wrapper = wrapper;
    }

    public NwConfigurationWrapper<DataCollectorConfig> Wrapper { get; }
}
