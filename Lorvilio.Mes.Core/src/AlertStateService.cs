/*
 * Turns reading payloads into alert records through the alert data store and announces each
 * successful change through one of three events. Alert signals are handled in two steps:
 * ProcessAlertSignalStart creates a record only when none exists yet for the tenant, instance,
 * unit, reading definition and index, and ProcessAlertSignalEnd later finds that same record,
 * closes it and saves it. Alert arrays are stored in one step by ProcessAlert. Each method returns
 * false without raising an event when the payload is of the wrong kind, a lookup breaks its rule,
 * or the store returns null.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Core
{
    public class AlertStateService
    {
        private readonly ILogger<AlertStateService> _log;
        private readonly IAlertDataStore _store;
        private readonly IMapper _mapper;

        /// <summary>
        /// Handlers run synchronously inside the awaiting Process method, after the store call has
        /// succeeded. A handler that throws makes that method's task fail.
        /// </summary>
        public event EventHandler<MesAlertDto> AlertSignalStarted;
        public event EventHandler<MesAlertDto> AlertSignalEnded;
        public event EventHandler<MesAlertDto> AlertProcessed;

        public AlertStateService(IAlertDataStore store, 
                            ILogger<AlertStateService> log)
        {
            _log = log;
            _store = store;
            _mapper = MapperProvider.Instance.Mapper;;
        }

        public async Task<bool> ProcessAlertSignalStart(ReadingPayload reading, bool? isUnitOn, CancellationToken cancellationToken = default)
        {   
            // If the payload is not an alert signal, exit
            if (!reading.IsAlertSignal())
            {
                return false;
            }

            // ProcessAlertSignalEnd builds the same five identifying fields. A start reading and
            // an end reading are paired only when they agree on all five.
            var request = new MesAlertGetSignalStartDto() 
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = reading.ReadingDefUid,
                Index = reading.Index,
            };

            // If there is already a record for this signal start, exit
            var existingSignalStart = await _store.GetSignalStartAsync(request, cancellationToken);
            // A second start for a signal that is still on record is refused. This method
            // therefore never adds another start record for the same key.
            if (existingSignalStart != null)
            {
                _log.LogWarning($"Duplicate alert start signal. {nameof(reading.ReadingDefUid)}='{reading.ReadingDefUid}'. Skip alert start signal processing");
                return false;
            }

            // Process alert signal start
            var alert = await _store.CreateSignalAsync(reading, isUnitOn, cancellationToken);
            if (alert == null)
            {
                _log.LogWarning($"Alert signal record can not be created. {nameof(reading.ReadingDefUid)}='{reading.ReadingDefUid}'");
                return false;
            }

            AlertSignalStarted?.Invoke(this, alert);
            return true;
        }

        public async Task<bool> ProcessAlertSignalEnd(ReadingPayload reading, bool? isUnitOn, CancellationToken cancellationToken = default)
        {   
            // If the payload is not an alert signal, exit
            if (!reading.IsAlertSignal())
            {
                return false;
            }

            var request = new MesAlertGetSignalStartDto() 
            {
                TenantId = reading.TenantId,
                InstanceId = reading.InstanceId,
                UnitUid = reading.UnitUid,
                ReadingDefUid = reading.ReadingDefUid,
                Index = reading.Index,
            };

            // If there is no record for this signal start, exit
            var alert = await _store.GetSignalStartAsync(request, cancellationToken);
            if (alert == null)
            {
                _log.LogWarning($"Alert signal does not have start record. {nameof(reading.ReadingDefUid)}='{reading.ReadingDefUid}'. Skip alert end signal processing");
                return false;
            }

            // If signal end occurs before the signal start
            var ts = reading.ReceivedOnUtc;
            // Equal times pass and give a zero duration. Only an end stamped earlier than the
            // start is rejected.
            if (alert.StartedOnUtc > ts)
            {
                _log.LogWarning($"Out of order alert end signal. {nameof(reading.ReadingDefUid)}='{alert.ReadingDefUid}'. Skip alert end signal processing");
                return false;
            }

            // Update the record and calc duration
            alert.EndedOnUtc = ts;
            // The duration comes from the payload's receive time, not the current clock. For
            // example, a start at 10:00:00.000 and an end received at 10:00:02.500 give 2500.
            alert.DurationMilliseconds = (alert.EndedOnUtc.Value - alert.StartedOnUtc).TotalMilliseconds;
            alert.IsUnitOn = isUnitOn;
            // The value is stored as text, or as null when the reading has no value.
            alert.Value = reading.Value?.ToString();

            var updatedAlert = await _store.UpdateAsync(alert, cancellationToken);
            if (updatedAlert == null)
            {
                _log.LogWarning($"Alert signal record can not be updated. {nameof(reading.ReadingDefUid)}='{alert.ReadingDefUid}'");
                return false;
            }

            // Handlers receive the object that was changed and passed to UpdateAsync, not the
            // instance the store returned.
            AlertSignalEnded?.Invoke(this, alert);
            return true;
        }

        public async Task<bool> ProcessAlert(ReadingPayload reading, bool? isUnitOn, CancellationToken cancellationToken = default)
        {
            // Payloads whose value text is null, empty or only whitespace are ignored and never
            // reach the store.
            if (!reading.IsAlertArray() || string.IsNullOrWhiteSpace(reading.Value?.ToString()))
            {
                return false;
            }

            // Unlike a signal start, there is no lookup for an existing record first. Each
            // qualifying call asks the store for a new record.
            var alert = await _store.CreateAlertAsync(reading, isUnitOn, cancellationToken);
            if (alert == null)
            {
                _log.LogWarning($"Alert array record can not be created. {nameof(reading.ReadingDefUid)}='{reading.ReadingDefUid}', {nameof(reading.Index)}={reading.Index}");
                return false;
            }

            AlertProcessed?.Invoke(this, alert);
            return true;
        }
    }
}
