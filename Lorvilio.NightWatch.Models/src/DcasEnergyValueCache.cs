/*
 * Turns a data reading result into energy values and keeps the last two values seen for each
 * device-and-unit key, so callers can compute differences. Push passes the readings through
 * TransformReadings. For each value it finds or creates that key's pair in a concurrent
 * dictionary, shifts the pair forward, and returns every pair touched in that call. Pairs stay for
 * the life of the cache, so history builds up across successive pushes.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Shouldly;

using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Models
{
    public class DcasEnergyValueCache
    {
        DcasEnergySinkConfig _config;
        /// <summary>
        /// Each access builds a fresh copy, so later pushes do not show up in a snapshot already
        /// taken.
        /// </summary>
        IReadOnlyDictionary<DcasEnergyValueKey, DcasEnergyValuePair> Cache => _cacheDictionary.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        private ConcurrentDictionary<DcasEnergyValueKey, DcasEnergyValuePair> _cacheDictionary = new();


        public DcasEnergyValueCache(DcasEnergySinkConfig sinkConfig)
        {
            sinkConfig.ShouldNotBeNull();
            _config = sinkConfig;
        }


        List<DcasEnergyValue> TransformReadings(DataReadingResult reading)
        {
            reading.ShouldNotBeNull();

            // This query is lazy: it runs again each time an energy value below looks up its mode.
            var energyModeValues = reading.Readings
                  .FilterNumericReadings()
                  .SelectMany(rs => rs.Values.FilterNumericReadingValues(), (rs, nv) => new { rs, nv })
                  .Where(a => a.rs.ReadingDefinitionName.Equal_Invariant_CI(_config.EnergyModeReadingName))
                  .Select(a => new
                  {
                      a.rs.DeviceUid,
                      a.rs.UnitUid,
                      a.nv.Value
                  });

            var rs = reading.Readings
            .FilterNumericReadings()
            .SelectMany(rs => rs.Values.FilterNumericReadingValues(), (rs, nv) => new { rs, nv })
            .Where(a =>
            {
                // A value passes only if its reading name matches the configured energy name,
                // ignoring case. It must also be non-zero when zero discarding is on. When a
                // company filter is set, the device external id must equal that filter's string
                // form.
                return a.rs.ReadingDefinitionName.Equal_Invariant_CI(_config.EnergyReadingName)
                && (!_config.DiscardZeroValues || a.nv.Value != 0)
                && (!_config.Filter_CompanyId.HasValue || a.rs.DeviceExternalId == _config.Filter_CompanyId.ToString());
            })
            .Select(a => new DcasEnergyValue
            {
                Key = new DcasEnergyValueKey(a.rs.DeviceUid, a.rs.DeviceExternalId, a.rs.UnitUid, a.rs.UnitExternalId),
                EnergyValue = a.nv.Value,
                EnergyMeasurementUnit = a.rs.MeasurementUnit,
                EnergyModeValue = energyModeValues.FirstOrDefault(x => x.DeviceUid == a.rs.DeviceUid
                && x.UnitUid == a.rs.UnitUid)?.Value,
                ReceivedOnLocal = a.rs.ReceivedOnUtc.ToLocalTime()
            })
            .ToList();

            return rs;
        }

        public List<DcasEnergyValuePair> Push(DataReadingResult reading)
        {
            var transformed = TransformReadings(reading);

            var pairs = new List<DcasEnergyValuePair>();    

            foreach (var dcasValue in transformed)
            {
                var key = dcasValue.Key;

                DcasEnergyValuePair tempValuePair;

                if (_cacheDictionary.ContainsKey(key))
                    tempValuePair = _cacheDictionary[key];
                else
                {
                    tempValuePair = new DcasEnergyValuePair();

                    // If another thread added the key after the check, this value is skipped and
                    // not applied to that thread's pair.
                    if (!_cacheDictionary.TryAdd(key, tempValuePair))
                        continue;
                }

                // Moves the old Current into Prev; on the first push for a key, Prev stays null.
                tempValuePair.SetCurrent(dcasValue);

                pairs.Add(tempValuePair);
            }

            return pairs;
        }
    }

}
