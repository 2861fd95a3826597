/*
 * Feeds test production readings to the test production state service and relays its start and end
 * events as PublishStateChangeToBroker notifications on the TestProduction topic. Both
 * notifications request a counter snapshot, each tagged with a different short code. Handlers are
 * subscribed in the constructor and removed in Dispose.
 */
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Processors;

public class TestProductionProcessor : IDisposable
{
    private readonly ILogger                 _log;
    private readonly TestProductionStateService _stateService;

    /// <summary>
    /// Raised synchronously from the handlers; with no subscriber, the notification is dropped.
    /// </summary>
    public event PublishStateChangeToBrokerEventHandler? PublishStateChangeToBroker;

    public TestProductionProcessor(TestProductionStateService stateService, ILogger<TestProductionProcessor> log)
    {
        _log          = log;
        _stateService = stateService;
        _stateService.TestProductionSignalStarted += _stateService_OnTestProductionSignalStarted;
        _stateService.TestProductionSignalEnded += _stateService_OnTestProductionSignalEnded;

    }

    /// <summary>
    /// Start and end differ only in the snapshot trigger code passed to the listener.
    /// </summary>
    private void _stateService_OnTestProductionSignalStarted(object? sender, MesTestProductionDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data                           = e,
                    Topic                          = MqPublisherConsts.Topics.TestProduction,
                    TakeCounterSnapshot            = true,
                    TakeCounterSnapshotTriggeredBy = "TPS"
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    private void _stateService_OnTestProductionSignalEnded(object? sender, MesTestProductionDto e)
    {
        var a = new PublishStateChangeToBrokerEventArgs
                {
                    Data                           = e,
                    Topic                          = MqPublisherConsts.Topics.TestProduction,
                    TakeCounterSnapshot            = true,
                    TakeCounterSnapshotTriggeredBy = "TPE"
                };
        PublishStateChangeToBroker?.Invoke(this, a);
    }

    /// <summary>
    /// Readings are handled one by one in receive-time order; those with a null value are skipped,
    /// and an exception from one is logged without stopping the rest.
    /// </summary>
    public async Task  Process(List<ReadingPayload> readings)
    {
        var measurements = readings.Where(r => r.IsTestProd())
                                   .OrderBy(x => x.ReceivedOnUtc);

        foreach (var testProd in measurements)
        {
            if (testProd?.Value != null && testProd.IsTestProd())
            {
                try
                {
                    // End runs before start, so when both checks hold for one reading the state
                    // service sees the end first.
                    if (testProd.IsSignalEnded())
                    {
                        await _stateService.ProcessSignalEnd(testProd);
                    }

                    if (testProd.IsSignalStarted())
                    {
                        await _stateService.ProcessSignalStart(testProd);
                    }
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Can not process MES alert signal");
                }
            }
        }
    }

    /// <summary>
    /// Removes the two handlers added in the constructor so the state service no longer holds this
    /// instance.
    /// </summary>
    public void Dispose()
    {
        _stateService.TestProductionSignalStarted -= _stateService_OnTestProductionSignalStarted;
        _stateService.TestProductionSignalEnded -= _stateService_OnTestProductionSignalEnded;
    }
}
