/*
 * Turns alert readings into calls on an AlertStateService and relays that service's events as
 * broker publish requests. The constructor subscribes to three service events and Dispose removes
 * those subscriptions, so an instance keeps forwarding until it is disposed. ProcessAsync handles
 * the signal readings first and the alert-array readings second, each group in ReceivedOnUtc
 * order. If one reading fails, the error is logged and the loop moves on to the next reading.
 * Processed alerts go to the Alert topic, while signal starts and signal ends both go to the
 * AlertSignal topic.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.ActorModel.Processors
{
    public class AlertProcessor : IDisposable
    {

        private readonly ILogger _log;
        private readonly AlertStateService _alertStateService;

        /// <summary>
        /// Carries the alert DTO and its target topic; with no subscriber attached, the relayed
        /// service events are dropped.
        /// </summary>
        public event PublishStateChangeToBrokerEventHandler PublishStateChangeToBroker;

        public AlertProcessor(AlertStateService alertStateService, ILogger<AlertProcessor> log)
        {
            _log = log;
            _alertStateService = alertStateService;
            _alertStateService.AlertProcessed += _alertStateService_OnAlertProcessed;
            _alertStateService.AlertSignalStarted += _alertStateService_OnAlertSignalStarted; ;
            _alertStateService.AlertSignalEnded += _alertStateService_OnAlertSignalEnded; ;
        }

        private void _alertStateService_OnAlertProcessed(object sender, MesAlertDto e)
        {
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e,
              Topic = MqPublisherConsts.Topics.Alert,
            };
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        private void _alertStateService_OnAlertSignalStarted(object sender, MesAlertDto e)
        {
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e,
              Topic = MqPublisherConsts.Topics.AlertSignal,
            };
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        /// <summary>
        /// Uses the same AlertSignal topic as a start, so a listener can tell a start from an end
        /// only by the DTO itself.
        /// </summary>
        private void _alertStateService_OnAlertSignalEnded(object sender, MesAlertDto e)
        {
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e,
              Topic = MqPublisherConsts.Topics.AlertSignal,
            }; 
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        public async Task ProcessAsync(List<ReadingPayload> readings, bool isUnitOn)
        { 
            // first process signals
            await ProcessAlertSignal(readings, isUnitOn);
            // then process alert array value
            await ProcessAlertArray(readings, isUnitOn);
        }

        private async Task ProcessAlertSignal(List<ReadingPayload> readings, bool isUnitOn)
        {
          // Sorting by ReceivedOnUtc lets the state service see signals in arrival order; e.g. a
          // start received at t=1 is applied before an end received at t=2.
          var alerts = readings.Where(r => (r.IsAlertSignal())).OrderBy(x => x.ReceivedOnUtc);
          foreach (var alert in alerts) {
            if (alert?.Value != null && alert.IsAlertSignal()) {
              try {
                // The end is checked before the start, so a reading that reports both closes the
                // current signal first and then opens a new one.
                if (alert.IsSignalEnded())
                  await _alertStateService.ProcessAlertSignalEnd(alert, isUnitOn);
                if (alert.IsSignalStarted())
                  await _alertStateService.ProcessAlertSignalStart(alert, isUnitOn);
              } catch (Exception ex) {
                _log.LogError(ex, "Can not process MES alert signal");
              }
            }
          }
        }

        private async Task ProcessAlertArray(List<ReadingPayload> readings, bool isUnitOn)
        {
          var alerts = readings.Where(r => (r.IsAlertArray())).OrderBy(x => x.ReceivedOnUtc);
          foreach (var alert in alerts) {
            if (alert.Value != null) {
              try {
                await _alertStateService.ProcessAlert(alert, isUnitOn);
              } catch (Exception ex) {
                _log.LogError(ex, "Can not process MES alert signal");
              }
            }
          }
        }

        /// <summary>
        /// Detaches exactly the handlers added in the constructor. The state service is injected,
        /// so it is left for its owner to dispose.
        /// </summary>
        public void Dispose()
        {
            _alertStateService.AlertProcessed -= _alertStateService_OnAlertProcessed;
            _alertStateService.AlertSignalStarted -= _alertStateService_OnAlertSignalStarted;
            _alertStateService.AlertSignalEnded -= _alertStateService_OnAlertSignalEnded;
        }
    }
}
