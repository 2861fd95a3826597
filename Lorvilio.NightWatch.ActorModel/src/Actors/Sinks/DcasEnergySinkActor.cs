/*
 * Forwards collector readings to DCAS Energy for Integration sinks. Each payload is pushed into a
 * per-actor DcasEnergyValueCache, and the value pairs it returns are saved through DcasDbService.
 * A DI scope is opened in the constructor and disposed in PostStop.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public class DcasEnergySinkActor : ReceiveActor
    {
        private readonly DcasEnergySinkConfig _config;
        private readonly DcasEnergyValueCache _energyValueCache;
        private readonly DcasDbService _dcasDbService;
        private readonly IServiceScope _scope;
        private readonly Guid _tenantId;
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);

        public DcasEnergySinkActor(
            IServiceProvider sp,
            Guid tenantId,
            DcasEnergySinkConfig config)
        {
            _config = config;
            // The scope lives as long as the actor and is released only in PostStop.
            _scope = sp.CreateScope();
            _tenantId = tenantId;

            // GetService returns null when ILogger is not registered, and that null is passed
            // straight to DcasDbService.
            var logger = _scope.ServiceProvider.GetService<ILogger>();

            // One cache per actor, so whatever it accumulates is shared by every message this
            // actor handles.
            _energyValueCache = new DcasEnergyValueCache(config);
            _dcasDbService = new DcasDbService(logger, config);


            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
        }

        private async Task HandleDataReceivedFromCollectorEvent(
            CollectorDataReceivedEvent message)
        {
            if (_config.SinkKind != SinkKinds.Integration)
                return;

            if (message?.Payload == null)
            {
                // A null payload is logged only at Debug level, so it stays invisible at normal
                // log levels.
                _log.Debug(
                    $"Can not publish readings to DCAS Energy. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                // Push runs inside the try, so exceptions from the cache are logged just like
                // database failures.
                var valuePairs = _energyValueCache.Push(message.Payload);
                var result = await _dcasDbService.SaveEnergyValue(valuePairs);
                if (result==false)
                {
                    _log.Error($"Readings were not saved to DCAS Energy. TenantId={_tenantId}. {_config}");
                }
            }
            catch (Exception e)
            {
                _log.Error(e, $"Error while saving readings to DCAS Energy. TenantId={_tenantId}. {_config}");
            }
        }

        protected override void PostStop()
        {
            // Disposing the scope releases the services resolved from it.
            _scope?.Dispose();
        }

        public static Props CreateProps(ActorSystem sys, Guid tenantId, DcasEnergySinkConfig config)
        {
            return DependencyResolver.For(sys).Props<DcasEnergySinkActor>(tenantId, config);
        }
    }

}
