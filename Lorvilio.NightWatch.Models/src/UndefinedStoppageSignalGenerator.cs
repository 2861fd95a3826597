/*
 * Turns counter readings into start and finish signals for undefined stoppages, per production
 * unit that stays idle longer than its cycle time. UpdateCache holds _executeLock while it merges
 * readings into the payload cache, stamps per-unit last-change times from counter, pulse-counter,
 * production-error and scrap readings, and recomputes cycles from cached cycle signals.
 * UpdateCyclesFromWorkOrder can also set cycles from work orders. EvaluateUndefinedStoppages
 * checks, for each unit with a cycle, whether last change plus cycle is past the current service
 * time, and uses _startSignals so a stoppage yields one start and later one finish. The overload
 * taking a reading list runs both steps and returns the input readings followed by the generated
 * signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.Models;
using Serilog;
using Lorvilio.NightWatch.Models.Events;
using System.Collections.Concurrent;
using Lorvilio.NightWatch.TimeService;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// All state lives in instance fields, so start and finish signals pair up only across calls on
    /// the same instance.
    /// </summary>
    public class UndefinedStoppageSignalGenerator
    {
        #region Private Variables

        private ILogger _log;
        /// <summary>
        /// Held by UpdateCache(List) and EvaluateUndefinedStoppages() around all their work.
        /// </summary>
        private object _executeLock = new object();
        /// <summary>
        /// Payloads keyed by ReadingPayloadKey and filled by CachePayload. Evaluation reads them
        /// for unit identity, name and latest receive time, and cycle recomputation scans all of
        /// them.
        /// </summary>
        private readonly IDictionary<ReadingPayloadKey, ReadingPayload> _cache = new ConcurrentDictionary<ReadingPayloadKey, ReadingPayload>();
        /// <summary>
        /// Per unit, the time its counters last counted as changed. DateTimeOffset.MaxValue marks a
        /// pulse counter with a positive value, which keeps the unit from being overdue. Entries
        /// are overwritten, never removed.
        /// </summary>
        private readonly IDictionary<ReadingPayloadUnitKey, DateTimeOffset> _counterLastChangeCache = new Dictionary<ReadingPayloadUnitKey, DateTimeOffset>();
        /// <summary>
        /// Units with an open stoppage (start sent, no finish yet), keyed by tenant, instance,
        /// device and unit of the unit's latest cached payload.
        /// </summary>
        private List<ReadingPayloadUnitKey> _startSignals = new List<ReadingPayloadUnitKey>();
        /// <summary>
        /// Cycle length in milliseconds per unit; only units listed here are evaluated, and entries
        /// are never removed.
        /// </summary>
        private Dictionary<ReadingPayloadUnitKey, double> _cycles = new Dictionary<ReadingPayloadUnitKey, double>();

        #endregion

        #region Operations

        public UndefinedStoppageSignalGenerator()
        {
            _log = Log.Logger.ForContext<UndefinedStoppageSignalGenerator>();
        }

        public void UpdateCache(DataReadingResult dataReadings)
        {
            // A null result, null list or zero readings leaves the cache untouched.
            if ((dataReadings?.Readings?.Count ?? 0) <= 0) return;

            try
            {
                var readingPayload = dataReadings.TransformReadingPayload();
                UpdateCache(readingPayload);
            }
            catch (Exception ex)
            {
                // Logged with context, then rethrown so the caller still sees the failure.
                _log.Error(ex, $"UndefinedStoppageSignalGenerator:UpdateCache: Can not update cache");
                throw;
            }
        }

        public void UpdateCache(List<ReadingPayload> payload)
        {
            if ((payload?.Count ?? 0) <= 0) return;

            lock (_executeLock)
            {
                // CachePayload returns the readings it treats as changes; only those refresh
                // last-change times, while cycles are recomputed from the whole cache.
                var changes = _cache.CachePayload(payload);
                UpdateCounterLastChangeCache(changes);
                UpdateCyclesFromSignalCache();
            }
        }

        /// <summary>
        /// Order matters: the production-error and scrap pass runs last, so for the same unit in
        /// the same batch it replaces a MaxValue set by the pulse pass.
        /// </summary>
        public void UpdateCounterLastChangeCache(List<ReadingPayload> changes)
        {
            UpdateLastChangeCacheForRegularCounters(changes);
            UpdateLastChangeCacheForPulseCounters(changes);
            TryToInvalidateCounterLastChange(changes);
        }

        private void UpdateLastChangeCacheForRegularCounters(List<ReadingPayload> changes)
        {
            // Keeps only the newest counter reading per unit in the batch, so several readings of
            // one unit lead to a single write.
            var rpCounters = changes?.FilterNumericReadings()?.Where(x=> x.IsCounter())
                ?.GroupBy(x => x.UnitKey())
                ?.Select(g => new
                {
                    UnitKey = g.Key,
                    Reading = g.OrderByDescending(x => x.ReceivedOnUtc)?.FirstOrDefault()
                })
                ?.Where(x => x.Reading != null)
                ?.ToList();

            if ((rpCounters?.Count ?? 0) <= 0) return;

            foreach (var rpc in rpCounters)
            {
                var key = rpc.UnitKey;
                var unitLastChange = rpc.Reading.ReceivedOnUtc.ToLocalTime();
                var delayInMs = (NwTimeService.UtcNow - unitLastChange).TotalMilliseconds;
                // Subtracting the delay and adding it back yields the current service time, so the
                // stored value marks when the batch was processed, not when the reading arrived.
                // Example: received 10:00:00 UTC, UtcNow 10:00:05 UTC, delay 5000 ms, stored
                // instant 10:00:05 with the local offset.
                var temporalisedUnitLastChange = unitLastChange.AddMilliseconds(delayInMs);

                if (_counterLastChangeCache.ContainsKey(key))
                {
                    _counterLastChangeCache[key] = temporalisedUnitLastChange;
                }
                else
                {
                    _counterLastChangeCache.TryAdd(key, temporalisedUnitLastChange);
                }
            }
        }

        private void UpdateLastChangeCacheForPulseCounters(List<ReadingPayload> changes)
        {
            var rpCounters = changes?.FilterNumericReadings()?.Where(x => x.IsPulseCounter())
                ?.GroupBy(x => x.UnitKey())
                ?.Select(g => new
                {
                    UnitKey = g.Key,
                    Reading = g.OrderByDescending(x => x.ReceivedOnUtc)?.FirstOrDefault()
                })
                ?.Where(x => x.Reading != null)
                ?.ToList();

            if ((rpCounters?.Count ?? 0) <= 0) return;

            foreach (var rpc in rpCounters)
            {
                var key = rpc.UnitKey;
                // A null or non-positive pulse value counts as idle and stamps the current time. A
                // positive value stores MaxValue, so the unit cannot turn overdue until another
                // write replaces it.
                var isValueNotPositive = rpc.Reading.Value == null || (double)rpc.Reading.Value <= 0;
                var unitLastChange = rpc.Reading.ReceivedOnUtc.ToLocalTime();
                var delayInMs = (NwTimeService.UtcNow - unitLastChange).TotalMilliseconds;
                var temporalisedUnitLastChange = isValueNotPositive
                    ? unitLastChange.AddMilliseconds(delayInMs)
                    : DateTimeOffset.MaxValue;

                if (_counterLastChangeCache.ContainsKey(key))
                {
                    _counterLastChangeCache[key] = temporalisedUnitLastChange;
                }
                else
                {
                    _counterLastChangeCache.TryAdd(key, temporalisedUnitLastChange);
                }
            }
        }

        private void TryToInvalidateCounterLastChange(List<ReadingPayload> changes)
        {
            // Production-error and scrap readings also count as activity; unlike the other two
            // passes, these are not limited to numeric readings.
            var badCounterTypeReadings = changes?.Where(x=> x.IsProdErrorCounter() || x.IsScrapCounter())
                .GroupBy(x => x.UnitKey())
                ?.Select(g => new
                {
                    UnitKey = g.Key,
                    Reading = g.OrderByDescending(x => x.ReceivedOnUtc)?.FirstOrDefault()
                })?.Where(x => x.Reading != null)
                ?.ToList();

            if ((badCounterTypeReadings?.Count ?? 0) <= 0) return;

            foreach (var rpc in badCounterTypeReadings)
            {
                var key = rpc.Reading.UnitKey();
                var unitLastChange = rpc.Reading.ReceivedOnUtc.ToLocalTime();
                var delayInMs = (NwTimeService.UtcNow - unitLastChange).TotalMilliseconds;
                var temporalisedUnitLastChange = unitLastChange.AddMilliseconds(delayInMs);
                // The indexer adds or overwrites, so no existence check is needed.
                _counterLastChangeCache[key] = temporalisedUnitLastChange;
            }
        }

        private void UpdateCyclesFromSignalCache()
        {
            // A cached reading qualifies as a cycle signal only if all of these hold: undefined
            // stoppages are not disabled for it, its definition marks it as a valid cycle signal,
            // it has a value, and its stock cycle duration type yields a milliseconds multiplier.
            // When one unit has several, the largest CalculateCycle wins, giving the longest
            // allowed idle time.
            var cycleSignals = _cache?.Values?.Select(x=>x)
                ?.Where(x => x.UndefinedStoppagesDisabled != true)
                ?.Where(x => x.ReadingDefExtraProps?.IsValidCycleSignalForUndefinedStoppage ?? false)
                ?.ToList()
                ?.Select(r => new
                {
                    Signal = r,
                    Cycle = r.Value == null ? 0 : (double)r.Value
                })
                ?.Select(a => new
                {
                    a.Signal,
                    a.Cycle,
                    StockCycleDurationMsMulti = a.Signal.ReadingDefExtraProps?.StockCycleDurationType?.MillisecondsMultiplier(),
                })
                ?.Where(a => a.Signal.Value != null && a.StockCycleDurationMsMulti != null)
                ?.Select(a => a.Signal)
                ?.GroupBy(x => x.UnitKey())
                ?.Select(g => g.OrderByDescending(x => x.CalculateCycle()).FirstOrDefault())
                ?.Where(x => x != null)
                ?.ToList();

            foreach (var rp in cycleSignals)
            {
                var key = rp.UnitKey();
                var cycle = rp.CalculateCycle();

                // This overwrites any cycle a work order set for the same unit. For units with a
                // cycle signal, a work-order cycle therefore lasts only until the next UpdateCache
                // call.
                if (!_cycles.ContainsKey(key))
                {
                    _cycles.Add(key, cycle);
                }
                else
                {
                    _cycles[key] = cycle;
                }
            }
        }

        /// <summary>
        /// Only work orders with a valid StockCycle count, and a later one in the list overwrites
        /// an earlier one for the same unit. This method does not take _executeLock.
        /// </summary>
        public void UpdateCyclesFromWorkOrder(List<MesExternalWorkOrderPayload> workOrders)
        {
            if ((workOrders?.Count ?? 0) <= 0) return;

            var cycleSignals = workOrders
                .Where(wo => wo.StockCycle?.IsValid ?? false)
                ?.Select(wo => new
                {
                    UnitKey = new ReadingPayloadUnitKey(wo.Unit.TenantId, wo.Unit.InstanceId, wo.Unit.DeviceUid, wo.Unit.UnitUid),
                    Cycle = wo.CalculateCycle()
                })
                ?.ToList();

            foreach (var cs in cycleSignals)
            {
                if (!_cycles.ContainsKey(cs.UnitKey))
                {
                    _cycles.Add(cs.UnitKey, cs.Cycle);
                }
                else
                {
                    _cycles[cs.UnitKey] = cs.Cycle;
                }
            }
        }

        public List<DataReading> EvaluateUndefinedStoppages()
        {
            _log.Debug($"EvaluateUndefinedStoppages: Will evaluate undefined stoppages");
            lock (_executeLock)
            {
                // An empty cache returns null rather than an empty list, so callers handle both.
                if ((_cache?.Count ?? 0) <= 0)
                {
                    _log.Debug($"EvaluateUndefinedStoppages: Cache contains no items. Skip undefined stoppage evaluation");
                    return null;
                }

                _log.Debug($"EvaluateUndefinedStoppages: Evaluate undefined stoppages");

                List<DataReading> dataReadings = new List<DataReading>();
                try
                {
                    // This refers to the same dictionary; no copy is made.
                    var cyclesState = _cycles;
                    _log.Debug($"{nameof(EvaluateUndefinedStoppages)}: Discovered {cyclesState?.Count ?? 0} cycles");
                    foreach (var c in cyclesState)
                    {
                        var key = c.Key;
                        var systemNow = NwTimeService.UtcNow;
                        var cycleMilliseconds = c.Value;

                        _log.Debug($"{nameof(EvaluateUndefinedStoppages)}: Evaluating for Unit={key}, Cycle={cycleMilliseconds} ms");

                        // Returns the unit's last-change entry only when it is overdue. Example:
                        // last change 10:00:00, cycle 60000 ms, acceptable until 10:01:00; at
                        // 10:01:30 the entry is returned, at 10:00:45 the result is null. A
                        // MaxValue entry is never overdue, and a unit without an entry yields
                        // null.
                        var unitLastChange = _counterLastChangeCache.Where(kvp => kvp.Key == key)
                            ?.Select(kvp => new
                            {
                                Key = kvp.Key,
                                LastUpdatedOn = kvp.Value,
                                LastAcceptableUpdate = kvp.Value != DateTimeOffset.MaxValue ? kvp.Value.AddMilliseconds(cycleMilliseconds) : DateTimeOffset.MaxValue
                            })?.Where(c => c.Key.DeviceUid == key.DeviceUid)
                            ?.Where(c => c.Key.UnitUid == key.UnitUid)
                            ?.Where(c => systemNow > c.LastAcceptableUpdate)?.FirstOrDefault();

                        // Takes the latest-received cached reading of the unit. Its identity and
                        // name label the signal, and its receive time becomes the end time.
                        var recentCounterPayload = _cache.Where(x => x.Key.DeviceUid == key.DeviceUid)
                            ?.Where(x => x.Key.UnitUid == key.UnitUid)?.Select(x => x.Value)
                           ?.OrderByDescending(x => x.ReceivedOnUtc)?.FirstOrDefault();

                        // With no cached payload for the device and unit, there is nothing to
                        // label a signal with, so the unit is skipped this round.
                        if (recentCounterPayload == null)
                        {
                            _log.Error($"EvaluateUndefinedStoppages: Earliest counter can not be discovered. Can not evaluate undefined stoppage");
                            continue;
                        }

                        var unitKey = new ReadingPayloadUnitKey(recentCounterPayload.TenantId, recentCounterPayload.InstanceId,
                            recentCounterPayload.DeviceUid, recentCounterPayload.UnitUid);

                        // Overdue with no open stoppage: one start signal is emitted, backdated to
                        // when the cycle ran out, and the unit is recorded so later rounds don't
                        // repeat it. Overdue with an open stoppage, or not overdue without one,
                        // emits nothing.
                        if (unitLastChange != null && !_startSignals.Contains(unitKey))
                        {
                            var recentOn = unitLastChange.LastUpdatedOn.AddMilliseconds(cycleMilliseconds);
                            var dataReading = NumericReading.UndefinedStoppage(recentCounterPayload.DeviceUid, recentCounterPayload.UnitUid,
                                recentCounterPayload.UnitName, true, recentOn);

                            _startSignals.Add(unitKey);
                            dataReadings.Add(dataReading);

                            _log.Information($"{nameof(EvaluateUndefinedStoppages)}: Start undefined stoppage for Unit={key}, On={recentOn}");
                        }
                        else if (unitLastChange == null && _startSignals.Contains(unitKey))
                        {
                            // Reached when a unit with an open stoppage is no longer overdue; the
                            // finish is stamped with the latest cached reading's receive time.
                            _startSignals.Remove(unitKey);

                            var recentOn = recentCounterPayload.ReceivedOnUtc;
                            var dataReading = NumericReading.UndefinedStoppage(recentCounterPayload.DeviceUid, recentCounterPayload.UnitUid,
                                recentCounterPayload.UnitName, false, recentOn);

                            dataReadings.Add(dataReading);

                            _log.Information($"{nameof(EvaluateUndefinedStoppages)}: Finish undefined stoppage for Unit={key}, On={recentOn}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop. Signals gathered so far are still returned, and
                    // start signals already recorded stay recorded.
                    _log.Error(ex, $"UndefinedStoppageSignalGenerator:EvaluateUndefinedStoppages: Can not evaluate unplanned stoppages");
                }

                return dataReadings;
            }
        }

        /// <summary>
        /// Evaluation runs even for a null or empty batch, so units that have gone overdue still
        /// get start signals. Generated readings are converted with the given tenant, instance and
        /// time zone offset and appended after the input readings.
        /// </summary>
        public List<ReadingPayload> EvaluateUndefinedStoppages(List<ReadingPayload> readings, Guid tenantId, Guid instanceId, TimeSpan? timezone)
        {
            List<ReadingPayload> payload = new List<ReadingPayload>();

            if ((readings?.Count ?? 0) > 0)
            {
                payload.AddRange(readings);
            }

            UpdateCache(readings);

            var dataReadings = EvaluateUndefinedStoppages();
            if ((dataReadings?.Count ?? 0) > 0)
            {
                var dataReadingsPayload = dataReadings.TransformReadingPayload(tenantId, instanceId, version: null, timeZoneOffset: timezone);
                if ((dataReadingsPayload?.Count ?? 0) > 0)
                {
                    payload.AddRange(dataReadingsPayload);
                }
            }

            return payload;
        }

        #endregion
    }
}
