using Akka.Actor;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Actors
{
    public partial class WemsConfigLoaderActor
    {
        /// <summary>
        /// Keeps the configuration (its Version is what the next reload checks against), pushes its tenant
        /// to the log context and hands it on like ConfigLoaderActor: to the coordinator, the chart
        /// generator and the event stream.
        /// </summary>
        private void LoadConfiguration(DataCollectorConfig config)
        {
            _dataCollectorConfig = config;
            _tenantId = config.TenantId;
            PushTenantIdToGlobalLogContext(_tenantId);

            var msg = new ConfigLoadedEvent(config);
            if (_coordinator != null)
            {
                _coordinator.Tell(msg);
                TellChartGeneratorConfigLoadedEvent(config);
            }

            Context.System.EventStream.Publish(msg);
        }
    }
}
