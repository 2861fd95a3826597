/*
 * Tracks pulse counter, stoppage, counter reset and unit status readings for one unit, and saves
 * counter slices on a CRON schedule or on demand. Incoming readings are filtered to this actor's
 * tenant, instance and unit. They are merged into a keyed cache, handed to PulseCounterProcessor
 * and republished as counter DTOs on the event stream. A one-second timer checks the CRON
 * expression parsed in PreStart and saves slices once per passed occurrence, while an explicit
 * SavePulseCounterSlicesMessage saves at once without stoppage discards. Slices that the processor
 * reports as saved are published to the broker.
 */
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akka.DependencyInjection;
using Cronos;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.ActorModel.Actors;

public class MesPulseCounterSliceActor : ReceiveActor, IWithTimers
{
    readonly ILoggingAdapter _log = Context.GetLogger();

    private readonly Dictionary<ReadingPayloadKey, ReadingPayload> _cache = new();
    private readonly IServiceScope _scope;
    private readonly string _timerKey;
    private readonly MesConfig _mesConfig;
    private readonly Guid _unitUid;
    private readonly ActorSystem _sys;
    private readonly PulseCounterProcessor _pulseCounterProcessor;

    private CronExpression _cronExpression;
    /// <summary>
    /// _prevOccurence marks the occurrence the last timed save was done for, and _nextOccurence is
    /// the CRON time being waited for.
    /// </summary>
    private DateTimeOffset? _prevOccurence;
    private DateTimeOffset? _nextOccurence;

    public ITimerScheduler Timers { get; set; }

    /// <summary>
    /// A new list is built from the cache values on every access, so callers get a snapshot rather
    /// than the live dictionary.
    /// </summary>
    private List<ReadingPayload> CachedReadings => _cache.Values.Select(x => x).ToList();

    public MesPulseCounterSliceActor(IServiceProvider sp, MesConfig mesConfig, Guid unitUid)
    {
        _scope = sp.CreateScope();
        _mesConfig = mesConfig;
        _unitUid = unitUid;
        _sys = Context.System;

        _timerKey = $"timer_key_pulse_counter_slice_{_unitUid}";
        _pulseCounterProcessor = _scope.ServiceProvider.GetRequiredService<PulseCounterProcessor>();
        // The handler uses the ActorSystem captured in _sys rather than Context, so it does not
        // depend on running inside the actor's message processing.
        _pulseCounterProcessor.Saved += (_, slice) => _sys.PublishToBroker(slice, MqPublisherConsts.Topics.CounterSlice);

        Receive<MesUnitDataReadingMessage>(ProcessDataReadings);
        ReceiveAsync<PulseCounterTimerMessage>(HandlePulseCounterTimerMessageAsync);
        ReceiveAsync<SavePulseCounterSlicesMessage>(SavePulseCounterSlicesAsync);
    }

