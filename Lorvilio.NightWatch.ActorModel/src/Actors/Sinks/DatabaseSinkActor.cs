/*
 * Bridges collector readings and work orders into a database through one DatabasePublishService
 * built from the sink config. Readings are written only after a collector configuration has been
 * published successfully, because the _isReady flag gates them, and only for Integration sinks.
 * Work orders are filtered to this actor's tenant and instance and persisted. The persisted orders
 * with a usable stock cycle are then broadcast on the system event stream as a CycleUpdateMessage.
 * Child work-order subscriber actors are created once, from the enabled subscriber configs, when
 * the actor is constructed.
 */
using System.Linq;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Messages;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public class DatabaseSinkActor : ReceiveActor
    {
        private readonly DatabasePublishService _dbPublishService;
        private readonly DatabaseSinkConfig _config;
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        private readonly ActorSystem _system;
        private readonly IServiceProvider _sp;
        private readonly Guid _tenantId;
        private readonly Guid _instanceId;
        /// <summary>
        /// Cleared at the start of every configuration publish and set only after
        /// PublishDevicesAsync finishes without throwing; readings received while it is false are
        /// dropped.
        /// </summary>
        private bool _isReady;

        /// <summary>
        /// Recomputed on every read: it is null when the config or its WorkOrderSubscribers list is
        /// null, and otherwise holds only the Enabled entries.
        /// </summary>
        private List<MqConfigBase>? _workOrderSubscriberConfigs => _config?.WorkOrderSubscribers?.Where(x => x.Enabled)?.ToList();
        /// <summary>
        /// Filled during construction by CreateWorkOrderSubscriberActors, which receives it
        /// together with the enabled subscriber configs.
        /// </summary>
        private Dictionary<string, IActorRef> _workOrderSubscribers = new ();
        public DatabaseSinkActor(
            IServiceProvider sp,
            Guid tenantId,
            Guid instanceId,
            DatabaseSinkConfig config)
        {
            _config = config;
            _system = Context.System;
            _sp = sp;
            _tenantId = tenantId;
            _instanceId = instanceId;
            // GetRequiredService throws when INightWatchLogger is not registered, so actor
            // creation fails rather than running without a logger.
            var logger = _sp.GetRequiredService<INightWatchLogger>();
            _dbPublishService = new DatabasePublishService(_config, logger);

            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEventAsync);
            ReceiveAsync<PublishCollectorConfigToDatabaseMessage>(HandlePublishConfigurationToDbSinkMessageAsync);
            ReceiveAsync<MqWorkOrderMessage>(HandleMqWorkOrderMessageAsync);
            // Runs after the handlers are registered, with this actor's Context, so the subscriber
            // actors are created as its children.
            WorkOrderActorModelExtensions.CreateWorkOrderSubscriberActors(Context, _tenantId, _workOrderSubscriberConfigs, _workOrderSubscribers);
        }

        private async Task HandlePublishConfigurationToDbSinkMessageAsync(
            PublishCollectorConfigToDatabaseMessage message)
        {
            // Reset before anything else, so readings that arrive during a publish, or after a
            // failed one, are rejected until a publish succeeds.
            _isReady = false;

            if (message?.Config == null)
            {
                _log.Error($"{nameof(HandlePublishConfigurationToDbSinkMessageAsync)}: Message or configuration of the message is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                _log.Info("Will publish devices, units and reading definitions to the database. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);
                await _dbPublishService.PublishDevicesAsync(message.Config);
                _isReady = true;
            }
            catch (Exception e)
            {
                _log.Error(e,
                    $"Can not publish collector configuration to the database {_config.Name} ({_config.DbType}). TenantId={_tenantId}");
            }

            // The sender gets a NoopMessage after both success and a caught failure, but not when
            // the config is null, because that path returns earlier.
            Sender.Tell(new NoopMessage());
        }

        private async Task HandleDataReceivedFromCollectorEventAsync(
            CollectorDataReceivedEvent message)
        {
            // Sinks of any other kind ignore readings without logging.
            if (_config.SinkKind != SinkKinds.Integration)
                return;

            // Readings are not buffered; anything that arrives before the configuration is in the
            // database is lost.
            if (!_isReady)
            {
                _log.Error(
                    $"Can not publish readings to database. Configuration was not published to database. TenantId={_tenantId}");
                return;
            }

            if (message?.Payload == null)
            {
                _log.Error(
                    $"Can not publish readings to database. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                _log.Info("Will publish reading values to the database. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);
                var result = await _dbPublishService.PublishValuesAsync(message.Payload);
                // A false result means the service reported that only part of the readings was
                // saved; it is logged and not retried.
                if (result==false)
                {
                    _log.Error($"Some readings were not saved to the database. TenantId={_tenantId}. {_config}");
                }
            }
            catch (Exception e)
            {
                _log.Error(e,
                    $"Error while saving readings to database. TenantId={_tenantId}. {_config}. Error Message='{e.ToErrorMessage()}'");
            }
        }

        private async Task HandleMqWorkOrderMessageAsync(MqWorkOrderMessage message)
        {
            
            // Keeps only orders for this tenant and instance; when the message or its Payload is
            // null, workOrders is null and is handed to PersistWorkOrder unchanged.
            var workOrders = message?.Payload?.Where(x => x.Unit.TenantId == _tenantId && x.Unit.InstanceId == _instanceId).ToList();
            _log.Info($"DatabaseSinkActor: External work orders will be persisted to database. TenantId={_tenantId}");
            try
            {
                await _dbPublishService.PersistWorkOrder(workOrders);
            }
            catch (Exception e)
            {
                _log.Error(e,
                    $"Error while saving external work orders to database. TenantId={_tenantId}. Error Message='{e.ToErrorMessage()}'");
                // Returning here means orders that failed to persist are never announced on the
                // event stream.
                return;
            }

            // An order with a null StockCycle is dropped, because the null-conditional yields null
            // and null is not equal to true.
            var dtos = workOrders?
                .Where(x => x?.StockCycle?.IsValid == true)
                .Where(x => x?.StockCycle?.IsValidCycleSignalForUndefinedStoppage == true)
                .Select(x => x)
                .ToList();

            // The lifted comparison is false for a null list as well as an empty one, so no empty
            // CycleUpdateMessage is published.
            if (dtos?.Count > 0)
            {
                _log.Info($"DatabaseSinkActor: External work orders will be published to event stream. TenantId={_tenantId}");
                var cycleUpdateMessage = new CycleUpdateMessage
                {
                    WorkOrders = dtos
                };
                // Publishing is fire-and-forget: every subscriber of this message type across the
                // actor system receives it, and this actor does not wait.
                _system.EventStream.Publish(cycleUpdateMessage);
            }
        }
        
        /// <summary>
        /// The dependency resolver supplies the IServiceProvider; tenantId, instanceId and config
        /// fill the remaining constructor parameters in order.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, DatabaseSinkConfig config)
        {
            return DependencyResolver.For(sys).Props<DatabaseSinkActor>(tenantId, instanceId, config);
        }
    }
}
