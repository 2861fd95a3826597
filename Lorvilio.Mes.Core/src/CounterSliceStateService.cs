/*
 * Turns counter readings into stored counter slices and raises Saved for each slice the store
 * returns. SaveSlicesAsync keeps the readings FilterCounters accepts and walks them in order of
 * ReceivedOnUtc. A reading that CreatePulseCounterSlice accepts is stored as is, with its Value
 * equal to its reading. Any other reading is compared with the last stored slice fetched from the
 * store, and that comparison sets PrevValue, Value, Hint and the anomaly fields before the slice
 * is created.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Core
{
    public class CounterSliceStateService : ICounterSliceStateService
    {
        protected readonly ILogger _log;
        protected readonly ICounterSliceDataStore _store;
        protected readonly IMapper _mapper;

        /// <summary>
        /// Raised only with the DTO the store returns from a create. It is not raised when the
        /// store returns null.
        /// </summary>
        public event EventHandler<MesCounterSliceDto> Saved;

        public CounterSliceStateService(ICounterSliceDataStore store,
            ILogger<CounterSliceStateService> logger)
        {
            _log = logger;
            _store = store;
            // The mapper comes from the shared MapperProvider instance. The null-forgiving
            // operator only silences the compiler, so a null Instance throws here, at
            // construction.
            _mapper = MapperProvider.Instance!.Mapper;
        }

        protected virtual void OnSaved(MesCounterSliceDto dto)
        {
            Saved?.Invoke(this, dto);
        }

        /// <summary>
        /// Returns null for a reading that is not a pulse counter, which tells SaveSlicesAsync to
        /// use the path that compares against the last slice. A pulse slice never looks at earlier
        /// slices, and IsUnitOn is left unset.
        /// </summary>
        protected virtual MesCounterSliceCreateDto CreatePulseCounterSlice(ReadingPayload reading, DateTimeOffset sliceOnUtc, string triggeredBy)
        {
            if (reading!.IsPulseCounter() == false) { return null; }

            var signalType = reading.ReadingDefExtraProps.SignalType;

            var slice = new MesCounterSliceCreateDto()
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = reading.ReadingDefUid,

                SignalType = signalType,
                TriggeredBy = triggeredBy,
                MeasureUnit = reading.MeasurementUnit,

                CurrentValue = reading?.Value == null ? 0 : (double)reading.Value,
                PrevValue = 0,

                Index = reading!.Index,
                SliceOn = sliceOnUtc,
                ReceivedOn = reading.ReceivedOnUtc,

                ExcludeFromOee = reading.ReadingDefExtraProps.ExcludeFromOee
            };

            slice.Value = slice.CurrentValue;
            return slice;
        }

        public virtual async Task SaveSlicesAsync(List<ReadingPayload> readings, DateTimeOffset sliceOnUtc, string triggeredBy, bool? isUnitOn, CancellationToken cancellationToken = default)
        {
            // A null or empty list returns at once, with no store calls and no events.
            if (readings == null || readings.Count <= 0) { return; }

            // Ordering by receipt time makes the loop compare and store readings in the order they
            // arrived.
            var filtered = readings
                .FilterCounters()
                .OrderBy(x => x.ReceivedOnUtc);

            foreach (var reading in filtered)
            {
                var psSlice = CreatePulseCounterSlice(reading, sliceOnUtc, triggeredBy);
                if (psSlice != null)
                {
                    _log.LogDebug($"Will create pulse counter slice");
                    var createdPulseSlice = await _store.CreateSliceAsync(psSlice, cancellationToken);
                    if (createdPulseSlice != null)
                    {
                        OnSaved(createdPulseSlice);
                    }
                    else
                    {
                        _log.LogWarning($"Can not create pulse counter slice");
                    }
                    // Skips the cumulative-counter handling, so a pulse reading is created once
                    // and never compared with a last slice.
                    continue;
                }

                _log.LogDebug($"Will create counter slice");

                var signalType = reading.ReadingDefExtraProps.SignalType;

                // The mapper configuration decides which reading fields are used to find the
                // previous slice.
                var crit = _mapper.Map<MesCounterSliceGetLastDto>(reading);
                var lastSlice = await _store.GetLastAsync(crit, cancellationToken);

                var slice = new MesCounterSliceCreateDto()
                {
                    TenantId = reading.TenantId,
                    InstanceId = reading.InstanceId,
                    UnitUid = reading.UnitUid,
                    ReadingDefUid = reading.ReadingDefUid,

                    SignalType = signalType,
                    TriggeredBy = triggeredBy,
                    MeasureUnit = reading.MeasurementUnit,

                    CurrentValue = reading?.Value == null ? 0 : (double)reading.Value,
                    PrevValue = 0,

                    Index = reading!.Index,
                    IsUnitOn = isUnitOn,
                    SliceOn = sliceOnUtc,
                    ReceivedOn = reading.ReceivedOnUtc,
                    ExcludeFromOee = reading.ReadingDefExtraProps.ExcludeFromOee
                };
                slice.Value = slice.CurrentValue;

                if (lastSlice != null)
                {
                    // A slice older than the stored one is still saved, but with a zero increase
                    // and Hint "OOS". Readings of one call share the slice time and count against
                    // the one saved before them.
                    if (lastSlice.SliceOn > slice.SliceOn)
                    {
                        _log.LogWarning($"Out of order counter slice lastSlice.SliceOn ({lastSlice.SliceOn}) > slice.SliceOn ({slice.SliceOn})");
                        slice.PrevValue = slice.CurrentValue;
                        slice.Value = 0;
                        slice.Hint = "OOS";
                    }
                    else
                    {
                        // When the last slice was triggered by "WOE", a drop in value is not
                        // treated as a drop. The else branch then counts from zero, because
                        // PrevValue is set to 0.
                        var isWoe = lastSlice.TriggeredBy == "WOE";
                        if (isWoe == false && lastSlice.CurrentValue > slice.CurrentValue)
                        {
                            _log.LogDebug($"(1) Last slice current value is greater than slice current value");
                            // A threshold that is null or not positive disables anomaly marking.
                            // Otherwise a drop counts as an anomaly only when it is at most the
                            // threshold. For example, with threshold 100 and last value 500, a
                            // reading of 450 drops by 50 and is marked. A reading of 20 drops by
                            // 480 and is not.
                            bool isAnomaly = reading.ReadingDefExtraProps?.CounterAnomalyThreshold is > 0
                                && (lastSlice.CurrentValue - slice.CurrentValue) <= reading.ReadingDefExtraProps?.CounterAnomalyThreshold;

                            slice.AnomalyPrevValue = isAnomaly ? lastSlice.CurrentValue : null;
                            // In the 450 example, AnomalyPrevValue is 500 and AnomalyValue is -50.
                            // Value is still the full 450 and Hint is "WOC".
                            slice.AnomalyValue = isAnomaly ? slice.CurrentValue - lastSlice.CurrentValue : null;
                            slice.IsPotentialAnomaly = isAnomaly ? true : null;

                            slice.PrevValue = 0;
                            slice.Value = slice.CurrentValue - slice.PrevValue;
                            slice.Hint = "WOC";
                        }
                        else
                        {
                            _log.LogDebug($"(2) Last slice current value is less or equal to slice current value");

                            // An anomaly carries forward while the reading stays below the
                            // remembered AnomalyPrevValue. With AnomalyPrevValue 500, a reading of
                            // 470 stays marked with AnomalyValue -30, and a reading of 510 clears
                            // all three fields. A null AnomalyPrevValue makes the comparison
                            // false, so the fields are cleared.
                            slice.IsPotentialAnomaly = lastSlice.IsPotentialAnomaly.GetValueOrDefault()
                                && (slice.CurrentValue - lastSlice.AnomalyPrevValue) < 0
                                    ?
                                true : null;


                            slice.AnomalyPrevValue = !slice.IsPotentialAnomaly.GetValueOrDefault() ? null : lastSlice.AnomalyPrevValue;

                            slice.AnomalyValue = !slice.IsPotentialAnomaly.GetValueOrDefault()
                                ? null
                                : slice.CurrentValue - lastSlice.AnomalyPrevValue;

                            // In the usual case, last value 450 and reading 470 give PrevValue 450
                            // and Value 20.
                            slice.PrevValue = isWoe ? 0 : lastSlice.CurrentValue;
                            slice.Value = slice.CurrentValue - slice.PrevValue;
                        }
                    }
                }
                else
                {
                    _log.LogDebug($"Last slice does not exist. The counter slice will be recorded as first system slice");
                    // With no previous slice, PrevValue stays 0 and Value equals the full reading.
                    slice.Hint = "FSS";
                }

                // When the store returns null, only a warning is logged and the loop goes on to
                // the next reading.
                var created = await _store.CreateSliceAsync(slice, cancellationToken);
                if (created != null)
                {
                    OnSaved(created);
                }
                else
                {
                    _log.LogWarning($"Counter slice can not be created");
                }
            }
        }
    }
}
