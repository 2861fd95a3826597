/*
 * Routes an MES tenant-instance's collector data and work-order updates to one child actor per
 * production unit, and manages that unit set together with the publisher, heartbeat and
 * definitions children. On start the actor marks MES as started and force-ends unfinished items,
 * blocking until both finish, then subscribes to CycleUpdateMessage on the event stream. Handlers
 * are registered only when the config has a tenant and an instance. A ConfigLoadedEvent rebuilds
 * the publisher and unit children. Collector data and work orders for the same tenant and instance
 * are then split per unit and forwarded, all keyed in one dictionary that only this actor touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.ActorModel.Actors.Publishers;
using Lorvilio.Mes.ActorModel.Actors.Sync;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Messages;
using Akka.Event;

namespace Lorvilio.Mes.ActorModel.Actors
{
    /// <summary>
    /// Child actors are named from config values and a unit key, so there is one of each name under
    /// this coordinator.
    /// </summary>
    public class MesCoordinatorActor : ReceiveActor
    {
        /// <summary>
        /// Per-actor DI scope, created in the constructor and disposed in PostStop; the store and
        /// the status processor are resolved from it.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly IActorRef _self;
        private readonly ActorSystem _sys;
        /// <summary>
        /// Akka logging adapter from the actor context, so it is set up as the actor is
        /// constructed.
        /// </summary>
        private readonly ILoggingAdapter _log = Context.GetLogger();
        private readonly MesConfig _mesConfig;
        private readonly IUntypedActorContext _context;
        private readonly IWorkOrderDataStore _workOrderStore;

        /// <summary>
        /// Null until a ConfigLoadedEvent creates a publisher, and again after it is stopped or
        /// when publishing is disabled.
        /// </summary>
        private IActorRef? _publisherActor;
        /// <summary>
        /// Nobody.Instance when no collector actor was supplied, so a non-Http unit then publishes
        /// to Nobody.
        /// </summary>
        private IActorRef _dataCollectorActor;

        /// <summary>
        /// Unit actors by UnitActorKey; filled by config loads and by collector data, cleared by
        /// TryToStopUnitActorsAsync.
        /// </summary>
        private Dictionary<string, IActorRef> _unitCoordinatorActors = new();
        /// <summary>
        /// Filled by CreateStateSyncGenericActors on each config load.
        /// </summary>
        private Dictionary<string, IActorRef> _stateSyncActors = new();

        private MesSystemStatusProcessor _mesStatusProcessor;

        private IActorRef? _definitionsStateSyncActor;
        private IActorRef? _mesDefinitionsActor;
        private IActorRef? _heartbeatActor;

        #region Unit Actor Key
        /// <summary>
        /// Joins the three ids with underscores, e.g. tenant a, instance b, unit c gives "a_b_c";
        /// the unit actor is named "mes_unit_" plus this key.
        /// </summary>
        protected string UnitActorKey(Guid tenantId, Guid instanceId, Guid unitUid)
        {
            return $"{tenantId}_{instanceId}_{unitUid}";
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Resolves the store and status processor from a new scope. If the config lacks a tenant
        /// or instance id, no handlers are registered and every message goes unhandled, though
        /// PreStart still runs.
        /// </summary>
        public MesCoordinatorActor(IServiceProvider sp, IActorRef dataCollectorActor, MesConfig mesConfig)
        {
            _scope = sp.CreateScope();
            _self = Self;
            _sys = Context.System;
            _dataCollectorActor = dataCollectorActor ?? Nobody.Instance;
            _mesConfig = mesConfig;
            _context = Context;
            _workOrderStore = _scope.ServiceProvider.GetRequiredService<IWorkOrderDataStore>();

            _mesStatusProcessor = _scope.ServiceProvider.GetRequiredService<MesSystemStatusProcessor>();

            if (IsMesConfigValid(mesConfig))
            {
                Receive<CollectorDataReceivedEvent>(HandleCollectorDataReceivedEvent);
                ReceiveAsync<ConfigLoadedEvent>(HandleDataCollectorConfigLoadedEventAsync);
                ReceiveAsync<CycleUpdateMessage>(HandleCycleUpdateMessage);
            }
        }

        /// <summary>
        /// Order matters: the publisher is rebuilt before the units, and the heartbeat, sync and
        /// definitions children are created only once. A repeated event therefore rebuilds only the
        /// publisher and the unit actors.
        /// </summary>
        private async Task HandleDataCollectorConfigLoadedEventAsync(ConfigLoadedEvent message)
        {
            await CreateMqPublisherActor();
            await CreateUnitActors(message);
            // The heartbeat child is created once; a later ConfigLoadedEvent keeps it, since its
            // name mes_heartbeat_{TenantId} would still be taken.
            if (_heartbeatActor is null) CreateHeartbeatActor();
            // Receives the config and the shared sync-actor dictionary on every config load.
            _context.CreateStateSyncGenericActors(_mesConfig, _stateSyncActors);

            // Created only when syncing is on and not yet present, since the fixed name
            // "mes_definitions_state_sync_actor" can be used once per parent.
            if (_mesConfig.ShouldSyncState && _definitionsStateSyncActor is null)
            {
                Props syncActorProps = MesDefinitionsStateSyncActor.CreateProps(_sys);
                _definitionsStateSyncActor = _context.ActorOf(syncActorProps, "mes_definitions_state_sync_actor");
            }

            // Only the first config event reaches the definitions actor; later ones are not
            // forwarded to it.
            if (_mesDefinitionsActor is null)
            {
                Props mesDefinitionsActorProps = MesDefinitionsActor.CreateProps(_sys);
                _mesDefinitionsActor = _context.ActorOf(mesDefinitionsActorProps, "mes_definitions_actor");
                // Forward keeps the original sender of the ConfigLoadedEvent.
                _mesDefinitionsActor.Forward(message);
            }
        }

        /// <summary>
        /// Only checks for Guid.Empty; any other tenant and instance values pass.
        /// </summary>
        private bool IsMesConfigValid(MesConfig config)
        {
            if (config.TenantId == Guid.Empty)
            {
                _log.Error("MesCoordinatorActor: Tenant id is null or empty. Will not propagate configuration to actors");
                return false;
            }

            if (config.InstanceId == Guid.Empty)
            {
                _log.Error("MesCoordinatorActor: Instance id is null or empty. Will not propagate configuration to actors");
                return false;
            }

            return true;
        }
        #endregion

        #region Mess Actors Life Cycle Management
        /// <summary>
        /// All existing unit actors are stopped first, so a null or mismatched config leaves the
        /// coordinator with no units until collector data creates them again.
        /// </summary>
        private async Task CreateUnitActors(ConfigLoadedEvent message)
        {
            await TryToStopUnitActorsAsync();

            var collectorConfig = message.Config;

            if (collectorConfig is null)
            {
                return;
            }

            if (collectorConfig.TenantId != _mesConfig.TenantId)
            {
                _log.Debug($"Mes Coordinator Process Received Data: MesConfig.TenantId is '{_mesConfig.TenantId}' but DataCollectorConfig.TenantId is '{collectorConfig.TenantId}'. Will not create unit actor");
                return;
            }

            if (collectorConfig.InstanceId != _mesConfig.InstanceId)
            {
                _log.Debug($"Mes Coordinator Process Received Data: MesConfig.InstanceId is '{_mesConfig.InstanceId}' but DataCollectorConfig.InstanceId is '{collectorConfig.InstanceId}'. Will not create unit actor");
                return;
            }

            // Flattens device groups to devices, unit groups and units, keeping units of enabled
            // devices only; each result carries the device uid so the unit actor knows its device.
            var uniqueUnits = collectorConfig
                .DeviceGroups
                .SelectMany(dg => dg.Devices, (dg, d) => new {dg, d})
                .SelectMany(d => d.d.UnitGroups, (d, ug) => new { d, ug})
                .SelectMany(ug => ug.ug.Units, (ug, u) => new { ug, u})
                .Where(dug => dug.ug.d.d.Enabled)
                .Select(dug => new
                {
                    DeviceUid = dug.ug.d.d.Uid,
                    UnitUid = dug.u.Uid,
                    TenantId = collectorConfig.TenantId,
                    InstanceId = collectorConfig.InstanceId
                });

            // The key uses only the unit uid, so a unit listed twice gets one actor, bound to the
            // first device seen.
            foreach (var unit in uniqueUnits)
            {
                Guid unitUid = unit.UnitUid;
                Guid deviceUid = unit.DeviceUid;
                var key = UnitActorKey(_mesConfig.TenantId, _mesConfig.InstanceId, unitUid);

                if (!_unitCoordinatorActors.ContainsKey(key))
                {
                    // With Http deployment the unit publishes back to the sender of the current
                    // message, here the sender of the config event. Otherwise it uses the
                    // collector actor passed at construction.
                    var publisher = _mesConfig.DeploymentType == MesDeploymentTypes.Http
                        ? Context.Sender
                        : _dataCollectorActor;

                    var unitProps = MesUnitActor.CreateProps(
                        Context.System,
                        publisher,
                        _mesConfig,
                        deviceUid,
                        unitUid);

                    var ref_unitActor = Context.ActorOf(unitProps, "mes_unit_" + key);

                    _unitCoordinatorActors.Add(key, ref_unitActor);
                    _log.Info($"Unit coordinator actor created. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid='{unitUid}'");
                }
            }
        }

        /// <summary>
        /// Skipped when the config's tenant and instance are not valid, leaving _heartbeatActor
        /// null so a later config load tries again.
        /// </summary>
        private void CreateHeartbeatActor()
        {
            if(!_mesConfig.IsTenantAndInstanceValid())
            {
                return;
            }

            var props = MesHeartbeatActor.CreateProps(_context.System, _mesConfig);
            _heartbeatActor = _context.ActorOf(props, $"mes_heartbeat_{_mesConfig.TenantId}");
        }
        

        /// <summary>
        /// Works on a copy of the values so entries can be removed from the dictionary while
        /// looping. Each stop is awaited in turn, up to five seconds each, before the next begins.
        /// </summary>
        private async Task TryToStopUnitActorsAsync()
        {
            var actors = _unitCoordinatorActors.Values.ToList();

            foreach (var actor in actors)
            {
                if(actor is not null)
                {
                    await actor.GracefulStop(TimeSpan.FromSeconds(5));
                    // Finds the entry by its actor reference, since the loop holds values and not
                    // keys.
                    var item = _unitCoordinatorActors.FirstOrDefault(x => x.Value == actor);
                    _unitCoordinatorActors.Remove(item.Key);
                }
            }
        }
        #endregion

        #region Handle Data Collector Messages
        /// <summary>
        /// Drops payloads that are null or meant for another tenant or instance. It then sends the
        /// whole message to the definitions actor, if one exists, and gives each unit found in the
        /// readings its own message.
        /// </summary>
        private void HandleCollectorDataReceivedEvent(CollectorDataReceivedEvent message)
        {
            if (message.Payload is null)
            {
                _log.Debug("Message payload is null. Discard message");
                return;
            }

            if (message.Payload.TenantId != _mesConfig.TenantId)
            {
                _log.Debug($"Mes Coordinator Process Received Data: Message was intended for another tenant. Expects '{_mesConfig.TenantId}' but received '{message.Payload.TenantId}'. Will not forward message to unit actor");
                return;
            }

            if (message.Payload.InstanceId != _mesConfig.InstanceId)
            {
                _log.Debug($"Mes Coordinator Process Received Data: Message was intended for another instance. Expects '{_mesConfig.InstanceId}' but received '{message.Payload.InstanceId}'. Will not forward message to unit actor");
                return;
            }

            // Told before the split, so the definitions actor sees every accepted payload,
            // including readings without a signal type.
            _mesDefinitionsActor?.Tell(message);

            //1 - Split DataCollector messages into Device MES messages

            var uniqueUnitsAndDevices = message
                .Payload
                .Readings
                .Where(x => !string.IsNullOrWhiteSpace(x.ReadingDefExtraProps?.SignalType))
                .Select(x => new { x.DeviceUid, x.UnitUid })
                .Distinct();

            foreach (var idSet in uniqueUnitsAndDevices)
            {
                Guid unitUid = idSet.UnitUid;
                Guid deviceUid = idSet.DeviceUid;
                var key = UnitActorKey(_mesConfig.TenantId, _mesConfig.InstanceId, unitUid);

                IActorRef reference_unitCoordinatorActor = null!;

                // Unit actors are also created lazily here, so data for a unit missing from the
                // loaded config still gets an actor.
                if (!_unitCoordinatorActors.ContainsKey(key))
                {
                    // Same publisher choice as at config load; under Http the sender of this data
                    // message becomes the unit's publisher.
                    var publisher = _mesConfig.DeploymentType == MesDeploymentTypes.Http
                        ? Context.Sender
                        : _dataCollectorActor;

                    var coordinatorProps = MesUnitActor.CreateProps(
                        Context.System,
                        publisher,
                        _mesConfig,
                        deviceUid,
                        unitUid);

                    reference_unitCoordinatorActor = Context.ActorOf(coordinatorProps, "mes_unit_" + key);
                    _unitCoordinatorActors.Add(key, reference_unitCoordinatorActor);

                    _log.Info($" Unit coordinator actor created. TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid ='{unitUid}'");
                }
                else
                {
                    reference_unitCoordinatorActor = _unitCoordinatorActors[key];

                    _log.Debug($"Unit coordinator actor discovered. TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid ='{unitUid}'");
                }

                // Takes every reading of the unit, including those without a signal type, whatever
                // their device uid.
                var collectorReadings = message.Payload.Readings.Where(x => x.UnitUid == unitUid).ToList();

                if (!collectorReadings.Any())
                {
                    _log.Debug($"No readings were intended for TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid ='{unitUid}'");
                    continue;
                }

                // The tenant, instance, version and time zone offset from the payload go into the
                // transform for each reading.
                var unitMesContextMessage = new MesUnitDataReadingMessage(_mesConfig.TenantId, _mesConfig.InstanceId)
                {
                    DeviceUid = deviceUid,
                    UnitUid = unitUid,
                    Readings = collectorReadings.TransformReadingPayload(message.Payload.TenantId, message.Payload.InstanceId, message.Payload.Version, message.Payload.TimeZoneOffset)
                };

                // Forward keeps the collector's sender for the unit actor.
                reference_unitCoordinatorActor.Forward(unitMesContextMessage);
            }
        }
        #endregion  


        #region Handle CycleUpdateMessage

        /// <summary>
        /// Arrives from the event stream subscription made in PreStart. Keeps only work orders for
        /// this tenant and instance that have an Order, stores them, then turns test-production
        /// flags into readings for existing unit actors.
        /// </summary>
        private async Task HandleCycleUpdateMessage(CycleUpdateMessage message)
        {
            // A null message or null WorkOrders gives null, which the next check treats as nothing
            // to do.
            var payloadToUse = message?.WorkOrders?.Where(x => x.Unit.TenantId == _mesConfig.TenantId).Where(x => x.Unit.InstanceId == _mesConfig.InstanceId).Where(x => x.Order is not null).ToList();

            if (payloadToUse is null || payloadToUse.Count <= 0)
            {
                _log.Debug("Skip external work order message. No items with valid Order");
                return;
            }

            _log.Info("Work order will be created or updated");
            // The write is awaited, so the next message waits for it, and a failed write is logged
            // before the readings are routed.
            try
            {
                await _workOrderStore.CreateOrUpdateAsync(payloadToUse!);
            }
            catch (Exception e)
            {
                _log.Error(e, "Can not create or update work orders");
            }

            //There are no sensors in this environment, so the Unit actor needs to use this
            // information to generate it's own readings for TP and ROS

            var typedReadings = payloadToUse?.Where(x => x.IsTestProduction.HasValue).ToList();

            if (typedReadings?.Count > 0)
            {
                if (typedReadings?.Count > 0)
                {
                    foreach (var item in typedReadings!)
                    {
                        // A null payload means no reading for that work order, and it is skipped.
                        var readingPayload = item.CreateTestProductionPayload();

                        if (readingPayload is not null)
                        {
                            var key = UnitActorKey(item.Unit.TenantId, item.Unit.InstanceId, item.Unit.UnitUid);

                            // Units without an actor are skipped; this handler never creates unit
                            // actors.
                            if (_unitCoordinatorActors.ContainsKey(key))
                            {
                                var reference_unitCoordinatorActor = _unitCoordinatorActors[key];

                                // One message per work order, holding only the generated reading.
                                var unitMesContextMessage = new MesUnitDataReadingMessage(item.Unit.TenantId, item.Unit.InstanceId)
                                {
                                    DeviceUid = item.Unit.DeviceUid,
                                    UnitUid = item.Unit.UnitUid,
                                    Readings = new List<ReadingPayload>() { readingPayload }
                                };

                                reference_unitCoordinatorActor.Forward(unitMesContextMessage);
                            }
                        }
                    }
                }
            }
        }
        #endregion  

        #region MQ Publish Actor Management
        /// <summary>
        /// Stops any current publisher first, so a config load that disables publishing leaves none
        /// running. Otherwise exactly one publisher is created under a fixed name per broker type.
        /// </summary>
        private async Task CreateMqPublisherActor()
        {
            await TryToStopMqPublisherActor();

            if(_mesConfig?.Publisher?.Enabled != true)
            {
                return;
            }

            switch (_mesConfig?.Publisher?.PublisherType)
            {
                case MqBrokerTypes.RabbitMQ:
                    var rabbitProps = MesRabbitPublisherActor.CreateProps(_context!.System, _mesConfig);
                    _publisherActor = _context.ActorOf(rabbitProps, "mes_rabbit_publisher");
                break;

                case MqBrokerTypes.Mqtt:
                    var mqttProps = MesMqttPublisherActor.CreateProps(_context!.System, _mesConfig);
                    _publisherActor = _context.ActorOf(mqttProps, "mes_mqtt_publisher");
                break;

                case MqBrokerTypes.Redis:
                    var redisActorProps = MesRedisPublisherActor.CreateProps(_context!.System, _mesConfig);
                    _publisherActor = _context.ActorOf(redisActorProps, "mes_redis_publisher");
                break;

                // No publisher is created for an unset or unknown type; only an error is logged.
                case null:
                    _log.Error("Core MES consumer type is null");
                break;

                default:
                    _log.Error($"Core MES publisher type is not supported {_mesConfig.Publisher.PublisherType}");
                break;
            }
        }


        /// <summary>
        /// Waits up to five seconds for the stop and then clears the field so the next create
        /// starts from null.
        /// </summary>
        private async Task TryToStopMqPublisherActor()
        {
            if(_publisherActor is null)
            {
                return;
            }

            _log.Info("Will shut down MQ publisher actor");
            await _publisherActor.GracefulStop(TimeSpan.FromSeconds(5));
            _publisherActor = null;

            _log.Info("MES MQ publisher actor was shut down");
        }
        #endregion

        #region Set Mes State at Start Stop
        /// <summary>
        /// Blocks the actor thread on the async start call, so PreStart does not return until it
        /// finishes. A failure is logged, and the unfinished items are still ended afterwards.
        /// </summary>
        private void SetMesStarted()
        {
            try
            {
                _log.Info($"MES Coordinator actor will attempt to set Mes started. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
                _mesStatusProcessor.PerformStartAsync(_mesConfig.TenantId, _mesConfig.InstanceId).GetAwaiter().GetResult();
                _log.Info($"MES Coordinator actor completed set Mes started. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"MES Coordinator actor can not set Mes started. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
            }

            TryToEndUnfinishedSignalsAndSlices();
        }

        /// <summary>
        /// Also blocks until the processor finishes; errors are logged and not rethrown, so startup
        /// goes on.
        /// </summary>
        private void TryToEndUnfinishedSignalsAndSlices()
        {
            try
            {
                _log.Info($"MES Coordinator actor will attempt to end unfinished stoppages before start. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
                _mesStatusProcessor.ForceEndUnfinishedItems(_mesConfig.TenantId, _mesConfig.InstanceId).GetAwaiter().GetResult();
                _log.Info($"MES Coordinator actor ended unfinished stoppages before start. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"MES Coordinator actor can not end unfinished stoppages before start. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
            }
        }
        #endregion

        #region Dispose 
        /// <summary>
        /// Releases the scope and the status processor when the actor stops.
        /// </summary>
        protected override void PostStop()
        {
            _scope?.Dispose();
            _mesStatusProcessor?.Dispose();
        }
        #endregion

        #region Actor System Life cycke
        /// <summary>
        /// The status calls run before the subscription, so work-order events are only received
        /// after start-up has finished.
        /// </summary>
        protected override void PreStart()
        {
            SetMesStarted();
            _context.System.EventStream.Subscribe<CycleUpdateMessage>(_self);
        }
        #endregion

        #region Props Factories
        /// <summary>
        /// Builds props through Akka's DI resolver, which supplies the IServiceProvider constructor
        /// argument from the actor system's service provider.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, IActorRef dataCollectorActor, MesConfig config)
        {
            return DependencyResolver.For(sys).Props<MesCoordinatorActor>(dataCollectorActor, config);
        }

        /// <summary>
        /// Passes Nobody.Instance as the collector, so in a non-Http deployment units publish to
        /// Nobody.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, MesConfig config)
        {            
            return DependencyResolver.For(sys).Props<MesCoordinatorActor>(Nobody.Instance, config);
        }
        #endregion
    }
}
