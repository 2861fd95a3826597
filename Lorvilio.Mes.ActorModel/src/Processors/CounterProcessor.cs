/*
 * Routes counter readings to two state services. Readings that match IsAnyCounter are saved
 * through CounterStatusStateService, and readings that match IsLongCycleCounter are saved as
 * slices through ICounterSliceStateService. Each saved slice is relayed through
 * PublishStateChangeToBroker on the CounterSlice topic. That handler is attached in the
 * constructor and removed in Dispose. Each of the two steps logs and swallows its own exceptions,
 * so a failure in the status save does not stop the slice save.
 */
using Akka.Actor;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.ActorModel.Processors
{
    public class CounterProcessor : IDisposable
    {

        private ActorSystem _sys;
        private readonly ILogger _log;
        private readonly CounterStatusStateService _statusService;
        private readonly ICounterSliceStateService _counterSliceStateService;

        public event PublishStateChangeToBrokerEventHandler PublishStateChangeToBroker;

        public CounterProcessor(
          CounterStatusStateService statusService,
          ICounterSliceStateService counterSliceStateService,
          ILogger<CounterProcessor> log)
        {
            _log = log;
            _statusService = statusService;
            _counterSliceStateService = counterSliceStateService;
            _counterSliceStateService.Saved += _counterSliceStateService_OnSliceSaved;
        }
        
        private void _counterSliceStateService_OnSliceSaved(object sender, MesCounterSliceDto e)
        {
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e,
              Topic = MqPublisherConsts.Topics.CounterSlice,
            }; 
            // With no subscriber attached, the slice-saved notification goes nowhere.
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        public async Task ProcessAsync(List<ReadingPayload> readings, bool isUnitOn)
        {
            await ProcessCountersAsync(readings);
            await ProcessLongCycleCountersAsync(readings, isUnitOn);
        }

        private async Task ProcessCountersAsync(List<ReadingPayload> readings)
        {
          try {
            var counters = readings.Where(r => (r.IsAnyCounter()))
                .OrderBy(x => x.ReceivedOnUtc).ToList();
            // Skips the status service entirely when no reading is a counter.
            if(counters.Count <= 0) return;
            await _statusService.SaveAllAsync(counters);
          } catch(Exception e) {
            _log.LogError(e, "Can not process MES counters");
          }
        }

        private async Task ProcessLongCycleCountersAsync(List<ReadingPayload> readings, bool isUnitOn)
        {
          var counters = readings.Where(x => (x.IsLongCycleCounter()))
              .OrderBy(x => x.ReceivedOnUtc).ToList();
          // Returns before the try when no long-cycle counter is present, so the slice service is
          // only called with a non-empty list.
          if(counters.Count <= 0) return;
          try {
            // Slices are stamped with the current time from NwTimeService rather than the
            // readings' own times; "LCC" and the unit on/off flag are passed along to the slice
            // service.
            await _counterSliceStateService.SaveSlicesAsync(counters, NwTimeService.UtcNow, "LCC", isUnitOn);
          } catch(Exception e) {
            _log.LogError(e, "Can not process one or more MES persisted counters");
          }
        }

        /// <summary>
        /// Unhooks the slice-saved handler so the injected slice service stops calling into this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            _counterSliceStateService.Saved -= _counterSliceStateService_OnSliceSaved;
        }

    }
}