    private void ProcessDataReadings(MesUnitDataReadingMessage message)
    {
        var readings = message?.Readings
            ?.FilterReadingsByUnit(_mesConfig.TenantId, _mesConfig.InstanceId, _unitUid)
            ?.Where(x => x.IsPulseCounter() || x.IsStoppage() || x.IsPulseCounterReset() || x.IsUnitStatus())
            .ToList();

        try
        {
            if ((readings?.Count ?? 0) <= 0)
            {
                _log.Debug($"Skipping message. Message contains no readings. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}', UnitUid='{_unitUid}'");
                return;
            }

            // The processor receives what CachePayload returns, not the whole cache, and only
            // those readings are published as counters.
            var cachedReadings = _cache.CachePayload(readings, _unitUid);
            var cachedIsUnitOn = CachedReadings?.IsUnitOn() ?? false;

            _pulseCounterProcessor.Cache(cachedReadings);

            PublishCountersToMessageBroker(cachedReadings);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not process unit data readings. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
    }

    private async Task HandlePulseCounterTimerMessageAsync(PulseCounterTimerMessage message)
    {
        if (_cronExpression == null)
        {
            _log.Error($"CRON expression for counter slices not configure. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            return;
        }

        var now = DateTimeOffset.Now;
        // The next occurrence, in local time, is computed only once the awaited one has passed.
        if (now >= _nextOccurence)
        {
            _nextOccurence = _cronExpression.GetNextOccurrence(now, TimeZoneInfo.Local);
        }

        // Example with a cron that fires every minute at second 0 and an actor started at
        // 10:00:30. PreStart sets next to 10:01:00. The first tick sets prev to 10:00:59, which
        // differs from next, so it saves at once and prev becomes 10:01:00. Later ticks return
        // because next equals prev. The first tick at or after 10:01:00 moves next to 10:02:00 and
        // saves again.
        _prevOccurence ??= _nextOccurence.Value.AddSeconds(-1);

        if (_nextOccurence == _prevOccurence)
        {
            return;
        }

        _prevOccurence = _nextOccurence;

        await SaveSlicesAsync();
    }

    private async Task SavePulseCounterSlicesAsync(SavePulseCounterSlicesMessage message)
    {
        var triggeredBy = message.TriggeredBy;
        // Manual saves skip stoppage discards and record who triggered them, while the timer path
        // keeps the defaults.
        await SaveSlicesAsync(triggeredBy: triggeredBy, applyStoppageDiscards: false);
    }

    private async Task SaveSlicesAsync(DateTimeOffset? sliceOnUtc = null, string triggeredBy = null, bool applyStoppageDiscards = true)
    {
        try
        {
            // Without an explicit time, the slice is stamped with the current UTC time from
            // NwTimeService.
            await _pulseCounterProcessor.SaveSlicesAsync(CachedReadings, sliceOnUtc ?? NwTimeService.UtcNow, triggeredBy, applyStoppageDiscards);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not save pulse counter slices. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
    }

    private void PublishCountersToMessageBroker(List<ReadingPayload> readings)
    {
        var counters = readings.Where(r => r.IsPulseCounter());

        try
        {
            // The try wraps the whole loop, so an exception on one counter stops publishing for
            // the remaining ones.
            foreach (var counter in counters)
            {
                // Value is kept only when the reading's ValueType is "Double", in which case it is
                // unboxed to double; any other type gives null.
                var mesCounterDto = new MesCounterDto
                {
                    TenantId = counter.TenantId,
                    InstanceId = counter.InstanceId,
                    UnitUid = counter.UnitUid,
                    ReadingDefUid = counter.ReadingDefUid,
                    Index = counter.Index,
                    MeasureUnit = counter.MeasurementUnit,
                    SignalType = counter.ReadingDefExtraProps?.SignalType,
                    Value = counter.Value is not null && counter.ValueType == typeof(Double).Name
                    ? (double)counter.Value
                    : null,
                    ReceivedOnUtc = counter.ReceivedOnUtc
                };

                var publishMessage = mesCounterDto.ToBrokerPublishMessage(MqPublisherConsts.Topics.CounterTopic);

                // Counters for which no broker message is produced are skipped.
                if (publishMessage is not null)
                {
                    _sys.EventStream.Publish(publishMessage);
                }
            }
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not publish pulse counter notifications to the message broker. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
        }
    }

    protected override void PreStart()
    {
        try
        {
            // The expression must include a seconds field. A parse failure is logged and rethrown,
            // so the actor fails to start.
            _cronExpression = CronExpression.Parse(_mesConfig.CounterSlice.Cron, CronFormat.IncludeSeconds);
            _nextOccurence = _cronExpression.GetNextOccurrence(DateTimeOffset.Now, TimeZoneInfo.Local);

            var when = TimeSpan.FromMilliseconds(10);
            // The first tick comes after 10 ms and then one every second, so a save happens within
            // about a second after each occurrence.
            Timers?.StartPeriodicTimer(_timerKey, new PulseCounterTimerMessage(), when, TimeSpan.FromSeconds(1));
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"MES Pulse Counter actor can not start timer for counter slice collection and persistence. TenantId='{_mesConfig.TenantId}', InstanceId='{_mesConfig.InstanceId}'");
            throw;
        }
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
    }

    public override void AroundPostStop()
    {
        Timers?.Cancel(_timerKey);
        base.AroundPostStop();
    }

    public static Props CreateProps(ActorSystem sys, MesConfig mesConfig, Guid unitUid)
    {
        return DependencyResolver.For(sys).Props<MesPulseCounterSliceActor>(mesConfig, unitUid);
    }
}
