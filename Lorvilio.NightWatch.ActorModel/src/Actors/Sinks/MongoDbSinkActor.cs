/*
 * Writes collector configuration, readings, external work orders and alerts to MongoDB for one
 * tenant and instance, through a MongoDbPublishService built at construction. Configuration must
 * be published first, because that sets _isReady and readings are rejected until it is true. Work
 * orders are filtered to this tenant and instance, persisted, and the valid cycle ones are
 * republished on the system event stream. Alert messages are stored only when the sink kind is
 * Alert and the message's SinkUid matches the configured Uid. The constructor also starts child
 * work order subscriber actors from the enabled subscriber configs.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Messages;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public class MongoDbSinkActor : ReceiveActor
    {
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        private readonly MongoDbPublishService _dbPublishService;
        private readonly MongoDbSinkConfig? _config;
      
        private readonly ActorSystem _system;
        /// <summary>
        /// Handed to CreateWorkOrderSubscriberActors in the constructor together with the context
        /// that creates the child subscriber actors.
        /// </summary>
        private Dictionary<string, IActorRef> _workOrderSubscribers = new();
        private readonly IServiceProvider _sp;
        private readonly Guid _tenantId;
        private readonly Guid _instanceId;
        /// <summary>
        /// Starts false and is reset to false at the start of every configuration publish, so a
        /// failed republish blocks reading writes until a later publish succeeds.
        /// </summary>
        private bool _isReady;

        /// <summary>
        /// Re-evaluated on every access: null when the config or its WorkOrderSubscribers is null,
        /// otherwise only enabled entries, e.g. three configs with one disabled give a list of two.
        /// </summary>
        private List<MqConfigBase>? _workOrderSubscriberConfigs =>
            _config?.WorkOrderSubscribers?.Where(x => x.Enabled).ToList();
        public MongoDbSinkActor(IServiceProvider sp, Guid tenantId, Guid instanceId, MongoDbSinkConfig config)
        {
            _config = config;
            _system = Context.System;
            _sp = sp;
            _tenantId = tenantId;
            _instanceId = instanceId;

            var logger = _sp.GetRequiredService<INightWatchLogger>();
            // Only the service object is built here; the Mongo client is created in the
            // configuration handler before each configuration publish.
            _dbPublishService = new MongoDbPublishService(_config, logger);

            // Each handler is bound to a distinct message type, so messages of any other type go
            // unhandled.
            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEventAsync);
            ReceiveAsync<PublishCollectorConfigToDatabaseMessage>(HandlePublishConfigurationToDbSinkMessageAsync);
            ReceiveAsync<MqWorkOrderMessage>(HandleMqWorkOrderMessageAsync);
            ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
            ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);

            // Runs after the handlers are registered, so the child subscribers exist from the
            // actor's first message.
            Context.CreateWorkOrderSubscriberActors(_tenantId, _workOrderSubscriberConfigs, _workOrderSubscribers);
        }

        public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, MongoDbSinkConfig config)
        {
            // The resolver supplies the IServiceProvider constructor argument, and the three
            // explicit arguments fill the remaining parameters.
            return DependencyResolver.For(sys).Props<MongoDbSinkActor>(tenantId, instanceId, config);
        }

        private async Task HandlePublishConfigurationToDbSinkMessageAsync(PublishCollectorConfigToDatabaseMessage message)
        {
            //Publish collector configuration
            //After that mark IsReady flag true, if an error occurs IsReady flag is set to be false
            _isReady = false;
            // Returns before the reply at the end, so the sender gets no NoopMessage on this path.
            if (message?.Config == null)
            {
                _log.Error($"{nameof(HandlePublishConfigurationToDbSinkMessageAsync)}: Message or configuration of the message is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                // A client is created again on every configuration publish, before the devices,
                // units and reading definitions are written.
                _dbPublishService.CreateMongoClient();
                _log.Info("Will publish devices, units and reading definitions to the MongoDb. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);
                await _dbPublishService.PublishConfigAsync(message.Config);
                _isReady= true; //if code reach to this point, publish operations successful
            }
            catch (Exception ex)
            {
                // On failure _isReady stays false, yet execution continues to the reply below.
                _log.Error(ex, $"Can not publish collector configuration to the MongoDb {_config.Name}. TenantId={_tenantId}");
            }

            //Events are broadcasted to sinks via eventstream, don't forget to reply.
            Sender.Tell(new NoopMessage());
        }

        /// <summary>
        /// Only Integration sinks store readings. Every other kind ignores the event without
        /// logging.
        /// </summary>
        private async Task HandleDataReceivedFromCollectorEventAsync(CollectorDataReceivedEvent message)
        {
            //Publish values for sinks that are Readings consumers
            if (_config.SinkKind != SinkKinds.Integration)
            {
                return;
            }
            // Readiness is checked before the null check, so a null message on an unready sink is
            // logged as a readiness error.
            if (!_isReady)
            {
                _log.Error($"Can not publish readings to MongoDb. Configuration was not published to MongoDb. TenantId={_tenantId}");
                return;
            }

            if (message == null || message.Payload == null)
            {
                _log.Error($"Can not publish readings to MongoDb. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                _log.Info("Will publish reading values to the MongoDb. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);
                // A false result means only some readings were saved; it is logged and nothing is
                // retried.
                var isSucceeded = await _dbPublishService.PublishValuesAsync(message.Payload);
                if (!isSucceeded)
                {
                    _log.Error($"Some readings were not saved to the MongoDb. TenantId={_tenantId}. {_config}");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Error while saving readings to MongoDb. TenantId={_tenantId}. {_config}");
            }
        }

        private async Task HandleMqWorkOrderMessageAsync(MqWorkOrderMessage message)
        {
            // Both TenantId and InstanceId must match; a null message or payload leaves the list
            // null, and that null is still passed to PersistWorkOrder.
            var externalWorkOrderPayload = message?.Payload?.Where(x => x.Unit.TenantId == _tenantId)
                .Where(x=>x.Unit.InstanceId == _instanceId).ToList();

            _log.Info($"{nameof(MongoDbSinkActor)}: External work orders will be persisted to MongoDb. TenantId={_tenantId}");

            try
            {
                await _dbPublishService.PersistWorkOrder(externalWorkOrderPayload);
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Error while saving external work orders to MongoDb. TenantId={_tenantId}");
                // When persisting fails, no cycle update is published for these work orders.
                return;
            }

            //Send cycle work order to event stream as is.

            var cycleWorkOrders = externalWorkOrderPayload?.Where(x=>x?.StockCycle?.IsValid == true)
                .Where(x=>x?.StockCycle?.IsValidCycleSignalForUndefinedStoppage == true)
                .Select(x => x).ToList();
            // Both StockCycle flags must be true, e.g. five work orders with two passing both
            // checks give a message carrying two; a null list makes this condition false.
            if (cycleWorkOrders?.Count > 0)
            {
                _log.Info($"{nameof(MongoDbSinkActor)}: External work orders will be published to event stream. TenantId={_tenantId}");
                var cycleMessage = new CycleUpdateMessage
                {
                    WorkOrders = cycleWorkOrders
                };
                // Goes to the system-wide event stream, so every subscriber to CycleUpdateMessage
                // receives it, not a single recipient.
                _system.EventStream.Publish(cycleMessage);
            }
        }

        /// <summary>
        /// Checks run in order of sink kind, null message, empty alerts and sink Uid; every
        /// rejection is logged at debug level only.
        /// </summary>
        private async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
        {
            //Check if sink kind is Alert
            if (_config.SinkKind != SinkKinds.Alert)
            {
                _log.Debug($"{Self.Path.Name} received {nameof(DeliverReadingAlertMessageToSink)} but sink kind is not Alert. Will not publish to MongoDb. TenantId={_tenantId}");
                return;
            }

            if (message == null)
            {
                _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
                return;
            }

            if (message.Alerts.HasItems() == false)
            {
                _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
                return;
            }

            // The TryParse result is ignored; whatever sinkGuid holds afterwards is compared with
            // the configured Uid.
            Guid.TryParse(message.SinkUid, out var sinkGuid);
            if (_config.Uid != sinkGuid)
            {
                _log.Debug($"{GetType().Name} - {sinkGuid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            // Alerts are stored only if the conversion yields at least one item.
            var alerts = AlertStatusResultExtenisons.FromAlertStatusResults(message.Alerts);
            if (alerts.HasItems()==false)
            {

                _log.Debug($"Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            // Not wrapped in try/catch, so an exception escapes the handler and, under Akka's
            // default supervision, restarts the actor, which rebuilds it through the constructor
            // with _isReady false.
            await _dbPublishService.SaveReadingAlerts(alerts);
        }

        /// <summary>
        /// Same gate sequence as the reading alert handler; only the final save call differs.
        /// </summary>
        private async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
        {
            //Check if sink kind is Alert
            if (_config.SinkKind != SinkKinds.Alert)
            {
                _log.Debug($"{Self.Path.Name} received {nameof(DeliverDeviceAlertMessageToSink)} but sink kind is not Alert. Will not publish to MongoDb. TenantId={_tenantId}");
                return;
            }

            if (message == null)
            {
                _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
                return;
            }

            if (message.Alerts.HasItems() == false)
            {
                _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
                return;
            }

            Guid.TryParse(message.SinkUid, out var sinkGuid);
            if (_config.Uid != sinkGuid)
            {
                _log.Debug($"{GetType().Name} - {sinkGuid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            var alerts = AlertStatusResultExtenisons.FromAlertStatusResults(message.Alerts);
            if (alerts.HasItems() == false)
            {

                _log.Debug($"Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            // Like the reading alert save, an exception here escapes the handler rather than being
            // logged.
            await _dbPublishService.SaveDeviceAlerts(alerts);
        }
    }
}
