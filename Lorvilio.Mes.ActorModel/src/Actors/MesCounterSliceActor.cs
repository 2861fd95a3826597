/*
 * Keeps the latest counter, scrap, production error, stoppage and unit status readings of one unit
 * and turns them into counter slices, either on a cron schedule or on request. Reading messages
 * are filtered and merged into a per-unit cache, and the changes from the latest message are kept.
 * A one-second timer checks the cron expression parsed in PreStart and acts once per occurrence.
 * Each time it picks readings from the shared reading cache, the latest changes or the whole local
 * cache, keeps the non-pulse counters, applies the stoppage rule and saves them through the state
 * service, whose Saved event publishes each slice to the broker. A SaveCounterSlicesMessage saves
 * every cached counter without the stoppage rule.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.ActorModel.Actors;

public class
    MesCounterSliceActor : ReceiveActor, IWithTimers
{
    /// <summary>
    /// Scope created per actor so the state service and reading cache it resolves live as long as
    /// the actor; it is disposed in PostStop.
    /// </summary>
    private readonly IServiceScope _scope;
    private readonly IActorRef _dataCollectorActor;
    private readonly IActorRef _self;
    private readonly MesConfig _mesConfig;
    private readonly Guid _unitUid;
    private readonly ActorSystem _sys;
    private readonly string _timerKey;
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    /// <summary>
    /// Per-unit cache holding one reading per ReadingPayloadKey, filled by CachePayload from
    /// reading messages; it is the source for full saves, unit status and stoppage readings.
    /// </summary>
    private readonly Dictionary<ReadingPayloadKey, ReadingPayload> _cache = new();

    private readonly ICounterSliceStateService _counterSliceStateService;
    private readonly ReadingPayloadCache? _readingCache;
    private readonly Guid _deviceUid;
    private Cronos.CronExpression? _cronExpression;
    /// <summary>
    /// Cron occurrence already acted on; compared with _nextOccurence so each occurrence triggers
    /// at most one save.
    /// </summary>
    private DateTimeOffset? _prevOccurence;
    private DateTimeOffset? _nextOccurence;
    /// <summary>
    /// Changes returned by the latest CachePayload call, used as the slice source when ChangesOnly
    /// is set and no shared cache gives readings.
    /// </summary>
    private List<ReadingPayload>? _changes;

    public ITimerScheduler Timers { get; set; } = null!;
    /// <summary>
    /// Builds a new list of the cached values on every access, so callers can filter it without
    /// touching the dictionary.
    /// </summary>
    private List<ReadingPayload> CachedReadings => _cache.Values.Select(x => x).ToList();

    public MesCounterSliceActor(IServiceProvider sp, IActorRef dataCollectorActor, MesConfig mesConfig,
        Guid deviceUid, Guid unitUid)
    {
        _scope = sp.CreateScope();
        // A null collector is stored as Nobody so the later checks only need to compare against
        // ActorRefs.Nobody.
        _dataCollectorActor = dataCollectorActor ?? ActorRefs.Nobody;
        _self = Self;
        _mesConfig = mesConfig;
        _deviceUid = deviceUid;
        _unitUid = unitUid;
        _sys = Context.System;
        _timerKey = $"timer_key_counter_slice_{_unitUid}";
        _counterSliceStateService = _scope.ServiceProvider.GetRequiredService<ICounterSliceStateService>();
        // Every slice the state service reports as saved is pushed to the broker's counter slice
        // topic from here, so the save path itself does no publishing.
        _counterSliceStateService.Saved += (_, slice) => _sys.PublishToBroker(slice, MqPublisherConsts.Topics.CounterSlice);
        // Optional service: GetService yields null when no ReadingPayloadCache is registered, and
        // the shared-cache path then returns no readings.
        _readingCache = _scope.ServiceProvider.GetService<ReadingPayloadCache>();

        ReceiveAsync<CounterSliceTimerMessage>(HandleCounterSliceTimerMessageAsync);
        ReceiveAsync<SaveCounterSlicesMessage>(HandleSaveCounterSlicesMessage);
        Receive<MesUnitDataReadingMessage>(ProcessDataReadings);
    }

    private void ProcessDataReadings(MesUnitDataReadingMessage message)
    {
        // A null message or reading list leaves filteredReadings null, which the count check below
        // treats as empty.
        var filteredReadings = message
            ?.Readings
            ?.FilterReadingsByUnit(_mesConfig.TenantId, _mesConfig.InstanceId, _unitUid)
            ?.Where(x => x.IsCounter() || x.IsScrapCounter() || x.IsProdErrorCounter() || x.IsStoppage() || x.IsUnitStatus())
            ?.ToList();

        try
        {
            if ((filteredReadings?.Count ?? 0) <= 0)
            {
                _log.Debug($"Skipping message. Message contains no readings. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid='{_unitUid}'");
                return;
            }
            
            // The previous changes are dropped rather than merged, so _changes only ever reflects
            // the most recent non-empty message.
            _changes?.Clear();
            _changes = _cache.CachePayload(filteredReadings, _unitUid);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not process unit data readings. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
    }

    private async Task HandleCounterSliceTimerMessageAsync(CounterSliceTimerMessage message)
    {

        // Stays null only when PreStart did not parse the expression; every timer tick then just
        // logs.
        if (_cronExpression == null)
        {
            _log.Error("CRON expression for counter slices not configure");
            return;
        }

        try
        {
            var now = DateTimeOffset.Now; 
            if (now >= _nextOccurence)
            {
                _nextOccurence = _cronExpression.GetNextOccurrence(now, TimeZoneInfo.Local);
            }

            if (_prevOccurence == null)
            {

                // First tick only: setting prev one second before next makes them differ, so a
                // slice is saved on the first tick, 10 seconds after start, without waiting for
                // the cron time.
                _prevOccurence = _nextOccurence!.Value.AddSeconds(-1);
            }
           
            // Between occurrences next is unchanged and equals prev, so the one-second ticks do
            // nothing until the cron time passes.
            if (_nextOccurence == _prevOccurence) return;
            _prevOccurence = _nextOccurence;
            
            await CollectDataAndSaveSlices();
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not collect and persist counter slices. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
    }
    
    private async Task HandleSaveCounterSlicesMessage(SaveCounterSlicesMessage message)
    {
        var triggeredBy = message.TriggeredBy;
        // Manual saves pass saveAll, which selects the whole local cache and skips the stoppage
        // discard below.
        await CollectDataAndSaveSlices(triggeredBy: triggeredBy, saveAll:true);
    }

    

    /// <summary>
    /// sliceOnUtc defaults to NwTimeService.UtcNow at save time; the shown callers never pass it.
    /// </summary>
    private async Task CollectDataAndSaveSlices(DateTimeOffset? sliceOnUtc = default, string? triggeredBy = null, bool saveAll=false)
    {
        (List<ReadingPayload>? _readings, bool _collected) = GetReadingsFromSystemCache();
        _log.Debug($"CollectDataAndSaveSlices: ChangesOnly:{_mesConfig.CounterSlice.ChangesOnly}, saveAll:{saveAll}");

        // With ChangesOnly set and no full save requested, the readings returned from the shared
        // cache are used, or, when it gives nothing (no cache registered, no collector), the
        // changes of the latest reading message, taken once. A full save, or ChangesOnly off,
        // takes every value held in this actor's own cache.
        var readings =
            _collected ?
                _readings :
                (_mesConfig.CounterSlice.ChangesOnly && !saveAll) 
            ?  _readings ?? _changes?.ToList() : 
            CachedReadings;
        // Runs after the copy above was taken, so the selected readings survive while the same
        // changes are not saved again on the next occurrence.
        if (_readings is null && _mesConfig.CounterSlice.ChangesOnly && !saveAll) _changes?.Clear();
     _log.Debug($"CollectDataAndSaveSlices: Reading count:{readings?.Count}");       

        // Unit status is read from the full cache rather than the selected readings, so it is
        // known even when only changed counters are saved.
        var IsUnitOn = CachedReadings?.IsUnitOn() ?? false;
        
        // Pulse counters are left out of slices; all other counter kinds are kept.
        List<ReadingPayload>? counterReadings = readings?
            .Where(x => x.IsAnyCounter() && !x.IsPulseCounter())
            .ToList();

        if ((counterReadings?.Count ?? 0) <= 0)
        {
            _log.Debug($"Skipping counter slice save. No counter slice readings available. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            return;
        }

        var payload = saveAll ? counterReadings :
            counterReadings?.ApplyStoppageDiscard(CachedReadings?.Where(x => x.IsStoppage()));

        if ((payload?.Count ?? 0) <= 0)
        {
            _log.Debug($"Skipping counter slice save. No counter slice readings available after applying stoppage rule. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            return;
        }
        
        try
        {
            // A failed save is logged and swallowed so the actor keeps running and retries at the
            // next occurrence.
            await _counterSliceStateService.SaveSlicesAsync(payload!, sliceOnUtc ?? NwTimeService.UtcNow, triggeredBy, IsUnitOn);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not process one or more MES counters. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
    }

    /// <summary>
    /// Returns null when there is no collector or no shared cache, otherwise this unit's readings
    /// not flagged MesDoNotProcess, possibly an empty list; the flag is false on every path.
    /// </summary>
    private (List<ReadingPayload>?, bool) GetReadingsFromSystemCache()
    {
        if (_dataCollectorActor == ActorRefs.Nobody)
        {
            _log.Debug("CollectDataOnDemandAsync: DataCollectorActor is Nobody");
            return new (null, false);
        }
        
        if (_readingCache is null)
        {
            return new (null, false);
        }
        
        var result = new List<ReadingPayload>();
       
        var data = _readingCache
            .GetItems()
            ?.Where(x => x.UnitUid == _unitUid)
            ?.Where(x => !(x.ReadingDefExtraProps?.MesDoNotProcess ?? false))
            ?.ToList();
        result.SafeAddRange(data);

        return (result, false);
    }
    
    /// <summary>
    /// Asks the collector first for its status (5 s timeout) and then for counter, scrap,
    /// production error, status and stoppage signals, merging the result into the local cache.
    /// </summary>
    private async Task<(List<ReadingPayload>?, bool)> AskDataOnDemandAsync()
    {
        if (_dataCollectorActor == ActorRefs.Nobody)
        {
            _log.Debug("CollectDataOnDemandAsync: DataCollectorActor is Nobody");
            return new (null, false);
        }
        
        if (_readingCache is null)
        {
            return new (null, false);
        }
        
        try
        {
            _log.Info("CollectDataOnDemandAsync: Asking collector for status");
            
            var timeout = TimeSpan.FromSeconds(5);
            var message = new DataCollectorActorStatusRequest();
            var collectorStatus =
                await _dataCollectorActor.Ask<DataCollectorActorStatusResponse>(message, timeout);
            // Any status other than Subscribed, or a null response, ends the request with no
            // readings.
            if (collectorStatus?.Status != DataCollectorActorStatuses.Subscribed)
            {
                _log.Error($"Can not collect data on demand. Expected data collector status was {DataCollectorActorStatuses.Subscribed} but received status is {collectorStatus?.Status}. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
                return new (null, false);
            }
        }
        catch (Exception ex)
        {
            // A failed status query is only logged; the data request below is still sent.
            _log.Error(ex, $"Data collector status can not be queried. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
        
        _log.Info("CollectDataOnDemandAsync: Asking collector for Counter, Scrap, ProductionError, UnitStatus and Stoppage data");
        
        var request = new ReadDataFromDataCollectorRequest
        {
            DeviceUid = _deviceUid, 
            UnitUid = _unitUid,
            SignalTypes = new List<string> { "COUNT", "SCRAP", "PROD_ERROR", "STATUS", "STOP" }
        };
        // This Ask passes no timeout, unlike the status query above.
        var response =
            await _dataCollectorActor
                .Ask<ReadDataFromDataCollectorResponse>(request);
        // A collector without on-demand support gets the latest message's changes instead, handed
        // over once and flagged as collected.
        if (response?.SupportOnDemandData != true)
        {
            var changes = _changes!.ToList();
            _changes!.Clear();
            return new (
                changes, true);
        }

        if ((response?.Result?.Count ?? 0) <= 0)
        {
            _log.Info($"Counters will not be cached. Data collector did not return any data readings. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            return new (null, false);
        }
        
        var result = new List<ReadingPayload>();
        var data = response?.Result
            ?.Where(x => x.TenantId == _mesConfig.TenantId)
            ?.Where(x => x.InstanceId == _mesConfig.InstanceId)
            ?.Where(x => x.DeviceUid == _deviceUid) // filter by deviceUid to prevent older readings from being processed
            ;

        if (data?.Count() > 0)
        {
            foreach (var x in data)
            {
                // The lambda parameter reuses the name x, so inside it x is a reading, not the
                // outer response item.
                var collection = x.Readings.Where(x=> x.UnitUid == _unitUid)
                    .Where(x=> !(x.ReadingDefExtraProps?.MesDoNotProcess ?? false))
                    .ToList()
                    .TransformReadingPayload(response!.TenantId, response.InstanceId, x.Version, response.TimeZoneOffset);
                result.SafeAddRange(collection);
            }
        }

        return new (
            _cache.CachePayload(result, _unitUid), false);
    }

    protected override void PreStart()
    {
        try
        {
            // IncludeSeconds means the configured expression must carry a leading seconds field,
            // six fields in all.
            _cronExpression = Cronos.CronExpression.Parse(_mesConfig.CounterSlice.Cron, Cronos.CronFormat.IncludeSeconds);
            _nextOccurence = _cronExpression.GetNextOccurrence(DateTimeOffset.Now, TimeZoneInfo.Local);
            var actorStartDelay = TimeSpan.FromSeconds(10);
            // Ticks every second after a 10-second start delay; the handler compares against the
            // cron schedule, so the tick rate only bounds how late a slice can be.
            Timers?.StartPeriodicTimer(_timerKey,
                new CounterSliceTimerMessage(),
                actorStartDelay,
                TimeSpan.FromSeconds(1));
            
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"MES Unit Counter Slice actor can not start timer for counter slice collection and persistence. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            // Rethrowing makes actor start fail instead of running without a schedule.
            throw;
        }
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
    }
    public override void AroundPostStop()
    {
        // The unit-specific key stops the periodic timer before the base stop logic runs.
        Timers?.Cancel(_timerKey);
        base.AroundPostStop();
    }

    public static Props CreateProps(ActorSystem sys, IActorRef dataCollectorActor, 
        MesConfig config, Guid deviceUid, Guid unitUid)
    {
       
        // The resolver supplies the IServiceProvider from the system's container; the given values
        // fill the remaining constructor parameters.
        var props = DependencyResolver
            .For(sys)
            .Props<MesCounterSliceActor>(config, dataCollectorActor, deviceUid, unitUid);
        return props;
    }
}
