/*
 * Records counter slices for a batch of readings and works out each slice's amount from the latest
 * slice of the same counter. Those latest slices are kept in an in-memory cache instead of being
 * queried from the store for every reading. On the first batch for a unit, the unit's stored
 * slices are loaded and reduced to the newest per key; after that, created slices keep the cache
 * current. SaveSlicesAsync walks the batch's counters in receive order and stores pulse slices
 * through the base class as they are. Other counters are classified as first slice, out of order,
 * counter drop or normal increase before storing. Each stored slice updates the cache and is
 * passed to OnSaved.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Core
{
    /// <summary>
    /// The cache and the loaded-unit set live as long as the instance, so slice amounts chain
    /// across batches and calls.
    /// </summary>
    public class CounterSliceCachedStateService : CounterSliceStateService, ICounterSliceStateService
    {
        /// <summary>
        /// Holds, per reading key, the slice with the latest SliceOn seen so far. Both the store
        /// load and newly created slices feed it.
        /// </summary>
        private readonly Dictionary<ReadingPayloadKey, MesCounterSliceDto> _cache = new Dictionary<ReadingPayloadKey, MesCounterSliceDto>();
        /// <summary>
        /// Units whose stored slices have already been loaded. Entries are never removed here, so
        /// each unit is loaded at most once per instance.
        /// </summary>
        private readonly HashSet<Guid> _loadedUnits = new HashSet<Guid>();

        public CounterSliceCachedStateService(ICounterSliceDataStore store, ILogger<CounterSliceCachedStateService> logger)
        : base(store, logger)
        {   
        }

        private async Task<bool> TryToInitializeCacheFromStore(Guid unitUid, Guid tenantId, Guid instanceId, CancellationToken cancellationToken = default)
        {
            // The stored slices of each unit are loaded into the cache once, the first time a
            // batch for that unit arrives; later batches for that unit never reload it.
            if (_loadedUnits.Contains(unitUid))
            {
                _log.LogDebug($"{nameof(CounterSliceCachedStateService)} cache already initialized from the store");
                return false;
            }

            MesCounterSliceGetAllDto request = new MesCounterSliceGetAllDto()
            {
                UnitUid = unitUid,
                TenantId = tenantId,
                InstanceId = instanceId,
            };

            List<MesCounterSliceDto> slices = await _store.GetAll(request, cancellationToken);
            // Grouping keeps only the newest stored slice per key. For example, two stored slices
            // with one key, at 08:00 and 09:00, leave only the 09:00 slice.
            var loaded = slices
                        .GroupBy(x => x.Key())
                        .Select(g => new 
                        { 
                            Key= g.Key,  
                            Item= g.OrderByDescending(x => x.SliceOn).FirstOrDefault()
                        })
                        .Where(x => x.Key != null && x.Item != null)
                        .ToDictionary(x => x.Key, x => x.Item);

            foreach (var entry in loaded)
            {
                // The indexer overwrites any cached entry for the key with the stored slice,
                // whichever SliceOn is later.
                _cache[entry.Key] = entry.Value;
            }
            _loadedUnits.Add(unitUid);

            _log.LogDebug($"Initialized {nameof(CounterSliceCachedStateService)} cache from the store");
            return true;
        }

        private void UpdateCache(MesCounterSliceDto slice)
        {
            // The cache keeps a mapped copy, not the object the store returned.
            MesCounterSliceDto slCopy = _mapper.Map<MesCounterSliceDto>(slice);
            ReadingPayloadKey key = slice.Key();

            if (!_cache.ContainsKey(key))
            {
                _cache.Add(key, slCopy);
                return;
            }

            // An equal SliceOn replaces the cached slice, so readings saved with a shared slice
            // time each become the baseline for the next. An older slice leaves the cache
            // unchanged: with 10:05 cached, a new 10:00 slice keeps 10:05.
            if (_cache[key].SliceOn <= slCopy.SliceOn)
            {
                _cache[key] = slCopy;
            }
        }

        private MesCounterSliceDto GetLastSliceFromCache(ReadingPayload reading)
        {
            var signalType =reading.ReadingDefExtraProps.SignalType;
            var key = reading.Key();

            // The match scans every cached value by unit, reading definition, index and
            // measurement unit instead of looking up a key. A reading whose measurement unit
            // differs from the cached slice's therefore gets no previous slice and is recorded as
            // a first slice.
            var lastSlice = _cache.Values
                                .Where(x => x.UnitUid == reading.UnitUid &&
                                            x.ReadingDefUid == reading.ReadingDefUid &&
                                            x.Index == reading.Index &&
                                            x.MeasureUnit == reading.MeasurementUnit)
                                .OrderByDescending(x => x.SliceOn)
                                .Skip(0)
                                .Take(1)
                                .FirstOrDefault();

            return lastSlice;
        }

        public async override Task SaveSlicesAsync(List<ReadingPayload> readings, DateTimeOffset sliceOnUtc, string? triggeredBy, bool? isUnitOn, CancellationToken cancellationToken = default)
        {
            if (readings == null || readings.Count <= 0)
            {
                return;
            }

            // Unit, tenant and instance come from the first reading only. The filter below is
            // given a predicate that keeps just this unit.
            var first = readings.First();
            var unitUid = first.UnitUid;
            var tenantId = first.TenantId;
            var instanceId = first.InstanceId;

            await TryToInitializeCacheFromStore(unitUid, tenantId, instanceId);

            var filtered = readings
                            .FilterCounters(x => x.UnitUid == unitUid)
                            .OrderBy(x => x.ReceivedOnUtc);

            foreach (var reading in filtered)
            {
                //******************
                // MAPPING
                //******************

                var slice = CreatePulseCounterSlice(reading, sliceOnUtc, triggeredBy);
                if (slice != null)
                {
                    _log.LogDebug("Will create pulse counter slice");

                    var createdPulseSlice = await _store.CreateSliceAsync(slice, cancellationToken);
                    if (createdPulseSlice != null)
                    {
                        UpdateCache(createdPulseSlice);
                        OnSaved(createdPulseSlice);
                    }
                    else
                    {
                        _log.LogWarning("Can not create pulse counter slice");
                    }
                    continue;
                }

                _log.LogDebug("Will create counter slice");

                var signalType = reading.ReadingDefExtraProps?.SignalType;
                var lastSlice = GetLastSliceFromCache(reading);

                var newSlice = new MesCounterSliceCreateDto
                {
                    TenantId= reading.TenantId,
                    InstanceId = reading.InstanceId,
                    UnitUid = reading.UnitUid,
                    ReadingDefUid = reading.ReadingDefUid,
                    SignalType = signalType,
                    TriggeredBy = triggeredBy,
                    MeasureUnit = reading.MeasurementUnit,
                    CurrentValue = reading.Value == null ? 0 : (double)reading.Value,
                    PrevValue = 0,
                    Index = reading.Index,
                    IsUnitOn = isUnitOn,

                    SliceOn = sliceOnUtc,
                    ReceivedOn = reading.ReceivedOnUtc,

                    ExcludeFromOee = reading.ReadingDefExtraProps?.ExcludeFromOee ?? false
                };

                // Value starts as the full current value, which is what a first slice (FSS) keeps.
                newSlice.Value = newSlice.CurrentValue;

                //******************
                // COUNTER SLICE CREATION
                //******************

                // If there is no last counter slice, then it must be first system generated slice
                if (lastSlice != null)
                {
                    // If the sequence has any issues to report, this is the feasible place to do so. For consistency we will use non negative value
                    if (lastSlice.SliceOn > newSlice.SliceOn)
                    {
                        _log.LogWarning($"Out of order counter slice lastSlice.SliceOn ({lastSlice.SliceOn}) > slice.SliceOn ({newSlice.SliceOn})");
                        // A slice older than the cached one is stored with a zero amount, so
                        // out-of-order data never produces a negative count. Readings of one call
                        // share the slice time and count against the one before them.
                        newSlice.PrevValue = newSlice.CurrentValue;
                        newSlice.Value = 0;
                        newSlice.Hint = "OOS";
                    }
                    else
                    {
                        // After a slice triggered by WOE, the previous value counts as zero, so a
                        // lower current value is taken in full and not treated as a drop. For
                        // example, a last value of 100 with WOE and a new value of 3 give Value 3.
                        bool isWatchdogReset = lastSlice.TriggeredBy == "WOE";

                        if (!isWatchdogReset && lastSlice.CurrentValue > newSlice.CurrentValue)
                        {
                            _log.LogDebug($"(1) Last slice current value is greater than slice current value");

                            // A drop is a potential anomaly only when a positive threshold is set
                            // and the drop does not exceed it. With threshold 5, last 100 and new
                            // 97, the drop is 3: AnomalyPrevValue is 100 and AnomalyValue is -3. A
                            // drop of 50 leaves the anomaly fields null.
                            bool treatAsAnomaly = reading.ReadingDefExtraProps?.CounterAnomalyThreshold is double anomalyThreshold && 
                                                anomalyThreshold > 0 && 
                                                (lastSlice.CurrentValue - newSlice.CurrentValue) <= reading.ReadingDefExtraProps?.CounterAnomalyThreshold;

                            newSlice.AnomalyPrevValue = treatAsAnomaly ? lastSlice.CurrentValue : null;
                            newSlice.AnomalyValue = treatAsAnomaly ? newSlice.CurrentValue - lastSlice.CurrentValue : null;
                    
                            newSlice.IsPotentialAnomaly = treatAsAnomaly ? true : null;

                            // In both cases the counter is treated as restarted, so the full
                            // current value is the amount: 97 in the example above.
                            newSlice.PrevValue = 0;
                            newSlice.Value = newSlice.CurrentValue - newSlice.PrevValue;
                            newSlice.Hint = "WOC";
                        }
                        else
                        {
                            _log.LogDebug($"(2) Last slice current value is less or equal to slice current value");

                            // An open anomaly stays flagged while the value remains below the
                            // value before the drop. With AnomalyPrevValue 100, last 97 and new
                            // 99, 99 - 100 = -1, so it stays flagged with AnomalyValue -1 and
                            // Value 2. A new value of 101 clears it. A null AnomalyPrevValue gives
                            // a null difference, so nothing is flagged.
                            newSlice.IsPotentialAnomaly = lastSlice.IsPotentialAnomaly.GetValueOrDefault() ? 
                                                        (newSlice.CurrentValue - lastSlice.AnomalyPrevValue) < 0 ? true : null
                                                        : null;
                            newSlice.AnomalyPrevValue = newSlice.IsPotentialAnomaly.GetValueOrDefault() ? lastSlice.AnomalyPrevValue : null;
                            newSlice.AnomalyValue = newSlice.IsPotentialAnomaly.GetValueOrDefault() ? newSlice.CurrentValue - lastSlice.AnomalyPrevValue : null;

                            // For example, a last value of 40 and a new value of 55 give PrevValue
                            // 40 and Value 15.
                            newSlice.PrevValue = isWatchdogReset ? 0 : lastSlice.CurrentValue;
                            newSlice.Value = newSlice.CurrentValue - newSlice.PrevValue;
                        }
                    }
                }
                else
                {
                    _log.LogDebug("Last slice does not exist. The counter slice will be recorded as first system slice");
                    newSlice.Hint = "FSS";
                }

                // Only a slice the store created updates the cache. After a failure, the next
                // reading of the key is compared with the older cached slice.
                var createdSlice = await _store.CreateSliceAsync(newSlice, cancellationToken);

                if (createdSlice != null)
                {
                    UpdateCache(createdSlice);
                    OnSaved(createdSlice);
                }
                else
                {
                    _log.LogWarning("Counter slice can not be created");
                }
            } // foreach end
        }
    }
}
