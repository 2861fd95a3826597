/*
 * Keeps a stored status for each counter reading, fed by batches of reading payloads. SaveAllAsync
 * filters a batch and passes each counter to SaveAsync. SaveAsync loads the existing status or
 * builds a new one, applies the reading and writes it back through the data store. Pulse counters
 * add up each nonzero value, while other counters take the latest value. ResetPulseCounters and
 * ResetPulseCounter handle reset readings that name one or more pulse counter definitions, moving
 * each current value into PrevValue and setting it to zero.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Constants;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.Core
{
    public class CounterStatusStateService
    {
        private readonly ILogger<CounterStatusStateService> _logger;
        protected readonly ICounterStatusDataStore _store;
        protected readonly IMapper _mapper; 

        public CounterStatusStateService(
            ILogger<CounterStatusStateService> logger, 
            ICounterStatusDataStore store)
        {
            _logger = logger;
            _store = store;
            // The mapper comes from the shared MapperProvider instance, not from the constructor.
            _mapper = MapperProvider.Instance.Mapper;
        }


        public async Task<List<MesCounterStatusDto>> SaveAllAsync(
            List<ReadingPayload> readings, 
            CancellationToken cancellationToken = default)
        {
            List<MesCounterStatusDto> result = new();

            var counters = readings.FilterCounters();

            foreach (var reading in counters)
            {
                // Cancellation is checked only between readings, and the statuses saved so far are
                // still returned.
                if (cancellationToken.IsCancellationRequested)
                    break;

                try
                {
                    var res = await SaveAsync(reading, cancellationToken);
                    if (res != null)
                    {
                        result.Add(res);
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including one thrown inside the store calls, is logged and
                    // the loop moves on, so one bad reading doesn't stop the batch.
                    _logger.LogError(e, "Can not store counter status");

                }
            }

            return result;
        }


        public async Task<MesCounterStatusDto?> SaveAsync(
            ReadingPayload reading,
            CancellationToken cancellationToken = default)
        {
            // A reading that is not a counter returns null, which SaveAllAsync leaves out of its
            // result.
            if (!reading.IsAnyCounter())
                return null;

            var utcNow = NwTimeService.UtcNow;

            var isPulseCounter = reading.IsPulseCounter();

            // This lookup key is built from the reading's own identity fields and pulse flag. Id
            // is left null.
            var get = new MesCounterStatusGetDto()
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = reading.ReadingDefUid,
                Id = null,
                Index = reading.Index,
                IsPulse = isPulseCounter,
            };

            MesCounterStatusCreateOrUpdateDto payload;
            var status = await _store.GetAsync(get, cancellationToken);
            if (status != null)
            {
                payload = _mapper.Map<MesCounterStatusDto, MesCounterStatusCreateOrUpdateDto>(status);
            }
            else
            {
                // A counter with no stored status starts here with Sync true and Purge false, and
                // the value logic below then applies the reading to it.
                payload = new MesCounterStatusCreateOrUpdateDto()
                {
                    TenantId = reading.TenantId,
                    InstanceId = reading.InstanceId,
                    UnitUid = reading.UnitUid,
                    ReadingDefUid = reading.ReadingDefUid,
                    MeasureUnit = reading.MeasurementUnit,
                    Index = reading.Index,
                    IsPulse = isPulseCounter,
                    Sync = true,
                    SignalType =  reading.ReadingDefExtraProps.SignalType,
                    Purge = false,
                    ExcludeFromOee = reading.ReadingDefExtraProps.ExcludeFromOee,
                };
            }

            // A missing value counts as 0. For a pulse counter that means nothing is added. For
            // any other counter it sets the current value to 0 if the stored value differs.
            var value = reading.Value == null
                ? 0
                : (double)reading.Value;

            // For example, with a stored value of 40 and a reading of 5, a pulse counter becomes
            // 45 and any other counter becomes 5. If neither branch applies, only UpdatedOn
            // changes, and Sync and Purge keep their stored values.
            if (isPulseCounter && value != 0)
            {
                payload.CurrentValue += value;
                payload.Sync = true;
                payload.Purge = false;
                payload.UpdatedOn = utcNow;
            }
            else if (!isPulseCounter && payload.CurrentValue != value)
            {
                payload.CurrentValue = value;
                payload.Sync = true;
                payload.Purge = false;
                payload.UpdatedOn = utcNow;
            }
            else
            {
                payload.UpdatedOn = utcNow;
            }

            return await _store.CreateOrUpdateAsync(payload, cancellationToken);
        }



        #region reset pulse counters

        /// <summary>
        /// Save pulse counter reset events
        /// </summary>
        public async Task<List<MesCounterStatusDto>> ResetPulseCounters(
            List<ReadingPayload> pulseCounterResetReadings, 
            CancellationToken cancellationToken = default)
        {
            List<MesCounterStatusDto> result = new();

            foreach (var reading in pulseCounterResetReadings)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                try
                {
                    var res = await ResetPulseCounter(reading, cancellationToken);
                    // A null or empty reset result adds nothing.
                    if (res?.Count > 0)
                    {
                        result.AddRange(res);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Can not reset pulse counter status");
                }
            }

            return result;
        }


        /// <summary>
        /// Save pulse counter reset event.
        /// Reset can support reset of one or more pulse counters.
        /// </summary>
        public async Task<List<MesCounterStatusDto>?> ResetPulseCounter(
            ReadingPayload reading, 
            CancellationToken cancellationToken = default)
        {
            // A reading that is not a pulse counter reset returns null.
            if (!reading.IsPulseCounterReset())
                return null;

            // Empty Guids are dropped. A missing extra-props object or uid list gives null, which
            // the next check turns into a null return.
            var resetUids = reading?
                .ReadingDefExtraProps?
                .ResetPulseCounterUids?
                .Where(x => x != Guid.Empty)
                .ToList();

            if (resetUids == null || resetUids.Count <= 0)
                return null;
            
            var result = new List<MesCounterStatusDto>();

            foreach (var uid in resetUids)
            {
                try
                {
                    // The key takes each listed uid as the definition uid but takes tenant,
                    // instance, unit and index from the reset reading, so a target counter is
                    // found only if it shares these fields with the reset reading.
                    var get = new MesCounterStatusGetDto()
                    {
                        TenantId = reading!.TenantId,
                        InstanceId = reading.InstanceId,
                        UnitUid = reading.UnitUid,
                        ReadingDefUid = uid,
                        Id = null,
                        Index = reading.Index,
                        IsPulse = true,
                    };

                    var status = await _store.GetAsync(get, cancellationToken);
                    // A counter with no stored status is skipped, not created.
                    if (status == null)
                        continue;

                    var payload = _mapper.Map<MesCounterStatusCreateOrUpdateDto>(status);

                    var utcNow = NwTimeService.UtcNow;

                    // For example, a current value of 120 becomes PrevValue 120 and CurrentValue
                    // 0, with UpdatedOn and ResetOn set to the same instant. Sync and Purge are
                    // not touched here.
                    payload.PrevValue = payload.CurrentValue;
                    payload.CurrentValue = 0;
                    payload.UpdatedOn = utcNow;
                    payload.ResetOn = utcNow;
                    payload.SignalType = SignalTypes.TriggerValue;

                    var r = await _store.CreateOrUpdateAsync(payload, cancellationToken);
                    // A uid listed twice is written twice, but only the first returned status is
                    // kept.
                    if (!result.Any(x => x.ReadingDefUid == uid))
                    {
                        result.Add(r);
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged for that uid alone, and the remaining uids are still
                    // reset.
                    _logger.LogError(e, $"Can not reset pulse counter for reading definition uid '{uid}'");
                }
            }

            return result;
        }

        #endregion
    }
}
