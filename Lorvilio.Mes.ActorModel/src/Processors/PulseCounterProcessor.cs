/*
 * Accumulates pulse-counter readings in memory between saves and hands the totals to the counter
 * slice state service. Cache sums positive values per reading key. SaveSlicesAsync later writes
 * what the cache holds, optionally after stoppage discards, and then empties it. The cache is
 * shared between the two calls, so Cache must run before SaveSlicesAsync for any values to be
 * saved. The Saved event is passed straight through to the state service.
 */
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.ActorModel.Processors;

public class PulseCounterProcessor
{
    private readonly ILogger<PulseCounterProcessor>     _log;
    private readonly ICounterSliceStateService          _counterSliceStateService;
    /// <summary>
    /// Keyed by ReadingPayloadKey; each entry is the latest reading for that key, carrying the
    /// running sum of all values cached since the last clear.
    /// </summary>
    private readonly Dictionary<ReadingPayloadKey, ReadingPayload> _cache = new();

    public event EventHandler<Lorvilio.Mes.Model.Dto.Counter.MesCounterSliceDto> Saved { add => _counterSliceStateService.Saved += value; remove => _counterSliceStateService.Saved -= value; }

    public PulseCounterProcessor(
        ICounterSliceStateService counterSliceStateService,
        ILogger<PulseCounterProcessor> log)
    {
        _log                      = log;
        _counterSliceStateService = counterSliceStateService;
    }

    public void Cache(List<ReadingPayload> readings)
    {
        CacheCounters(readings);
    }

    private void CacheCounters(List<ReadingPayload> readings)
    {
        // Only boxed double values above zero are kept, so integer-typed or zero values are
        // ignored; sorting by receive time makes the last reading per key the one left in the
        // cache.
        var counterReadings =
            readings.Where(x => x.IsPulseCounter())
                    .Where(x => x.Value != null)
                    .Where(x => x.Value is double)
                    .Where(x => (double)x.Value > 0)
                    .OrderBy(x => x.ReceivedOnUtc)
                    .ToList();

        if (counterReadings.Count == 0)
        {
            return;
        }
        
        counterReadings.ForEach(r =>
                                {
                                    var key = r.Key();

                                    if (key == null)
                                    {
                                        return;
                                    }

                                    if (!_cache.ContainsKey(key))
                                    {
                                        _cache.Add(key, r);
                                    }
                                    else
                                    {
                                        var cr = _cache[key];
                                        // Worked example: a cached value of 3.0 and an incoming
                                        // 2.0 leave the incoming reading in the cache with value
                                        // 5.0; the incoming reading object itself is changed.
                                        r.Value = Convert.ToDouble(r.Value) + Convert.ToDouble(cr.Value);
                                        _cache[key] = r;
                                    }
                                });
    }

    public async Task SaveSlicesAsync(
        List<ReadingPayload> readings,
        DateTimeOffset?      sliceOnUtc          = null,
        string?              triggeredBy         = null,
        bool                 applyStoppageDiscards = true)
    {
        // A null or empty batch returns at once and leaves the cache untouched, so its sums wait
        // for a later call.
        if ((readings?.Count ?? 0) <= 0)
        {
            return;
        }

        try
        {
            var isUnitOn = readings?.IsUnitOn() ?? false;

            // With discards applied, cached counters are filtered against the stoppage readings in
            // this batch before saving; a discard-all stoppage gives null.
            var counterReadings = applyStoppageDiscards
                ? _cache.Values
                        .ApplyStoppageDiscard(readings.Where(x => x.IsStoppage()))
                        ?.ToList()
                : _cache.Values.ToList();

            if ((counterReadings?.Count ?? 0) <= 0)
            {
                // Pulses discarded by a running stoppage are dropped, not saved later.
                _cache.Clear();
                return;
            }

            await _counterSliceStateService.SaveSlicesAsync(counterReadings!, 
                                                            sliceOnUtc.HasValue 
                                                                ? sliceOnUtc.Value 
                                                                : NwTimeService.UtcNow, 
                                                            triggeredBy,
                                                            isUnitOn);

            // Clearing only after the awaited save means a failed save keeps the cached sums for
            // the next attempt, since the exception skips this line.
            _cache.Clear();
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Can not save slices");
        }
    }
}
