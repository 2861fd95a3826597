using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Keeps the last value of each tracked reading per device and reduces each batch to values
    /// that differ from it. All processing is serialized on one lock.
    /// </summary>
    public class DataReadingChangeTracker : IDisposable
    {
        private readonly INightWatchLogger _logger;
        ConcurrentDictionary<Guid, List<DataReadingValueItem>> _cache = new ConcurrentDictionary<Guid, List<DataReadingValueItem>>();

        /// <summary>
        /// Gets or sets the unit uid filter.  If this list is populated, only these units will be processed for change
        /// otherwise all units will be processed
        /// </summary>
        public List<Guid> UnitUidFilter { get; set; } = new List<Guid>();
        /// <summary>
        /// Gets or sets the signal type filter.  If populated, only reading def props.SignalType that are in this list will be included for change tracking
        /// otherwise all signal types will be included.
        /// </summary>
        public List<string> SignalTypeFilter { get; set; } = new List<string>();
        DataReadingResult _cachedReadings;
        /// <summary>
        /// Gets the cached readings - readings that have changed.  This is set only once Process is called
        /// </summary>
        public DataReadingResult CachedReadings
        {
            get
            {
                lock (_processLock)
                {
                    // A copy is returned so callers cannot alter the shared last result.
                    return _cachedReadings?.Copy();
                }

            }
        }

        object _processLock = new object();

        public DataReadingChangeTracker(INightWatchLogger logger = null)
        {
            _logger = (logger ?? NullNightWatchLogger.Instance).ForContext<DataReadingChangeTracker>();
        }
        /// <summary>
        /// Clears the cache
        /// </summary>
        public void Clear()
        {
            _cache?.Clear();
        }
        /// <summary>
        /// Based on the devices readings, the input can be reduced to only those readings that have changed in datum value or timestamp
        /// Any one of those changes would cause the result to contain a reading from this devices due to the nested nature of the result output
        /// </summary>
        public DataReadingResult Process(DataReadingResult input)
        {
            lock (_processLock)
            {
                // Null input, or input with no readings, gives null, and CachedReadings stays as
                // it was.
                if ((input?.Readings?.Count ?? 0) <= 0)
                    return null;
                // this helps performance.  if none of the readin have the ProcessOnChange enbled, there is no need for the query 
                if (!input.Readings.Any(x => x.ReadingDefExtraProps?.ProcessOnChange == true))
                    return input;


                // The list taken from the cache is changed in place by UpdateCache. Every access
                // happens under _processLock.
                if (!_cache.TryGetValue(input.DeviceUid, out List<DataReadingValueItem> cached))
                {
                    cached = new List<DataReadingValueItem>();
                }

                var inputs = input.Readings.SelectMany(dr => dr.Values, (dr, value) => new { dr, value })
                    .Where(a => a.dr.ReadingDefExtraProps?.ProcessOnChange == true)
                    .Where(a =>
                    {
                        // An empty or null filter list lets every unit through. The same holds for
                        // the signal type filter below.
                        if (UnitUidFilter?.Count > 0)
                            if (!UnitUidFilter.Contains(a.dr.UnitUid))
                                return false;

                        if (SignalTypeFilter?.Count > 0)
                            if (!SignalTypeFilter.Any(x => x.Equal_Invariant_CI(a.dr.ReadingDefExtraProps?.SignalType)))
                                return false;
                        return true;
                    })
                    .Select(a => new DataReadingValueItem(new DataReadingValueItemKey(input.TenantId, input.InstanceId,
                        input.DeviceUid, a.dr.UnitUid, a.dr.ReadingDefUid, a.value.Key), a.value)).ToList();


                // Untracked values skip the cache comparison and are always passed on, but the
                // same unit and signal filters still apply.
                var inputs2 = input.Readings.SelectMany(dr => dr.Values, (dr, value) => new { dr, value })
                    .Where(a => a.dr.ReadingDefExtraProps?.ProcessOnChange != true)
                    .Where(a =>
                    {
                        if (UnitUidFilter?.Count > 0)
                            if (!UnitUidFilter.Contains(a.dr.UnitUid))
                                return false;

                        if (SignalTypeFilter?.Count > 0)
                            if (!SignalTypeFilter.Any(x => x.Equal_Invariant_CI(a.dr.ReadingDefExtraProps?.SignalType)))
                                return false;
                        return true;
                    })
                    .Select(a => new DataReadingValueItem(new DataReadingValueItemKey(input.TenantId, input.InstanceId,
                        input.DeviceUid, a.dr.UnitUid, a.dr.ReadingDefUid, a.value.Key), a.value)).ToList();
                try
                {
                    // Left outer join against the device cache. A value with no cached entry
                    // always counts as changed. The dynamic comparison uses the runtime type's own
                    // operator: cached 5 and input 5 drops the value, input 6 keeps it, and null
                    // on exactly one side keeps it.
                    var changes = (from inputItem in inputs
                                   join matchingCachedItem in cached on inputItem.Key equals matchingCachedItem.Key into groupedJoin
                                   from cachedItem in groupedJoin.DefaultIfEmpty()
                                   let inputValue = (dynamic)inputItem?.Value?.Value
                                   let cachedValue = (dynamic)cachedItem?.Value?.Value
                                   where cachedItem == null
                                         || (inputItem.Key.ValueKey.Equals(cachedItem.Key.ValueKey)
                                             && ((inputValue == null && cachedValue != null)
                                                 || (inputValue != null && cachedValue == null)
                                                 || (inputValue != null && cachedValue != null && inputValue != cachedValue)))
                                   select new DataReadingValueItem(inputItem.Key, inputItem.Value)).ToList();

                    if (changes?.Count > 0)
                    {
                        UpdateCache(input.DeviceUid, cached, changes);
                    }
                    else
                    {
                        // When no tracked value changed, only the untracked values are returned,
                        // the cache stays the same, and CachedReadings keeps the previous result.
                        return CreateDataReadingResultFromChangedData(input, inputs2);
                    }

                    // Changed tracked values come first, followed by the untracked pass-through
                    // values.
                    List<DataReadingValueItem> allValueItems = new List<DataReadingValueItem>();
                    if (changes?.Count > 0)
                        allValueItems.AddRange(changes);

                    if (inputs2?.Count > 0)
                        allValueItems.AddRange(inputs2);

                    DataReadingResult result = CreateDataReadingResultFromChangedData(input, allValueItems);
                    _cachedReadings = result;
                    return result;

                }
                catch (Exception ex)
                {
                    _logger?.Error(ex, "Can not determine changed data reading values");
                    // On any failure the whole input is passed on without filtering, and it also
                    // becomes CachedReadings.
                    _cachedReadings = input;
                    return input;
                }
            }
        }
        /// <summary>
        /// Updates the cached list based on the incoming changes of the same device.
        /// </summary>
        void UpdateCache(Guid deviceUid, List<DataReadingValueItem> cached, List<DataReadingValueItem> changes)
        {
            if ((cached?.Count ?? 0) <= 0)
            {
                cached.AddRange(changes);
            }
            else
            {
                // Each changed value replaces any cached entry with the same key, so the cache
                // holds at most the latest value per key.
                for (int i = 0; i < changes.Count; i++)
                {
                    var changedItem = changes[i];
                    cached.RemoveAll(x => x.Key == changedItem.Key && x.Key.ValueKey.Equals(changedItem.Key.ValueKey));
                    cached.Add(changedItem);
                }
            }
            // Storing the list also creates the entry the first time a device is seen.
            _cache.AddOrSet(deviceUid, cached);
        }
        /// <summary>
        /// Creates a result from the collection of items that have changed
        /// </summary>
        DataReadingResult CreateDataReadingResultFromChangedData(DataReadingResult input, List<DataReadingValueItem> changes)
        {
            DataReadingResult result = new DataReadingResult(input.Version)
            {
                TenantId = input.TenantId,
                InstanceId = input.InstanceId,
                DeviceUid = input.DeviceUid,
                DeviceName = input.DeviceName,
                DeviceDisplayText = input.DeviceDisplayText,
                DeviceExternalId = input.DeviceExternalId,
                DeviceExternalGroupCode = input.DeviceExternalGroupCode,
                CreatedOn = input.CreatedOn,
                TimeZoneOffset = input.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
                IsSimulation = input.IsSimulation,
                ConfigUid = input.ConfigUid,
                DataCollectorType = input.DataCollectorType,
                IsOnDemandDataResult = input.IsOnDemandDataResult,
                DeviceUsesSubscriptionModel = input.DeviceUsesSubscriptionModel
            };
            result.Readings = new List<DataReading>();

            // The readings here are the same DataReading objects as in the input. Clearing and
            // refilling their Values below changes the caller's input too. Only readings with at
            // least one kept value appear.
            result.Readings = input.Readings.Where(r => changes.Any(x => x.Key.DeviceUid == r.DeviceUid && x.Key.UnitUid == r.UnitUid && x.Key.ReadingDefUid == r.ReadingDefUid)).ToList();
            result.Readings.ForEach(r =>
            {
                r.Values.Clear();
                r.Values.AddRange(changes.Where(c => c.Key.DeviceUid == r.DeviceUid).Where(c => c.Key.UnitUid == r.UnitUid).Where(c => c.Key.ReadingDefUid == r.ReadingDefUid).Select(x => x.Value));
            });

            return result;
        }

        public void Dispose()
        {
            _cache.Clear();
        }
    }
}
