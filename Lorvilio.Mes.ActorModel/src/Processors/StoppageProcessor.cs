/*
 * Feeds stoppage, unit status and pulse-counter reset readings to the stoppage and counter status
 * state services, and relays the stoppage service's events as PublishStateChangeToBroker
 * notifications. The constructor subscribes four handlers and Dispose removes them, so an instance
 * should be disposed when no longer used to release the service's references to it. Each handler
 * wraps the event's DTO with a topic, and slice events also request a counter snapshot tagged with
 * a short code. ProcessAsync handles stoppages before counter resets for the same batch.
 */
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Processors;

public class StoppageProcessor : IDisposable
{
    private ILogger              _log;

    private StoppageStateService _stoppageStateService;

    private CounterStatusStateService _counterStatusStateService;

    public event PublishStateChangeToBrokerEventHandler? PublishStateChangeToBroker;

        
    public StoppageProcessor(StoppageStateService stoppageStateService, 
                             CounterStatusStateService counterStatusStateService,
                             ILogger<StoppageProcessor>  log)
    {
        _log                   = log;
        _stoppageStateService  = stoppageStateService;
        _stoppageStateService.SliceEnded += _stoppageStateService_OnSliceEnded;
        _stoppageStateService.SliceStarted += _stoppageStateService_OnSliceStarted;
        _stoppageStateService.StoppageStarted += _stoppageStateService_OnStoppageStarted;
        _stoppageStateService.StoppageEnded += _stoppageStateService_OnStoppageEnded;

        _counterStatusStateService = counterStatusStateService;
    }

    /// <summary>
    /// Stoppage start and end share the Stoppage topic and request no counter snapshot.
    /// </summary>
    private void _stoppageStateService_OnStoppageEnded(object? sender, MesStoppageDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data  = e,
                    Topic = MqPublisherConsts.Topics.Stoppage
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    private void _stoppageStateService_OnStoppageStarted(object? sender, MesStoppageDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data  = e,
                    Topic = MqPublisherConsts.Topics.Stoppage
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    /// <summary>
    /// Slice start and end both ask the listener to take a counter snapshot; only the
    /// TakeCounterSnapshotTriggeredBy code differs between them.
    /// </summary>
    private void _stoppageStateService_OnSliceStarted(object? sender, MesStoppageSliceDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data                           = e,
                    Topic                          = MqPublisherConsts.Topics.StoppageSlice,
                    TakeCounterSnapshot            = true,
                    TakeCounterSnapshotTriggeredBy = "SSS"
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    private void _stoppageStateService_OnSliceEnded(object? sender, MesStoppageSliceDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data                           = e,
                    Topic                          = MqPublisherConsts.Topics.StoppageSlice,
                    TakeCounterSnapshot            = true,
                    TakeCounterSnapshotTriggeredBy = "SSE"
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    /// <summary>
    /// The order is fixed: all stoppage readings of the batch are handled before any pulse counter
    /// reset from it.
    /// </summary>
    public async Task ProcessAsync(List<ReadingPayload> readings)
    {
        await ProcessStoppagesAsync(readings);
        await ProcessPulseCounterResetsAsync(readings);
    }

    /// <summary>
    /// Forwards straight to the stoppage state service and returns its result unchanged.
    /// </summary>
    public async Task<bool> ProcessUndefinedStoppage(
        bool             start,
        Guid             tenantId,
        Guid             instanceId,
        Guid             unitUid,
        DateTimeOffset   receivedOn)
    {
        return await _stoppageStateService.ProcessUndefinedStoppageAsync(start, tenantId, instanceId, unitUid, receivedOn);
    }

    public async Task ProcessStoppagesAsync(List<ReadingPayload> readings)
    {
        // Readings are taken by receive time; when a unit status and a stoppage share a timestamp,
        // the unit status (order 0) goes first. The query is lazy and runs inside the foreach.
        var measurements = readings.Where(r => r.IsStoppage() || r.IsUnitStatus()) 
                                   .Select(r => new { Reading = r, Order = r.IsUnitStatus() ? 0 : 1 })
                                   .OrderBy(x => x.Reading.ReceivedOnUtc)
                                   .ThenBy(x => x.Order);

        foreach (var d in measurements)
        {
            var reading = d.Reading; 
            // Readings without a value are skipped; an exception from one reading is logged and
            // the loop moves on to the next.
            if (reading?.Value != null)
            {
                try
                {
                    // If both checks hold for one reading, the end is processed before the start.
                    if (reading.IsSignalEnded())
                    {
                        await _stoppageStateService.ProcessStoppageEndAsync(reading);
                    }

                    if (reading.IsSignalStarted())
                    {
                        await _stoppageStateService.ProcessStoppageStartAsync(reading);
                    }
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Can not process MES stoppage");
                }
            }
        }
    }

    private async Task ProcessPulseCounterResetsAsync(List<ReadingPayload> readings)
    {
        // Only resets whose extra props carry a valid reset pulse counter UID are kept; a reading
        // with no extra props counts as invalid.
        var measurements =
            readings.Where(x => x.IsPulseCounterReset() && (x.ReadingDefExtraProps?.HasValidResetPulseCounterUid ?? false))
                    .OrderBy(x => x.ReceivedOnUtc)
                    .ToList();

        if (measurements.Count <= 0)
        {
            return;
        }

        try
        {
            // The whole ordered batch is passed in one call, and one logged exception covers the
            // entire batch.
            await _counterStatusStateService.ResetPulseCounters(measurements);
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Can not process MES pulse counter reset signal");
        }
    }

    public void Dispose()
    {
        _stoppageStateService.SliceEnded -= _stoppageStateService_OnSliceEnded;
        _stoppageStateService.SliceStarted -= _stoppageStateService_OnSliceStarted;
        _stoppageStateService.StoppageStarted -= _stoppageStateService_OnStoppageStarted;
        _stoppageStateService.StoppageEnded -= _stoppageStateService_OnStoppageEnded;
    }
}
