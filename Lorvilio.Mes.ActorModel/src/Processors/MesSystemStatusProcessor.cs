/*
 * Relays stoppage and work-order events as broker publish requests, and passes heartbeat, start
 * and force-end calls through to the state services. A stoppage end goes to the Stoppage topic, a
 * stoppage-slice end goes to StoppageSlice, and both work-order starts and finishes go to
 * WorkOrder. A slice end and an order finish also request a counter snapshot, tagged "SSE" and
 * "WOE" respectively. The four handlers are attached in the constructor and detached in Dispose,
 * so they only run while the instance is alive.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.ActorModel.Processors
{
    public class MesSystemStatusProcessor : IDisposable
    {

        private readonly ILogger _log;
        private readonly StoppageStateService _stoppageStateService;
        private readonly WorkOrderStateService _workOrderStateService;
        private readonly MesSystemStatusStateService _mesStateService;
        /// <summary>
        /// Carries the DTO, its topic and an optional counter-snapshot request; with no subscriber
        /// attached, the events are dropped.
        /// </summary>
        public event PublishStateChangeToBrokerEventHandler PublishStateChangeToBroker;

        public MesSystemStatusProcessor(
                StoppageStateService stoppageStateService,
                WorkOrderStateService workOrderStateService,
                MesSystemStatusStateService mesStateService,
                ILogger<MesSystemStatusProcessor> log)
        {
            _log = log;
            _stoppageStateService = stoppageStateService;
            _stoppageStateService.SliceEnded += _stoppageStateService_OnSliceEnded; ;
            _stoppageStateService.StoppageEnded += _stoppageStateService_OnStoppageEnded; ;
            _workOrderStateService = workOrderStateService;
            _mesStateService = mesStateService;
            _workOrderStateService.Started += _workOrderStateService_OnOrderStarted;
            _workOrderStateService.Finished += _workOrderStateService_OnOrderFinished;
        }

        private void _stoppageStateService_OnStoppageEnded(object sender, MesStoppageDto e)
        {
            var topic = MqPublisherConsts.Topics.Stoppage;
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e, Topic = topic,
            };
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        /// <summary>
        /// A slice end requests a counter snapshot, but the overall stoppage end does not, so
        /// snapshots follow slice boundaries.
        /// </summary>
        private void _stoppageStateService_OnSliceEnded(object sender, MesStoppageSliceDto e)
        {
            var topic = MqPublisherConsts.Topics.StoppageSlice;
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e, Topic = topic,
              TakeCounterSnapshot = true, TakeCounterSnapshotTriggeredBy = "SSE",
            };
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        private void _workOrderStateService_OnOrderStarted(object sender, MesWorkOrderDto e)
        {
            var topic = MqPublisherConsts.Topics.WorkOrder;
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e, Topic = topic,
            };
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        /// <summary>
        /// Shares the WorkOrder topic with order start; only a finish sets TakeCounterSnapshot,
        /// tagged "WOE".
        /// </summary>
        private void _workOrderStateService_OnOrderFinished(object sender, MesWorkOrderDto e)
        {
            var topic = MqPublisherConsts.Topics.WorkOrder;
            var args = new PublishStateChangeToBrokerEventArgs {
              Data = e, Topic = topic,
              TakeCounterSnapshot = true, TakeCounterSnapshotTriggeredBy = "WOE",
            };
            PublishStateChangeToBroker?.Invoke(this, args);
        }

        /// <summary>
        /// The heartbeat, start and force-end methods hold no logic of their own; each awaits a
        /// single state-service call, so any exception reaches the caller.
        /// </summary>
        public async Task HeartbeatAsync(Guid tenantId, Guid instanceId)
        {
            await _mesStateService.HeartbeatAsync(tenantId, instanceId);
        }

        public async Task PerformStartAsync(Guid tenantId, Guid instanceId)
        {
            await _mesStateService.PerformStartAsync(tenantId, instanceId);
        }

        public async Task ForceEndUnfinishedItems(Guid tenantId, Guid instanceId)
        {
            // Only the stoppage service is asked to force-end here, and its third argument is
            // passed as null.
            await _stoppageStateService.ForceEndAsync(tenantId, instanceId, null);
        }

        /// <summary>
        /// Removes all four handlers added in the constructor. The injected services themselves are
        /// not disposed here.
        /// </summary>
        public void Dispose()
        {
            _stoppageStateService.SliceEnded -= _stoppageStateService_OnSliceEnded;
            _stoppageStateService.StoppageEnded -= _stoppageStateService_OnStoppageEnded;
            _workOrderStateService.Started -= _workOrderStateService_OnOrderStarted;
            _workOrderStateService.Finished -= _workOrderStateService_OnOrderFinished;
        }

    }
}
