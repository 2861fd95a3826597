/*
 * Tracks test production periods per tenant, instance, unit and index. A start reading opens a
 * period through ITestProductionDataStore, and an end reading closes the open period with its end
 * time and duration. Both handlers drop readings that IsTestProd rejects. Both find the open
 * period with the same four keys, which CreateRequest builds. An event is raised only with the
 * record the store hands back after a write that returned one.
 */
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Core
{
    /// <summary>
    /// Records the start and end of test production periods through the data store, raising an
    /// event after each successful write.
    /// </summary>
    public class TestProductionStateService
    {
        private readonly ILogger<TestProductionStateService> _log;
        private readonly ITestProductionDataStore _store;

        /// <summary>
        /// Carries the record CreateSignalAsync returned, not the reading; it is not raised for a
        /// repeated start or a create that returned null.
        /// </summary>
        public event EventHandler<MesTestProductionDto> TestProductionSignalStarted;
        /// <summary>
        /// Carries the record UpdateAsync returned, with EndedOnUtc and DurationMilliseconds
        /// already set.
        /// </summary>
        public event EventHandler<MesTestProductionDto> TestProductionSignalEnded;

        public TestProductionStateService(ITestProductionDataStore store, ILogger<TestProductionStateService> log)
        {
            _log = log;
            _store = store;
        }

        /// <summary>
        /// Opens a period unless one is already open for the unit and index.
        /// </summary>
        public async Task ProcessSignalStart(ReadingPayload reading, CancellationToken cancellationToken = default)
        {
            if (!reading.IsTestProd())
                return;

            // If a period is still open for the same keys, this start is a repeat, so no second
            // record is created.
            var existing = await _store.GetSignalStartAsync(CreateRequest(reading), cancellationToken);
            if (existing != null)
            {
                _log.LogWarning($"Duplicate test production start signal. {nameof(reading.UnitUid)}='{reading.UnitUid}'. Skip test production start signal processing");
                return;
            }

            // The store builds the record from the whole reading; a null result means nothing was
            // stored, so no event follows.
            var testProduction = await _store.CreateSignalAsync(reading, cancellationToken);
            if (testProduction == null)
            {
                _log.LogWarning($"Test production record can not be created. {nameof(reading.UnitUid)}='{reading.UnitUid}'");
                return;
            }

            TestProductionSignalStarted?.Invoke(this, testProduction);
        }

        /// <summary>
        /// Closes the open period of the unit and index; an end before the start is skipped.
        /// </summary>
        public async Task ProcessSignalEnd(ReadingPayload reading, CancellationToken cancellationToken = default)
        {
            if (!reading.IsTestProd())
                return;

            // The end uses the same lookup as the start, so it can only close the period a
            // matching start opened.
            var testProduction = await _store.GetSignalStartAsync(CreateRequest(reading), cancellationToken);
            if (testProduction == null)
            {
                _log.LogWarning($"Test production signal does not have start record. {nameof(reading.UnitUid)}='{reading.UnitUid}'. Skip test production end signal processing");
                return;
            }

            var ts = reading.ReceivedOnUtc;
            // An end stamped before the stored start would give a negative duration, so it is
            // skipped and the period stays open for a later end.
            if (testProduction.StartedOnUtc > ts)
            {
                _log.LogWarning($"Out of order test production end signal. {nameof(reading.UnitUid)}='{reading.UnitUid}'. Skip test production end signal processing");
                return;
            }

            testProduction.EndedOnUtc = ts;
            // A start at 10:00:00 and an end at 10:02:30.250 give 150250 milliseconds.
            testProduction.DurationMilliseconds = (ts - testProduction.StartedOnUtc).TotalMilliseconds;

            var updated = await _store.UpdateAsync(testProduction, cancellationToken);
            if (updated == null)
            {
                _log.LogWarning($"Test production record can not be updated. {nameof(reading.UnitUid)}='{reading.UnitUid}'");
                return;
            }

            TestProductionSignalEnded?.Invoke(this, updated);
        }

        /// <summary>
        /// Only the four identifying keys go into the lookup, not the value or time, so the start
        /// and end readings of one unit and index meet on the same record.
        /// </summary>
        private static MesTestProductionGetSignalStartDto CreateRequest(ReadingPayload reading) => new()
        {
            TenantId = reading.TenantId,
            InstanceId = reading.InstanceId,
            UnitUid = reading.UnitUid,
            Index = reading.Index,
        };
    }
}
