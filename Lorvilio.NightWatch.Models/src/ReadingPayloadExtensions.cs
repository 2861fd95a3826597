using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Extensions on <see cref="ReadingPayload"/>.
/// </summary>
public static class ReadingPayloadExtensions
{
    /// <summary>
    /// Creates a key from given <see cref="ReadingPayload"/> object.
    /// </summary>
    /// <param name="value">A reading payload instance.</param>
    /// <returns>Key for the payload.</returns>
    public static ReadingPayloadKey? Key(this ReadingPayload? value)
    {
        if (value is null) return null;

        // A missing measurement unit becomes an empty string and a missing index becomes -1, so
        // payloads without them still produce equal keys and share one cache entry.
        return new ReadingPayloadKey(
            value.TenantId,
            value.InstanceId,
            value.DeviceUid,
            value.UnitUid,
            value.ReadingDefUid,
            value.MeasurementUnit ?? "",
            value.Index ?? -1
        );
    }

    /// <summary>
    /// Creates a key identifying the unit of a given <see cref="ReadingPayload"/> object
    /// </summary>
    /// <param name="value">A reading payload instance.</param>
    /// <returns>Key for the unit of the payload.</returns>
    public static ReadingPayloadUnitKey? UnitKey(this ReadingPayload? value)
    {
        if (value is null) return null;

        return new ReadingPayloadUnitKey(
            value.TenantId,
            value.InstanceId,
            value.DeviceUid,
            value.UnitUid
        );
    }

    /// <summary>
    /// Returns only numeric reading values in this list/
    /// </summary>
    /// <param name="readings">Readings to filter.</param>
    /// <param name="filter">An optional custom filter method.</param>
    /// <returns>List of numeric readings that are subset of the given list of readings.</returns>
    public static List<ReadingPayload> FilterNumericReadings(this IEnumerable<ReadingPayload>? readings,
        Func<ReadingPayload, bool>? filter = null)
    {
        // Only readings whose ValueType is "Double" are kept; a null input gives an empty list
        // rather than null.
        return readings?
                   .Where(c => c.ValueType == typeof(double).Name && (filter is null || filter(c)))
                   .ToList()
               ?? [];
    }
    
    /// <summary>
    /// Caches a list of readings for the units in the given list.
    /// Cache will keep on rejecting reading payload with the same value, if the value is not changed since the last
    /// accepted reading payload.
    /// </summary>
    /// <param name="cache">Cache to update.</param>
    /// <param name="readings">Readings to cache.</param>
    /// <param name="unitUid">Optional unit id to filter new cache entries only for this unit.</param>
    /// <returns>List of changed Readings for the same key. If the value is not changed for the same key, it will not be included in the changed list.</returns>
    public static List<ReadingPayload> CachePayload(this IDictionary<ReadingPayloadKey, ReadingPayload> cache,
        List<ReadingPayload>? readings, Guid? unitUid = null)
    {
        var changes = new List<ReadingPayload>();
        // A null or empty list returns an empty change list and leaves the cache untouched.
        if (readings?.Count is null or 0) return changes;

        readings
            .Where(x => x != null)
            .Where(x => unitUid == null || x.UnitUid == unitUid)
            .Where(x => !(x.ReadingDefExtraProps?.MesDoNotProcess ?? false))
            .ToList().ForEach(r =>
            {
                var key = r.Key();
                if (key == null) return;
                // A key seen for the first time is always reported as a change, even when its
                // value is null.
                if (!cache.ContainsKey(key))
                {
                    cache.TryAdd(key, r);
                    changes.Add(r);
                }
                else
                {
                    // The stored payload is replaced even when the value is unchanged, so the
                    // cache always holds the latest payload (including its received time) while
                    // only value changes are reported.
                    var oldValue = cache[key].Value;
                    var newValue = r.Value;
                    // Null to value and value to null both count as changes; two nulls never do.
                    // With an old value of 5 and a new value of 5 the payload is cached but not
                    // returned.
                    var isChanged = (oldValue == null && newValue != null)
                                    || (oldValue != null && newValue == null)
                                    || (oldValue != null && newValue != null && !Equals(oldValue, newValue));
                    cache[key] = r;
                    if (isChanged) changes.Add(r);
                }
            });

        return changes;
    }

    /// <summary>
    /// Calculates cycle for the given signal type.
    /// </summary>
    /// <param name="payload">The reading payload.</param>
    /// <returns>Calculated cycle.</returns>
    /// <exception cref="ArgumentException">If the signal type is not valid, an exception raised.</exception>
    public static double CalculateCycle(this ReadingPayload payload)
    {
        // Only payloads whose extra props mark them as a valid cycle signal are accepted; missing
        // extra props also throw.
        if (payload.ReadingDefExtraProps?.IsValidCycleSignalForUndefinedStoppage != true)
            throw new ArgumentException($"Signal type is not valid. Only STOCK_CYCLE signal is supported");

        var cycleType = payload.ReadingDefExtraProps.StockCycleType;
        var durationType = payload.ReadingDefExtraProps.StockCycleDurationType;

        // A null value is treated as a zero cycle value rather than rejected.
        double cycleValue = payload.Value == null ? 0 : (double)payload.Value;
        return ModelExtensions.CalculateCycle(cycleType, durationType, cycleValue);
    }

    /// <summary>
    /// Creates test production payload from given external work order request
    /// </summary>
    /// <param name="externalWorkOrder">Work order external payload</param>
    /// <returns>Test Prod Payload based on external workorder</returns>
    public static ReadingPayload? CreateTestProductionPayload(this MesExternalWorkOrderPayload? externalWorkOrder)
    {
        // A work order without an IsTestProduction flag yields no payload, so an unknown state
        // never becomes a stop or start signal.
        if (externalWorkOrder == null || externalWorkOrder.IsTestProduction == null) return null;

        var payload = new ReadingPayload(null)
        {
            TenantId = externalWorkOrder.Unit.TenantId,
            InstanceId = externalWorkOrder.Unit.InstanceId,
            DeviceUid = externalWorkOrder.Unit.DeviceUid,
            UnitUid = externalWorkOrder.Unit.UnitUid,
            MeasurementUnit = "Default",
            ReadingDefUid = SignalConsts.TestProductionReadingDefId,
            Value = externalWorkOrder.IsTestProduction == true ? 1 : 0,
            ValueType = typeof(double).Name,
            ReceivedOnUtc = NwTimeService.UtcNow,
            ReadingDefExtraProps = new ReadingDefinitionExtraProps()
            {
                SignalTypeEnum = NwSignalTypes.TEST_PROD,
                StopEndValue = "0",
                StopStartValue = "1"
            }
        };
        return payload;
    }
}
