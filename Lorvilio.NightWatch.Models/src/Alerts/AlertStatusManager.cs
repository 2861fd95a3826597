/*
 * Keeps an on/off status for each unit under one reading alert and turns readings into alert
 * results. For no-value alerts it can also use the configured units. The watched units come from
 * the alert's own unit filter and from the unit filters of its channel notifications. When both
 * filters are empty, units are added from each incoming batch instead. Evaluate chooses the
 * no-value path or the value path by trigger type, builds rows for the matching units and asks
 * each unit's AlertStatus whether the alert is on. A row is returned when the alert is on, or when
 * it has just turned off and the alert asks to be told when it ends.
 */
using System.Collections.Concurrent;
using Shouldly;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.Models.Alerts
{
    #region snippet_AlertStatusManager
    public class AlertStatusManager : IDisposable
    {
        private readonly ReadingAlert _alert;
        /// <summary>
        /// Holds one status per unit Guid. Every Guid added to _filterUnitUids gets an entry here,
        /// and the evaluation loops rely on that when they index by UnitUid.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, AlertStatus> _alertStatuses = new ConcurrentDictionary<Guid, AlertStatus>();

        private HashSet<Guid> _filterUnitUids = new HashSet<Guid>();
        /// <summary>
        /// True when neither the alert nor its notifications name any unit; only RegisterUnits sets
        /// it.
        /// </summary>
        private bool _noUnitFilter;

        #region lifecycle 

        public AlertStatusManager(ReadingAlert alert)
        {
            alert.ShouldNotBeNull();

            _alert = alert;
            // Statuses are created here, so the manager can evaluate as soon as it is constructed.
            RegisterUnits();
        }

        public void Reset()
        {
            // Clearing both collections drops all on/off state, so every unit starts again from
            // scratch. RegisterUnits then rebuilds the filter from the alert's current settings.
            _alertStatuses.Clear();
            _filterUnitUids.Clear();
            RegisterUnits();
        }

        #endregion lifecycle

        #region public 

        public void PopulateAllUnits(DataCollectorConfig config)
        {
            // Units are filled in only for no-value alerts whose filter is still empty. A
            // configured filter, or an earlier call, leaves the set as it is.
            if (config == null) return;
            if (_alert.TriggerWhen != AlertTriggerTypes.NoValue) return;
            if (_filterUnitUids.Count > 0) return;

            // Gathers every unit Guid across device groups, devices and unit groups, so a no-value
            // alert can also cover units that have sent nothing.
            _filterUnitUids.UnionWith(config.DeviceGroups
                .SelectMany(dg => dg.Devices)
                .SelectMany(d => d.UnitGroups)
                .SelectMany(ug => ug.Units)
                .Select(u => u.Uid)
                .Distinct());

            PopulateAlertStatuses();
        }

        public List<ReadingAlertStatusResult> Evaluate(DataCollectorConfig config,
            DataReadingResult readingResult)
        {
            // No-value alerts need the config so that units with no readings can still be
            // evaluated; all other trigger types work from the readings alone.
            if (_alert.TriggerWhen == AlertTriggerTypes.NoValue)
            {
                return Evaluate_NoData(config, readingResult);
            }

            return Evaluate_ForValues(readingResult);
        }

        #endregion public

        #region stuff

        private void RegisterUnits()
        {
            _alert.ShouldNotBeNull();

            if (_alert.UnitUidsFilter.HasItems())
            {
                _filterUnitUids.UnionWith(_alert.UnitUidsFilter);
            }

            // The unit filters of every channel notification go into the same set as the alert's
            // own filter.
            if (_alert.ChannelNotifications?.SelectMany(x => x.UnitUidsFilter).ToList() is var notificaationUids
                && notificaationUids.HasItems())
            {
                _filterUnitUids.UnionWith(notificaationUids);
            }

            _noUnitFilter = _filterUnitUids.Count == 0;
            PopulateAlertStatuses();
        }

        private void PopulateAlertStatuses()
        {
            foreach (var uid in _filterUnitUids)
            {
                // Existing statuses are kept, so adding units later never resets the state of
                // units already being watched.
                if (!_alertStatuses.ContainsKey(uid))
                {
                    _alertStatuses.TryAdd(uid, new AlertStatus(_alert, uid));
                }
            }
        }

        private IEnumerable<ReadingAlertStatusResult> PrepareEvaluationDataFromReadings(
            DataReadingResult readingResult)
        {
            _alert.ShouldNotBeNull();
            // Returns null, not an empty sequence, when there are no readings; both callers treat
            // null as nothing to evaluate.
            if (readingResult?.Readings?.HasItems() != true) return null;

            // Yields one row per numeric value of each numeric reading from a watched unit whose
            // reading definition name matches the alert. A reading with two numeric values
            // therefore gives two rows, checked in turn against the same status. The query is lazy
            // and runs when the caller enumerates it.
            return readingResult.Readings.FilterNumericReadings()
                .SelectMany(r => r.Values.FilterNumericReadingValues(), (r, nv) => new { r, nv })
                .Where(a =>
                    _filterUnitUids.Any(x => x == a.r.UnitUid) &&
                    a.r.ReadingDefinitionName.Equal_Invariant_CI(_alert.ReadingDefinitionName))
                .Select(a => new ReadingAlertStatusResult(_alert)
                {
                    TenantId = readingResult.TenantId,
                    InstanceId = readingResult.InstanceId,
                    DeviceUid = a.r.DeviceUid,
                    UnitUid = a.r.UnitUid,
                    ParentName = a.r.UnitName,
                    LastValue = a.nv.Value,
                    LastValueReceivedOn = a.r.ReceivedOnUtc,
                });
        }

        private IEnumerable<ReadingAlertStatusResult> PrepareEvaluationDataFromConfig(
            DataCollectorConfig config)
        {
            config.ShouldNotBeNull();
            _alert.ShouldNotBeNull();

            // Walks the config down to reading definitions and yields one row, with no value, for
            // each watched unit and matching definition.
            return config.DeviceGroups
                .SelectMany(dg => dg.Devices, (dg, d) => new { dg, d })
                .SelectMany(a => a.d.UnitGroups, (a, ug) => new { a.dg, a.d, ug })
                .SelectMany(a => a.ug.Units, (a, u) => new { a.dg, a.d, a.ug, u })
                .SelectMany(a => a.u.ReadingDefinitions, (a, rd) => new { a.dg, a.d, a.ug, a.u, rd })
                .Where(a =>
                    _filterUnitUids.Any(x => x == a.u.Uid) &&
                    a.rd.Name.Equal_Invariant_CI(_alert.ReadingDefinitionName))
                .Select(a => new ReadingAlertStatusResult(_alert)
                {
                    TenantId = config.TenantId,
                    DeviceUid = a.d.Uid,
                    UnitUid = a.u.Uid,
                    ParentName = a.u.Name,
                    LastValue = null,
                    LastValueReceivedOn = null
                });
        }

        private List<ReadingAlertStatusResult> Evaluate_ForValues(DataReadingResult readingResult)
        {
            if (readingResult == null) return null;
            _alert.ShouldNotBeNull();

            // With no filter configured, every batch's units join the unit set, so each unit whose
            // readings match the alert is watched.
            if (_noUnitFilter)
            {
                // New units get a status before any rows are built, so the indexer below can find
                // them.
                _filterUnitUids.UnionWith(readingResult.Readings.Select(x => x.UnitUid));
                PopulateAlertStatuses();
            }

            var evalData = PrepareEvaluationDataFromReadings(readingResult);
            if (evalData == null) return null;

            var results = new List<ReadingAlertStatusResult>();
            foreach (var evalrow in evalData)
            {
                // This lookup cannot miss: rows pass the filter only for Guids in _filterUnitUids,
                // and each of those Guids has a status.
                var alertStatus = _alertStatuses[evalrow.UnitUid];

                evalrow.IsSimulation = readingResult?.IsSimulation ?? false;

                var lastState = alertStatus.IsOn;
                // Copied before IsAlertOn, so the row carries the first-trigger time as it was
                // before this value.
                evalrow.FirstTriggerOn = alertStatus.FirstTriggerOn;

                // If the status says to ignore the value, its state stays unchanged and no row is
                // reported. Example: a status that is off gets a value that turns it on, so the
                // row is returned with IsAlertEndedNotification false. If the next value turns it
                // off, a row is returned as an end notice only when NotifyWhenEnds is set.
                var (newState, shouldIgnore) = alertStatus.IsAlertOn(evalrow.LastValue);
                if (!shouldIgnore)
                {
                    alertStatus.IsOn = newState;
                    if (newState)
                    {
                        evalrow.IsAlertEndedNotification = false;
                        results.Add(evalrow);
                    }
                    else
                    {
                        if (_alert.NotifyWhenEnds && !newState && lastState)
                        {
                            evalrow.IsAlertEndedNotification = true;
                            results.Add(evalrow);
                        }
                    }
                }
            }
            return results;
        }

        private List<ReadingAlertStatusResult> Evaluate_NoData(DataCollectorConfig config,
            DataReadingResult readingResult)
        {
            config.ShouldNotBeNull();
            _alert.ShouldNotBeNull();

            if (_alert.TriggerWhen != AlertTriggerTypes.NoValue) return null;

            IEnumerable<ReadingAlertStatusResult> evalData;
            // Readings in the batch take priority. The config is used only when the batch has
            // none, and then every watched unit is evaluated with a null value.
            if (readingResult?.Readings?.HasItems() == true)
            {
                evalData = PrepareEvaluationDataFromReadings(readingResult);
            }
            else if (config != null)
            {
                evalData = PrepareEvaluationDataFromConfig(config);
            }
            else
            {
                return null;
            }

            // This loop works the same way as in Evaluate_ForValues; only the source of the rows
            // differs.
            var results = new List<ReadingAlertStatusResult>();
            foreach (var evalrow in evalData)
            {
                var alertStatus = _alertStatuses[evalrow.UnitUid];

                evalrow.IsSimulation = readingResult?.IsSimulation ?? false;

                var lastState = alertStatus.IsOn;
                evalrow.FirstTriggerOn = alertStatus.FirstTriggerOn;

                var (newState, shouldIgnore) = alertStatus.IsAlertOn(evalrow.LastValue);
                if (!shouldIgnore)
                {
                    alertStatus.IsOn = newState;
                    if (newState)
                    {
                        evalrow.IsAlertEndedNotification = false;
                        results.Add(evalrow);
                    }
                    else
                    {
                        if (_alert.NotifyWhenEnds && !newState && lastState)
                        {
                            evalrow.IsAlertEndedNotification = true;
                            results.Add(evalrow);
                        }
                    }
                }
            }
            return results;
        }

        #endregion stuff

        public void Dispose()
        {
            // Only clears the two collections; _noUnitFilter keeps its value.
            _alertStatuses.Clear();
            _filterUnitUids.Clear();
        }
    }
    #endregion snippet_AlertStatusManager
}
