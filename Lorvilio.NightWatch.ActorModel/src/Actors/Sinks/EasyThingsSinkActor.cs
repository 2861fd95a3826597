/*
 * Runs as an Akka actor that sends one tenant's collector readings and external work orders to a
 * sink HTTP API through the API client. A collector configuration must be published through the
 * client first. Until that succeeds, readings are dropped, and an incoming reading retries the
 * publish once 30 seconds have passed since the last attempt. Work orders are filtered to this
 * tenant and instance and persisted through the API. Those with a valid stock cycle are then
 * republished on the actor system's event stream.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.Mes.DataStore.WemsSinkApiClient;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.Influx;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Messages;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public class EasyThingsSinkActor : ReceiveActor
    {
        readonly EasyThingsSinkApiClient _easyThingsSinkApiClient;
        IServiceProvider _sp;
        readonly EasyThingsDataSinkConfig _config;
        readonly ActorSystem _system;
        readonly Guid _tenantId;
        readonly Guid _instanceId;
        readonly EasyThingsSinkApiAuthenticator? _apiAuthententicator;
        readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        /// <summary>
        /// True only after the last PublishDevicesViaApiAsync call returned true; it gates whether
        /// readings are forwarded.
        /// </summary>
        bool _isReady;
        /// <summary>
        /// Holds a configuration that has not yet been published successfully; it is cleared on
        /// success, so later retries return early.
        /// </summary>
        DataCollectorConfig? _dataCollectorConfig;

        /// <summary>
        /// Stays null until the first publish attempt, so readings arriving before any
        /// configuration message never trigger a retry.
        /// </summary>
        DateTime? _lastPublishAttemptOn;
        Dictionary<string, IActorRef> _workOrderSubscribers = new();

        /// <summary>
        /// Recomputed on every access; yields null when the config or its subscriber list is null,
        /// otherwise only the enabled entries.
        /// </summary>
        List<MqConfigBase>? _workOrderSubscriberConfigs
            =>
             _config
                ?.WorkOrderSubscribers
                ?.Where(x => x.Enabled)
                ?.ToList();

        public EasyThingsSinkActor(IServiceProvider sp, Guid tenantId, Guid instanceId, EasyThingsDataSinkConfig config)
        {
            _sp = sp;
            _config = config;
            _system = Context.System;
            _tenantId = tenantId;
            _instanceId = instanceId;
            var logger = _sp.GetRequiredService<INightWatchLogger>();

            _apiAuthententicator = new EasyThingsSinkApiAuthenticator(config.IdentityClient);
            _easyThingsSinkApiClient = new EasyThingsSinkApiClient(_config, _apiAuthententicator, logger);

            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEventAsync);
            ReceiveAsync<PublishCollectorConfigToEasyThingsMessage>(HandlePublishConfigurationToEasyThingsSinkMessageAsync);
            ReceiveAsync<MqWorkOrderMessage>(HandleMqWorkOrderMessageAsync);

            // The dictionary and the enabled subscriber configs are handed to the extension at
            // construction only.
            Context.CreateWorkOrderSubscriberActors(_tenantId, _workOrderSubscriberConfigs, _workOrderSubscribers);

        }


        async Task HandlePublishConfigurationToEasyThingsSinkMessageAsync(PublishCollectorConfigToEasyThingsMessage message)
        {
            // Readiness is reset before validation, so even a message without a config stops
            // readings until a later publish succeeds.
            _isReady = false;

            if (message?.Config == null)
            {
                _log.Debug($"{nameof(HandlePublishConfigurationToEasyThingsSinkMessageAsync)}: Message or configuration of the message is null. TenantId={_tenantId}");
                return;
            }

            _dataCollectorConfig = message.Config;

            await PublishConfigAsync();

            // The reply is sent only after the publish attempt finishes, and never for a null
            // message or config.
            Sender.Tell(new NoopMessage());
        }
        async Task PublishConfigAsync()
        {
            if (_dataCollectorConfig == null)
            {
                return;
            }

            try
            {
                // Stamped before the call, so a failed or throwing call still starts the 30-second
                // wait before the next retry.
                _lastPublishAttemptOn = DateTime.Now;
                _isReady = await _easyThingsSinkApiClient.PublishDevicesViaApiAsync(_dataCollectorConfig);

                if (_isReady)
                {
                    _dataCollectorConfig = null;
                }
            }
            catch (Exception ex)
            {
                // Both callers reach this with _isReady false, and an exception leaves it false.
                _log.Error(ex, $"Can not publish collector configuration to API {_config.Name} ({_config.BaseUrl}). TenantId={_tenantId}");
            }
        }

        async Task HandleDataReceivedFromCollectorEventAsync(CollectorDataReceivedEvent message)
        {
            if (!_isReady && _lastPublishAttemptOn.HasValue)
            {
                // Example: a last attempt at 10:00:00 means a reading at 10:00:20 skips the retry,
                // while one at 10:00:31 retries.
                if (_lastPublishAttemptOn.Value.AddSeconds(30) < DateTime.Now)
                {
                    _log.Info($"Will try to publish configuration to EasyThings API. TenantId={_tenantId}");

                    await PublishConfigAsync();
                }
            }

            if (!_isReady)
            {
                _log.Debug($"Can not publish readings to EasyThings API. Configuration was not published to EasyThings API. TenantId={_tenantId}");
                return;
            }


            if (message == null || message.Payload == null)
            {
                _log.Debug($"Can not publish readings to EasyThings API. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                // A false result is only logged; the readings are not kept or resent.
                bool saveResult = await _easyThingsSinkApiClient.PublishValuesViaApiAsync(message.Payload);

                if (!saveResult)
                {
                    _log.Error($"Some readings were not saved via EasyThings API. TenantId={_tenantId}. {_config}");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Error while saving readings via EasyThings API. TenantId={_tenantId}. {_config}");
            }
        }

        private async Task HandleMqWorkOrderMessageAsync(MqWorkOrderMessage message)
        {
            // Keeps payloads whose Unit matches both this actor's tenant and instance; the result
            // is null when the message or its payload is null.
            List<MesExternalWorkOrderPayload>? lMessage = message?.Payload
                                                    ?.Where(x => x.Unit.TenantId == _tenantId)
                                                    ?.Where(x => x.Unit.InstanceId == _instanceId).ToList();

             _log.Info($"{nameof(EasyThingsSinkActor)}: External work orders will be persisted via EasyThings API. TenantId={_tenantId}");
            // Persistence of the filtered list is awaited before any event is published.
            await _easyThingsSinkApiClient.PersistWorkOrderViaApiAsync(lMessage!);

            // Keeps only orders whose StockCycle has IsValid and
            // IsValidCycleSignalForUndefinedStoppage both true.
            List<MesExternalWorkOrderPayload>? validWoOrders = lMessage?.Where(x => x?.StockCycle?.IsValid == true).Where(x => x?.StockCycle?.IsValidCycleSignalForUndefinedStoppage == true).Select(x => x).ToList();
            if (validWoOrders?.Count > 0)
            {
                _log.Info($"{nameof(EasyThingsSinkActor)}: External work orders will be published to event stream. TenantId={_tenantId}");
                var msg = new CycleUpdateMessage()
                {
                    WorkOrders = validWoOrders
                };
                // Publishing on the system-wide event stream reaches every actor subscribed to
                // CycleUpdateMessage, not just this actor's children.
                _system.EventStream.Publish(msg);
            }

        }

        public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, EasyThingsDataSinkConfig config)
        {
            // The dependency resolver supplies the IServiceProvider constructor argument, and the
            // other three values are passed positionally after it.
            return DependencyResolver.For(sys).Props<EasyThingsSinkActor>(tenantId, instanceId, config);
        }
    }
}
