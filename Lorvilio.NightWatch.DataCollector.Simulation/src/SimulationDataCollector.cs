/*
 * Produces simulated values instead of reading devices. ReadDeviceAsync calls Generate, which
 * makes one value per reading with a generator cached by reading Uid; GetOptions picks that
 * generator's options the first time it is built. GetInterval sets the pace. In a stress-test
 * config, CollectInBackground also schedules StopBackgroundCollection after
 * StressTestDurationInSeconds.
 */
using System.Collections.Concurrent;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Simulation;
using Lorvilio.NightWatch.Models.Simulation.Generators;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.DataCollector.Simulation;

/// <summary>
/// Generates the readings of the config instead of reading devices, every
/// SimulationDataGenerationIntervalInSeconds; a stress-test config (PrepareForStressTest) every
/// StressTestSimulationIntervalMs for StressTestDurationInSeconds. Each reading keeps one
/// generator, built from the device's enabled simulation options of the same name and data
/// type, else from the reading definition's own options.
/// </summary>
public class SimulationDataCollector : DataCollectorBase
{
    /// <summary>
    /// Keyed by the reading definition Uid only, so devices that share a definition share one
    /// generator. Its options stay as they were at creation.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, (NwGeneratorBase Generator, NwGeneratorOptionsBase Options)> _generators = new();

    public SimulationDataCollector(DataCollectorConfig config, INightWatchLogger logger) : base(config, logger)
    {
    }

    protected override bool IsSimulation => true;

    /// <summary>
    /// Math.Max sets a floor of 1, so a zero or negative setting gives 1 ms in a stress test and 1
    /// s otherwise.
    /// </summary>
    protected override TimeSpan GetInterval(Device device) => _config.IsStressTestConfig
        ? TimeSpan.FromMilliseconds(Math.Max(1, _config.StressTestSimulationIntervalMs))
        : TimeSpan.FromSeconds(Math.Max(1, _config.SimulationDataGenerationIntervalInSeconds));

    public override async Task CollectInBackground()
    {
        // The stop timer starts only after the base task has finished.
        await base.CollectInBackground();

        if (_config.IsStressTestConfig)
        {
            // The delay task is discarded, not awaited, so this method returns without waiting out
            // the stress-test duration.
            _ = Task.Delay(TimeSpan.FromSeconds(_config.StressTestDurationInSeconds)).ContinueWith(_ => StopBackgroundCollection());
        }
    }

    protected override Task<List<RawDataItem>> ReadDeviceAsync(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings, CancellationToken ct)
    {
        var data = Generate(device, readings);
        // ValueRank from Generate is not copied into RawDataItem.
        return Task.FromResult(data.Items.Select(i => new RawDataItem
        {
            Unit = i.Unit,
            ReadingDef = i.ReadingDef,
            Value = i.Value,
            ReceivedOnUtc = i.ReceivedOnUtc
        }).ToList());
    }

    private SimulationData Generate(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings)
    {
        var data = new SimulationData { Device = device };
        foreach (var (unit, rd) in readings)
        {
            try
            {
                // GetOptions runs only when the generator is first created. Under concurrency,
                // ConcurrentDictionary may run the factory more than once but keeps only one
                // result.
                var (generator, options) = _generators.GetOrAdd(rd.Uid, _ => NwGeneratorFactory.Create(_config.Type, GetOptions(device, rd), rd.DataType));
                // The value is an array only when options.Array.IsArray is true. For example,
                // ArrayItemCount 5 gives GetValueArray(5) with ValueRank 1; null options or a null
                // Array give a scalar with ValueRank -1.
                var isArray = options?.Array?.IsArray == true;
                data.Items.Add(new SimulationDataItem
                {
                    Device = device,
                    Unit = unit,
                    ReadingDef = rd,
                    Value = isArray ? generator.GetValueArray(options.Array.ArrayItemCount) : generator.GetValue(),
                    ReceivedOnUtc = NwTimeService.UtcNow,
                    ValueRank = isArray ? 1 : -1
                });
            }
            catch (Exception ex) when (ex is not DiscardAllOnErrorException)
            {
                // The failure is reported for this reading only, and the loop goes on. A
                // DiscardAllOnErrorException is not caught and abandons the whole batch.
                ReadingFailed(device, unit, rd, ex);
            }
        }

        return data;
    }

    /// <summary>
    /// The first enabled device option with the same DataType and a case-insensitively equal name
    /// wins. Failing that, the definition's Simulation is used, else default options.
    /// </summary>
    private static NwSimulationOptions GetOptions(Device device, ReadingDefinition rd) =>
        device.Simulation?.FirstOrDefault(s => s.Enabled && s.DataType == rd.DataType && string.Equals(s.Name, rd.Name, StringComparison.OrdinalIgnoreCase))?.Options
        ?? rd.Simulation
        ?? new NwSimulationOptions();
}
