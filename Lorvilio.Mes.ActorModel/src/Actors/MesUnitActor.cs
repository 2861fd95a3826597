/*
 * Handles reading messages for one production unit. Messages for another tenant, instance or unit
 * are dropped, and the rest are merged into a per-unit cache. Unit-on and test-production flags
 * are derived from that cache, and the changed readings pass through a fixed chain of processors.
 * Processors publish state changes by raising an event, which this actor sends to the broker and
 * which can ask two child actors to snapshot counters. The processors come from a service scope
 * that the actor owns; on stop, their handlers are detached and the scope is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Counter;
using System.Text.Json;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Commons;
using Lorvilio.Mes.Model;
using Lorvilio.NightWatch.TimeService;
using Lorvilio.Mes.ActorModel.Models;

namespace Lorvilio.Mes.ActorModel.Actors
{
    public class MesUnitActor: ReceiveActor
    {
        /// <summary>
        /// Created in the constructor and disposed in PostStop; the five processors are resolved
        /// from it.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly IActorRef _dataCollectorActor;
        private readonly ILoggingAdapter _log = Context.GetLogger();
        /// <summary>
        /// Not readonly because CreateChildActors assigns it. The constructor calls that method, so
        /// the field is set before any message arrives.
        /// </summary>
        private IActorRef _counterSliceActor;
        private IActorRef _pulseCounterActor;
        private readonly MesConfig _mesConfig;
        /// <summary>
        /// Lives across messages. State flags are therefore computed from every reading cached so
        /// far, not just the current batch.
        /// </summary>
        private readonly IDictionary<ReadingPayloadKey, ReadingPayload> _cache =
            new ConcurrentDictionary<ReadingPayloadKey, ReadingPayload>();
        /// <summary>
        /// Builds a new list from the cache on every access, so callers enumerate a snapshot rather
        /// than the live dictionary.
        /// </summary>
        private List<ReadingPayload> CachedReadings => _cache.Values.Select(x => x).ToList();
        private readonly Guid _unitUid;
        private readonly ActorSystem _sys;
        private readonly StoppageProcessor _stoppageProcessor;
        private readonly AlertProcessor _alertProcessor;
        private readonly CounterProcessor _counterProcessor;
        private readonly WorkOrderProcessor _workOrderProcessor;
        private readonly TestProductionProcessor _testProdProcessor;
        private readonly Guid _deviceUid;

        public MesUnitActor(IServiceProvider sp, IActorRef dataCollectorActor, MesConfig mesConfig, Guid deviceUid, Guid unitUid)
        {
            _scope = sp.CreateScope();
            // A null reference becomes Nobody, so the counter slice child never receives a null
            // actor reference.
            _dataCollectorActor = dataCollectorActor ?? ActorRefs.Nobody;
            _mesConfig = mesConfig;
            _deviceUid = deviceUid;
            _unitUid = unitUid;

            _sys = Context.System;
            _stoppageProcessor = _scope.ServiceProvider.GetRequiredService<StoppageProcessor>();
            _alertProcessor = _scope.ServiceProvider.GetRequiredService<AlertProcessor>();
            _counterProcessor = _scope.ServiceProvider.GetRequiredService<CounterProcessor>();
            _workOrderProcessor = _scope.ServiceProvider.GetRequiredService<WorkOrderProcessor>();
            _testProdProcessor = _scope.ServiceProvider.GetRequiredService<TestProductionProcessor>();
            // All five processors share one handler, so every published state change goes through
            // PublishStateChangeToBroker.
            _stoppageProcessor.PublishStateChangeToBroker += PublishStateChangeToBroker;
            _alertProcessor.PublishStateChangeToBroker += PublishStateChangeToBroker;
            _counterProcessor.PublishStateChangeToBroker += PublishStateChangeToBroker;
            _workOrderProcessor.PublishStateChangeToBroker += PublishStateChangeToBroker;
            _testProdProcessor.PublishStateChangeToBroker += PublishStateChangeToBroker;
            
            CreateChildActors();

            ReceiveAsync<MesUnitDataReadingMessage>(ProcessDataReadings);
        }

        /// <summary>
        /// Returning from any guard inside the try also skips the forwarding at the end, so
        /// children see only messages that passed the filters and had readings. A caught exception
        /// still falls through to the forwarding.
        /// </summary>
        private async Task ProcessDataReadings(MesUnitDataReadingMessage message)
        {
            try
            {
                if (message.TenantId != _mesConfig.TenantId)
                {
                    _log.Debug($"Unit Actor Process Data Readings: Message was intended for another tenant. Expects '{_mesConfig.TenantId}' but received '{message.TenantId}'. Skipping message");
                    return;
                }
                if (message.InstanceId != _mesConfig.InstanceId)
                {
                    _log.Debug($"Unit Actor Process Data Readings: Message was intended for another instance. Expects '{_mesConfig.InstanceId}' but received '{message.InstanceId}'. Skipping message");
                    return;
                }
                if (message.UnitUid != _unitUid)
                {
                    _log.Debug($"Unit Actor Process Data Readings: Message was intended for another unit. Expects '{_unitUid}' but received '{message.UnitUid}'. Skipping message");
                    return;
                }
                
                // A null Readings collection yields null and is treated the same as an empty
                // batch.
                var readings = message.Readings?.FilterReadingsByUnit(_mesConfig.TenantId!, _mesConfig.InstanceId!, _unitUid);
                if (readings == null || readings.Count <= 0)
                {
                    _log.Debug($"Unit Actor Process Data Readings: Message contains no readings. UnitUid:{_unitUid}. Skipping message");
                    return;
                }
                
                var unitKey = message.UnitKey;
                // A null result from CachePayload becomes an empty list, so the processors still
                // run with no changes.
                var changes = _cache.CachePayload(readings, _unitUid) ?? new List<ReadingPayload>();
                // Computed from the whole cache after the merge, so a batch without the on signal
                // keeps the last known state; an undetermined state counts as off.
                var isUnitOn =
                    CachedReadings
                        .IsUnitOn() ?? false;
                        
                var testProdOn = CachedReadings
                        .IsTestProductionOn() ?? false;
                // Keyed by the message's UnitKey rather than _unitUid.
                MesGlobalUnitStateManager.Instance.SetUnitOn(unitKey, isUnitOn);
                MesGlobalUnitStateManager.Instance.SetTestProdOn(unitKey, testProdOn);

                // Must run before the processors because it rewrites stoppage and test-production
                // rows in changes.
                EvalTestProduction(changes);
                
                // The awaits run in sequence. If one throws, the later processors and the counter
                // publishing are skipped, and the error is logged below.
                await _testProdProcessor.Process(changes);
                await _stoppageProcessor.ProcessAsync(changes);
                await _alertProcessor.ProcessAsync(changes, isUnitOn);
                await _counterProcessor.ProcessAsync(changes, isUnitOn);
                await ProcessWorkOrderRelatedSignals(changes, isUnitOn);
                PublishCountersToMessageBroker(changes);

            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not process unit data readings. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            }
            // Forward keeps the original sender.
            _counterSliceActor?.Forward(message);
            _pulseCounterActor?.Forward(message);
        }

        /// <summary>
        /// Rewrites changes while test production is involved. If the cached test-production signal
        /// is started, the stoppage starts in this batch are swapped for copies marked PLANNED with
        /// maximum planned duration. If the batch itself carries a test-production reading, every
        /// other running cached stoppage is split. For example, stoppage S running when test
        /// production starts gets an end row at now minus 10 microseconds, then a restart row at
        /// now marked PLANNED.
        /// </summary>
        private void EvalTestProduction(List<ReadingPayload> changes)
        {
            var testProd = this._cache
                .Where(r => r.Value.IsTestProd())
                .Select(r => r.Value)
                .FirstOrDefault();

            // When no test-production reading has ever been cached, changes are left untouched.
            if (testProd is null) return;

            var testProdStarted = testProd.IsSignalStarted();
            var newStoppages = changes
                .Select(x => x.Copy())
                .Where(r => r.IsStoppage() && r.IsSignalStarted()).ToList();
            
            if (testProdStarted)
            {
                newStoppages.ForEach(r =>
                {
                    r.ReadingDefExtraProps.SignalCategory = "PLANNED";
                    r.ReadingDefExtraProps.StoppagePlannedDurationMilliseconds = double.MaxValue;
                });
                
                //eliminar paradas que estén consideradas en newStoppages
                changes.RemoveAll(x => newStoppages.Any(m => m.Key() == x.Key()));
                
                
                // Added after the removal above, so each rewritten stoppage key appears once in
                // changes.
                changes.SafeAddRange(newStoppages);
            }

            if (changes.Any(x => x.IsTestProd()))
            {
                // Stoppages already rewritten in this batch are excluded, so they are not ended
                // and restarted a second time.
                var otherSignals = this._cache
                    .Where(r => r.Value.IsStoppage() && r.Value.IsSignalStarted())
                    .Where(r => !newStoppages.Any(x => x.Key() == r.Value.Key()))
                    .Select(r => r.Value)
                    .ToList();

                // Both synthetic row sets use this one timestamp, keeping each end row just before
                // its restart row.
                var now = NwTimeService.UtcNow;

                var csEndRows = otherSignals.Select(s => s.Copy()).ToList();
                csEndRows.ForEach(s =>
                {
                    s.Value = s.ReadingDefExtraProps.StopEndValue;
                    // Ten microseconds earlier, so the end orders before the restart row for the
                    // same key.
                    s.ReceivedOnUtc = now.AddMicroseconds(-10);
                });
                
                changes.SafeAddRange(csEndRows);

                var csPlannedsRows = otherSignals.Select(x => x.Copy()).ToList();

                csPlannedsRows.ForEach(r =>
                {
                    // When test production has ended, the restart row takes its category and
                    // planned duration from the cached reading for that key; otherwise it becomes
                    // PLANNED with int.MaxValue.
                    var cachedRow = testProdStarted ?  null : _cache[r.Key()];
                    r.ReceivedOnUtc = now;
                    r.ReadingDefExtraProps.SignalCategory = cachedRow is null ? "PLANNED" : cachedRow.ReadingDefExtraProps.SignalCategory;
                    r.ReadingDefExtraProps.StoppagePlannedDurationMilliseconds =  cachedRow is null ? int.MaxValue : cachedRow.ReadingDefExtraProps.StoppagePlannedDurationMilliseconds;
                });
                
                changes.SafeAddRange(csPlannedsRows);
            }
        }
        
        /// <summary>
        /// When the batch carries no stock-cycle signal, the cached ones are passed so the work
        /// order processor still has them. Otherwise null is passed, and only the signals in
        /// changes are available. Stock cycles are processed after the general work order step.
        /// </summary>
        private async Task ProcessWorkOrderRelatedSignals(List<ReadingPayload> changes, bool isUnitOn)
        {
            var cycleSignals = !changes.Any(x => x.IsStockCycleSignal())
                ? CachedReadings.Where(x => x.IsStockCycleSignal()).ToList()
                : null;
            await _workOrderProcessor.ProcessAsync(changes, isUnitOn, cycleSignals);
            await _workOrderProcessor.ProcessStockCycles(changes);
        }
        
        /// <summary>
        /// Sends e.Data to e.Topic. When TakeCounterSnapshot is set, both children are also asked
        /// to save slices, each stamped by its own clock read.
        /// </summary>
        private void PublishStateChangeToBroker(object sender, PublishStateChangeToBrokerEventArgs e)
        {
            _sys.PublishToBroker(e.Data, e.Topic);
            if (!e.TakeCounterSnapshot) return;
            _counterSliceActor.Tell(new SaveCounterSlicesMessage()
            {
                TriggeredBy = e.TakeCounterSnapshotTriggeredBy,
                RequestedOn = NwTimeService.UtcNow
            });
            _pulseCounterActor.Tell(new SavePulseCounterSlicesMessage()
            {
                TriggeredBy = e.TakeCounterSnapshotTriggeredBy,
                RequestedOn = NwTimeService.UtcNow
            });
        }

        /// <summary>
        /// Each changed counter reading becomes a MesCounterDto on the counter topic. Value is
        /// filled only when ValueType equals the name of double ("Double") and is null otherwise.
        /// An exception stops publishing for the rest of the batch.
        /// </summary>
        private void PublishCountersToMessageBroker(List<ReadingPayload> readings)
        {
            var counterReadings = readings.Where(r => r.IsAnyCounter());
            try
            {
                foreach (var item in counterReadings)
                {
                    var counterDto = new MesCounterDto
                    {
                        TenantId = item.TenantId,
                        InstanceId = item.InstanceId,
                        UnitUid = item.UnitUid,
                        ReadingDefUid = item.ReadingDefUid,
                        Index = item.Index,
                        MeasureUnit = item.MeasurementUnit,
                        Value = item.ValueType == typeof(double).Name ? (double?)(item.Value) : null,
                        ReceivedOnUtc = item.ReceivedOnUtc,
                        SignalType = item.ReadingDefExtraProps?.SignalType
                    };
                    var publishMessage = counterDto.ToBrokerPublishMessage(Model.Configuration.MqPublisherConsts.Topics.CounterTopic);
                    if (publishMessage is not null)
                    {
                        // Goes straight to the event stream, unlike PublishStateChangeToBroker,
                        // which uses PublishToBroker.
                        _sys.EventStream.Publish(publishMessage);  
                    }
                    
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not publish counter notifications to the message broker. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            }
        }
        
        /// <summary>
        /// Nothing to do here; the children and handlers are set up in the constructor.
        /// </summary>
        protected override void PreStart()
        {
        }

        /// <summary>
        /// Disposes the scope that owns the resolved processors.
        /// </summary>
        protected override void PostStop()
        {
            _scope?.Dispose();
        }

        /// <summary>
        /// base.AroundPostStop is called last and runs PostStop. The processors are therefore
        /// disposed and their handlers detached before the scope is disposed.
        /// </summary>
        public override void AroundPostStop()
        {
            _alertProcessor?.Dispose();
            _counterProcessor?.Dispose();
            _stoppageProcessor?.Dispose();
            _workOrderProcessor?.Dispose();
            _stoppageProcessor.PublishStateChangeToBroker -= PublishStateChangeToBroker;
            _alertProcessor.PublishStateChangeToBroker -= PublishStateChangeToBroker;
            _counterProcessor.PublishStateChangeToBroker -= PublishStateChangeToBroker;
            _workOrderProcessor.PublishStateChangeToBroker -= PublishStateChangeToBroker;
            _testProdProcessor.PublishStateChangeToBroker -= PublishStateChangeToBroker;
            base.AroundPostStop();
        }

        /// <summary>
        /// Child names contain the unit uid and must be unique among this actor's children. Only
        /// the counter slice child receives the data collector and the device uid.
        /// </summary>
        private void CreateChildActors()
        {
            var counterSliceActorProps = MesCounterSliceActor.CreateProps(_sys, _dataCollectorActor, _mesConfig,
                _deviceUid,_unitUid);
            _counterSliceActor = Context.ActorOf(counterSliceActorProps, $"mes_counter_slice_{_unitUid}");
            
            var pulseCounterSliceActorProps = MesPulseCounterSliceActor.CreateProps(_sys, _mesConfig,
                _unitUid);
            _pulseCounterActor = Context.ActorOf(pulseCounterSliceActorProps, $"mes_pulse_counter_{_unitUid}");
        }

        /// <summary>
        /// The dependency resolver supplies the IServiceProvider parameter; the four arguments fill
        /// the remaining constructor parameters in order.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, IActorRef dataCollectorActor, MesConfig mesConfig, Guid deviceUid, Guid unitUid)
        {
            return DependencyResolver.For(sys).Props<MesUnitActor>(dataCollectorActor, mesConfig, deviceUid, unitUid);
        }
    }

    
}
