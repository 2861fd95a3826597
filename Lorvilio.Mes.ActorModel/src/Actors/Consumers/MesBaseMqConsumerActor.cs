/*
 * Consumes broker messages for the single tenant and instance named in MesConfig and routes their
 * data to child actors. Readings are filtered to that pair, forwarded whole to a definitions
 * child, passed through the undefined-stoppage generator and sent per unit to unit actors created
 * on first use. Work orders are stored, fed into the generator's cycle data and may produce
 * test-production readings. Subclasses supply the broker connection through the abstract start,
 * stop and queue methods. The order of calls is constructor, then PreStart, then periodic
 * connection checks, then AroundPostStop and PostStop.
 */
using Akka.Actor;
using Akka.Event;
using AutoMapper.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.ActorModel.Actors.Sync;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.Mes.ActorModel.Actors.Consumers
{
    /// <summary>
    /// Base consumer whose handlers and children exist only when the tenant and instance ids are
    /// set.
    /// </summary>
    public abstract class MesBaseMqConsumerActor : ReceiveActor, IWithTimers
    {
        #region Fields

        protected readonly ILoggingAdapter _log = Context.GetLogger();
        /// <summary>
        /// Holds the scope that resolves the store and the status processor, so both live as long
        /// as the actor does; PostStop disposes it.
        /// </summary>
        protected readonly IServiceScope _scope;
        protected readonly MesConfig _mesConfig;
        protected readonly IActorRef _self;
        /// <summary>
        /// Keeps cycle state that is shared by the batch path, the timer path and work-order
        /// updates, all of which run inside this actor's handlers.
        /// </summary>
        protected readonly UndefinedStoppageSignalGenerator _undefinedStoppageSignalGenerator;
        protected readonly IWorkOrderDataStore _workOrderStore;

        private readonly MesSystemStatusProcessor _mesStatusProcessor;
        private IActorRef _definitionsStateSyncActor;
        private IActorRef _mesDefinitionsActor;

        /// <summary>
        /// The same key starts the connection-check timer in PreStart and cancels it in
        /// AroundPostStop, so both places must keep using this field.
        /// </summary>
        protected string _timerKey = "mes_consumer_actor_conn";

        #endregion Fields

        #region Measurement Actor keys

        /// <summary>
        /// Keyed by UnitActorKey; this class only ever adds entries, so each unit actor stays
        /// registered once it has been created.
        /// </summary>
        protected Dictionary<string, IActorRef> _unitCoordinatorActors = new();
        protected Dictionary<string, IActorRef> _workOrderSubscribers = new();
        protected Dictionary<string, IActorRef> _stateSyncActors = new();

        #endregion Measurement Actor keys

        /// <summary>
        /// Akka sets this because the class implements IWithTimers; every use goes through a
        /// null-conditional call.
        /// </summary>
        public ITimerScheduler Timers { get; set; }

        public MesBaseMqConsumerActor(IServiceProvider sp, MesConfig mesConfig)
        {
            _scope = sp.CreateScope();
            _mesConfig = mesConfig;
            // Cached so the timer handler can send generated readings back into this actor's own
            // mailbox.
            _self = Self;
            _undefinedStoppageSignalGenerator = new();

            _workOrderStore = _scope.ServiceProvider.GetRequiredService<IWorkOrderDataStore>();
            _mesStatusProcessor = _scope.ServiceProvider.GetRequiredService<MesSystemStatusProcessor>();

            // When either id is empty, no handlers are registered and no children are created, but
            // PreStart still runs and starts the timers.
            if (IsMesConfigValid())
            {
                Receive<MqDataReadingMessage>(HandleMqDataReadingMessage);
                Receive<UndefinedStoppageTimerMessage>(_ => HandleUndefinedStoppageTimerMessage());
                ReceiveAsync<CheckMqBrokerConnectionMessage>(HandleCheckMqBrokerConnectionMessage);
                ReceiveAsync<MqWorkOrderMessage>(HandleMqWorkOrderMessageAsync);

                MesExtensions.CreateWorkOrderSubscriberActors(Context, _mesConfig, _workOrderSubscribers);

                StateSyncActorExtensions.CreateStateSyncGenericActors(Context, _mesConfig, _stateSyncActors);

                // The field is assigned only here, so in effect the definitions sync child is
                // created exactly when ShouldSyncState is set.
                if (_mesConfig.ShouldSyncState && _definitionsStateSyncActor is null)
                {
                    var syncActorProps = MesDefinitionsStateSyncActor.CreateProps(Context.System);

                    // Child names are fixed strings, so each consumer has one such child; the same
                    // name used twice under one parent is rejected by Akka.
                    _definitionsStateSyncActor = Context.ActorOf(syncActorProps, $"{"mes_mqconsumer_mes_definitions_state_sync_actor"}");
                }

                if (_mesDefinitionsActor is null)
                {
                    var mesDefinitionsActorProps = MesDefinitionsActor.CreateProps(Context.System);

                    _mesDefinitionsActor = Context.ActorOf(mesDefinitionsActorProps, $"{"mes_mq_consumer_definitions_actor"}");
                }

                CreateHeartbeatActor();
            }
        }

        /// <summary>
        /// Checks the tenant first, then the instance, logs which id is empty and returns false at
        /// the first failure.
        /// </summary>
        private bool IsMesConfigValid()
        {
            if (_mesConfig.TenantId == Guid.Empty)
            {
                _log.Error($"Mes MQ Broker Actor: Tenant id is null or empty. Will not propagate configuration to actors");
                return false;
            }

            if (_mesConfig.InstanceId == Guid.Empty)
            {
                _log.Error($"Mes MQ Broker Actor: Instance id is null or empty. Will not propagate configuration to actors");
                return false;
            }

            return true;
        }
        private void CreateHeartbeatActor()
        {
            if (!IsMesConfigValid())
            {
                return;
            }

            var heartbeatActorProps = MesHeartbeatActor.CreateProps(Context.System, _mesConfig);

            // The name is mes_heartbeat_ followed by the tenant Guid, so there is one heartbeat
            // child per tenant under this actor.
            var actorName = $"{"mes_heartbeat_"}{_mesConfig.TenantId}";
            var heartbeatActor = Context.ActorOf(heartbeatActorProps, actorName);

        }
        /// <summary>
        /// Blocks on the async start call; a failure is logged and not rethrown, so the actor keeps
        /// starting and the cleanup of unfinished items still runs.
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
        private void TryToEndUnfinishedSignalsAndSlices()
        {
            try
            {
                _log.Info($"MES Coordinator actor will attempt to end unfinished stoppages before start. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");

                // Blocks until the processor has force-ended leftover items for this tenant and
                // instance.
                _mesStatusProcessor.ForceEndUnfinishedItems(_mesConfig.TenantId, _mesConfig.InstanceId).GetAwaiter().GetResult();

                _log.Info($"MES Coordinator actor ended unfinished stoppages before start. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"MES Coordinator actor can not end unfinished stoppages before start. TenantId={_mesConfig.TenantId}, InstanceId={_mesConfig.InstanceId}");
            }
        }

        /// <summary>
        /// Runs on every connection-check tick, not just once, so StartAsync is called over and
        /// over while the actor lives.
        /// </summary>
        protected async Task HandleCheckMqBrokerConnectionMessage(CheckMqBrokerConnectionMessage d)
        {
            await StartAsync();
        }

        protected virtual void HandleMqDataReadingMessage(MqDataReadingMessage message)
        {
            // A reading is kept only when both its tenant and instance match; a null message or
            // payload yields null, which the next check treats as empty.
            var filteredPayload = message?.Payload?.Where(x => x.TenantId == _mesConfig.TenantId)?.Where(x => x.InstanceId == _mesConfig.InstanceId)?.ToList();

            if (filteredPayload is null || filteredPayload.Count <= 0)
            {
                _log.Debug($"{nameof(HandleMqDataReadingMessage)}: Message payload contains no items intended for TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'. Discard message");
                return;
            }

            // The original unfiltered message is forwarded, and the original sender is kept.
            if (_mesDefinitionsActor is not null)
                _mesDefinitionsActor.Forward(message);

            // One pass per unit: each pass sends the unit all its readings of the batch.
            foreach (var item in filteredPayload.GroupBy(x => x.UnitUid).Select(g => g.First()))
            {
                // The device, the time-zone offset and the key come from the first reading of each
                // unit group.
                var unitUid = item.UnitUid;
                var deviceUid = item.DeviceUid;
                var key = UnitActorKey(_mesConfig.TenantId, _mesConfig.InstanceId, unitUid);
                var tzOffset = item.TimeZoneOffset;
                IActorRef unitCoordinatorActor = null;

                if (!_unitCoordinatorActors.ContainsKey(key))
                {
                    var unitActorProps = MesUnitActor.CreateProps(Context.System, ActorRefs.Nobody, _mesConfig, deviceUid, unitUid);

                    // The child name uses only the unit uid, while the dictionary key also
                    // includes the tenant and instance.
                    unitCoordinatorActor = Context.ActorOf(unitActorProps, $"{"mes_unit_"}{unitUid}");

                    _unitCoordinatorActors.Add(key, unitCoordinatorActor);

                    _log.Info($"Unit coordinator actor created. TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid ='{unitUid}'");
                }
                else
                {
                    unitCoordinatorActor = _unitCoordinatorActors[key];
                    _log.Debug($"Unit coordinator actor discovered. TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid ='{unitUid}'");
                }

                // Readings are taken from message.Payload for this unit; those whose
                // MesDoNotProcess is true are dropped, and a reading with null extra props is
                // kept.
                var readingsSlice = message.Payload.Where(x => x.ReadingDefExtraProps?.MesDoNotProcess != true).Where(x => x.UnitUid == unitUid).ToList();

                // The generator may add undefined-stoppage readings based on its cached cycles, so
                // the list can differ from its input.
                readingsSlice = _undefinedStoppageSignalGenerator.EvaluateUndefinedStoppages(readingsSlice, _mesConfig.TenantId, _mesConfig.InstanceId, tzOffset);

                if (readingsSlice is null || readingsSlice.Count <= 0)
                {
                    _log.Debug($"No readings were intended for TenanatId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid ='{unitUid}'");
                    continue;
                }

                var messageToSend = new MesUnitDataReadingMessage(_mesConfig.TenantId, _mesConfig.InstanceId)
                {
                    DeviceUid = deviceUid,
                    UnitUid = unitUid,
                    Readings = readingsSlice!
                };

                unitCoordinatorActor.Forward(messageToSend);
            }
        }

        /// <summary>
        /// Stores matching work orders, refreshes the generator's cycles and then sends any
        /// test-production readings to their unit actors.
        /// </summary>
        protected virtual async Task HandleMqWorkOrderMessageAsync(MqWorkOrderMessage message)
        {
            var mesExternalWorkOrderPayload = message?.Payload?.Where(x => x.Unit.TenantId == _mesConfig.TenantId)?.Where(x => x.Unit.InstanceId == _mesConfig.InstanceId)?.ToList();

            if (mesExternalWorkOrderPayload is null || mesExternalWorkOrderPayload.Count <= 0)
            {
                return;
            }

            _log.Info($"Create or update work orders. TenantId={_mesConfig.TenantId}");

            // Awaited inside ReceiveAsync, so no other message is handled until the store write
            // finishes.
            await _workOrderStore.CreateOrUpdateAsync(mesExternalWorkOrderPayload!);

            _log.Info($"Update cycles. TenantId={_mesConfig.TenantId}");

            // Updating the cycles after the store write means later stoppage evaluations use the
            // new orders' cycle data.
            _undefinedStoppageSignalGenerator.UpdateCyclesFromWorkOrder(mesExternalWorkOrderPayload);

            // HasValue selects orders whose flag is true or false; only orders with a null flag
            // are skipped.
            var testOrdersReadingPayload = mesExternalWorkOrderPayload!.Where(x => x.IsTestProduction.HasValue).ToList();

            if (testOrdersReadingPayload?.Count > 0)
            {
                foreach (var item in testOrdersReadingPayload)
                {
                    var readingPayload = item?.CreateTestProductionPayload();

                    if (readingPayload is not null)
                    {
                        var key = UnitActorKey(item.Unit.TenantId, item.Unit.InstanceId, item.Unit.UnitUid);

                        // Test readings reach only units that already have an actor from an
                        // earlier reading batch; for other units they are dropped.
                        if (_unitCoordinatorActors.ContainsKey(key))
                        {
                            var unitCoordinatorActor = _unitCoordinatorActors[key];

                            var messageToSend = new MesUnitDataReadingMessage(item.Unit.TenantId, item.Unit.InstanceId)
                            {
                                DeviceUid = item.Unit.DeviceUid,
                                UnitUid = item.Unit.UnitUid,
                                Readings = new List<ReadingPayload>() { readingPayload }
                            };

                            unitCoordinatorActor.Forward(messageToSend);
                        }
                    }
                }
            }
        }

        #region Unit Actor keys
        /// <summary>
        /// Joins the three Guids with underscores; the same key is used for creation and lookup in
        /// both handlers.
        /// </summary>
        protected string UnitActorKey(Guid tenantId, Guid instanceId, Guid unitUid)
        {
            return $"{tenantId}_{instanceId}_{unitUid}";
        }

        #endregion Unit Actor keys

        protected abstract Task StartAsync();

        protected abstract Task StopAsync();

        /// <summary>
        /// The queue bind and unbind methods are not called from this class.
        /// </summary>
        protected abstract Task UnbindFromQueueAsync();

        protected abstract Task<bool> BindToQueueAsync();

        /// <summary>
        /// Marks MES started and clears unfinished items before either timer starts.
        /// </summary>
        protected override void PreStart()
        {
            SetMesStarted();

            // The interval falls back to 5 seconds when no value comes through; a value of 30
            // gives a check every 30 seconds.
            var syncInterval = TimeSpan.FromSeconds(_mesConfig?.Consumer.CheckConnectionIntervalInSeconds ?? 5);
            var delay = TimeSpan.FromMilliseconds(10);
            // The first connection check fires after 10 ms, so the broker is started almost at
            // once, and then every interval.
            Timers?.StartPeriodicTimer(_timerKey, new CheckMqBrokerConnectionMessage(), delay, syncInterval);

            // Undefined stoppages are also evaluated between batches, so a unit that goes silent
            // still gets one once its cycle runs out.
            Timers?.StartPeriodicTimer(nameof(UndefinedStoppageTimerMessage), new UndefinedStoppageTimerMessage(), syncInterval);
        }

        /// <summary>
        /// Generated readings go to the actor's own mailbox instead of being handled in place.
        /// </summary>
        private void HandleUndefinedStoppageTimerMessage()
        {
            // Evaluates the cached state only; generated readings go through the normal batch path.
            var generated = _undefinedStoppageSignalGenerator.EvaluateUndefinedStoppages(null, _mesConfig.TenantId, _mesConfig.InstanceId, null);
            if ((generated?.Count ?? 0) > 0)
            {
                // Generated readings re-enter through HandleMqDataReadingMessage, so tenant
                // filtering, definitions forwarding and per-unit routing all apply to them.
                _self.Tell(new MqDataReadingMessage { Payload = generated.ToArray() });
            }
        }

        public override void AroundPostStop()
        {
            // The timer is cancelled before StopAsync so that no further connection checks are
            // queued during shutdown. StopAsync is waited for before base.AroundPostStop runs.
            Timers?.Cancel(_timerKey);
            Timers?.Cancel(nameof(UndefinedStoppageTimerMessage));

            try
            {
                // Blocks until the broker consumer stops; an exception is logged so that
                // base.AroundPostStop still runs.
                StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Stopping the broker consumer failed");
            }

            base.AroundPostStop();
        }
        /// <summary>
        /// Akka calls this from base.AroundPostStop, so the scope is disposed only after StopAsync
        /// has finished.
        /// </summary>
        protected override void PostStop()
        {
            _scope?.Dispose();
        }
    }
}
