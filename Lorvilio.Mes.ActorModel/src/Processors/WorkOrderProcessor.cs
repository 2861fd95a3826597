/*
 * Feeds work order number, stock order number and stock cycle readings to the work order state
 * service, and relays the service's Started and Finished events as PublishStateChangeToBroker
 * notifications on the WorkOrder topic. Only a finished order asks for a counter snapshot.
 * ProcessAsync handles order number signals and can pair a stock signal with a matching cycle
 * signal from a separate list, while ProcessStockCycles sends cycle signals on their own. Handlers
 * are subscribed in the constructor and removed in Dispose.
 */
using Akka.Actor;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Processors;

public class WorkOrderProcessor : IDisposable
{
    private ActorSystem? _sys;

    private ILogger _log;

    private WorkOrderStateService _workOrderStateService;

    public event PublishStateChangeToBrokerEventHandler? PublishStateChangeToBroker;
    
    public WorkOrderProcessor(WorkOrderStateService workOrderStateService, ILogger<WorkOrderProcessor> log)
    {
        _log                  = log;
        _workOrderStateService = workOrderStateService;
        _workOrderStateService.Started += _workOrderStateService_OnOrderStarted;
        _workOrderStateService.Finished += _workOrderStateService_OnOrderFinished;
    }

    private void _workOrderStateService_OnOrderStarted(object? sender, MesWorkOrderDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data  = e,
                    Topic = MqPublisherConsts.Topics.WorkOrder
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    /// <summary>
    /// Finishing an order, unlike starting one, requests a counter snapshot tagged with a short
    /// trigger code.
    /// </summary>
    private void _workOrderStateService_OnOrderFinished(object? sender, MesWorkOrderDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data                           = e,
                    Topic                          = MqPublisherConsts.Topics.WorkOrder,
                    TakeCounterSnapshot            = true,
                    TakeCounterSnapshotTriggeredBy = "WOE"
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    /// <summary>
    /// isUnitOn is passed unchanged to every ProcessOrderSignal call; initialCycleSignals may be
    /// null, in which case no cycle signal is paired.
    /// </summary>
    public async Task ProcessAsync(List<ReadingPayload> readings, bool isUnitOn, List<ReadingPayload> initialCycleSignals = null)
    {
        // Sorted by receive time; at equal times a stock signal (order 0) goes before a work order
        // signal.
        var measurements = readings.Where(x => x.IsWorkOrderNoSignal() || x.IsStockNoSignal())
                                   .Select(r => new { Reading = r, Order = r.IsStockNoSignal() ? 0 : 1 })
                                   .OrderBy(x => x.Reading.ReceivedOnUtc)
                                   .ThenBy(x => x.Order)
                                   .ToList();
        
        if (measurements.Count <= 0)
        {
            return;
        }

        foreach (var d in measurements)
        {
            var reading = d.Reading;

            var isStock = reading.IsStockNoSignal();
            
            if (reading.IsWorkOrderNoSignal() || isStock)
            {
                ReadingPayload? cro = null;
                if (reading.IsStockNoSignal())
                {
                    // Picks the first stock cycle signal whose CycleStockReadingDefUid matches
                    // this reading's ReadingDefUid; with no match, cro stays null. Work order
                    // signals never get one.
                    cro = initialCycleSignals?.Where(x => x.IsStockCycleSignal() && x.ReadingDefExtraProps?.CycleStockReadingDefUid == reading.ReadingDefUid).FirstOrDefault();
                }

                // An exception from one signal is logged and the loop continues with the next.
                try
                {
                    await _workOrderStateService.ProcessOrderSignal(reading, isUnitOn,  cro);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Can not process MES Work/Stock Order No signal");
                }
            }
        }
    }

    public async Task ProcessStockCycles(List<ReadingPayload> readings)
    {
        // Each stock cycle reading is sent on its own in receive-time order, with failures logged
        // per reading.
        var measurements = readings.Where(x => x.IsStockCycleSignal())
                                   .OrderBy(x => x.ReceivedOnUtc)
                                   .ToList();
        
        if (measurements.Count <= 0)
        {
            return;
        }

        foreach (var reading in measurements)
        {
            try
            {
                await _workOrderStateService.ProcessStockCycle(reading);
            }
            catch (Exception e)
            {
                _log.LogError(e, "Can not process correlated signal for MES Work/Stock Order No signal");
            }
        }
    }

    public void Dispose()
    {
        _workOrderStateService.Started -= _workOrderStateService_OnOrderStarted;
        _workOrderStateService.Finished -= _workOrderStateService_OnOrderFinished;
    }
}
