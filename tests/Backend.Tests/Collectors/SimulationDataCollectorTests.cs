/*
 * Drives SimulationDataCollector with configs built from JSON text through one template and loaded
 * by CollectorTestKit. The tests cover generated values with multipliers and expressions, disabled
 * definitions, stress-test timing, on-demand reads filtered by signal type, whole-pass discarding
 * on error, and an undefined stoppage raised from a work-order cycle. Background tests read
 * results through CollectorTestKit, while on-demand tests call ReadData directly.
 */
using Lorvilio.NightWatch.DataCollector.Simulation;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.WorkOrder;
using Xunit;

namespace Backend.Tests.Collectors;

// Simulated readings, expressions through a collector, cycles from work orders, on-demand reads.
public class SimulationDataCollectorTests
{
    /// <summary>
    /// Fixed ids let the tests parse them back and compare them with the Guids in the results.
    /// </summary>
    private const string TenantId = "7d0f54d4-5b55-4c59-9d4f-3e0c2b1a0001", InstanceId = "7d0f54d4-5b55-4c59-9d4f-3e0c2b1a0002";
    private const string DeviceUid = "7d0f54d4-5b55-4c59-9d4f-3e0c2b1a0010", UnitUid = "7d0f54d4-5b55-4c59-9d4f-3e0c2b1a0020";

    /// <summary>A device with one unit holding the given reading definitions (JSON), as a config file has it.</summary>
    private static string Config(string readingDefinitions, string deviceProps = "") => $$"""
        {
          "Uid": "7d0f54d4-5b55-4c59-9d4f-3e0c2b1a0003", "Version": "4", "TenantId": "{{TenantId}}", "InstanceId": "{{InstanceId}}",
          "Type": "OpcUA", "SimulationDataGenerationIntervalInSeconds": 1,
          "DeviceGroups": [ { "Name": "Line 1", "Devices": [ { "Uid": "{{DeviceUid}}", "Name": "Press", {{deviceProps}}
            "UnitGroups": [ { "Name": "Presses", "Units": [ { "Uid": "{{UnitUid}}", "Name": "Press 1", "ReadingDefinitions": [ {{readingDefinitions}} ] } ] } ] } ] } ]
        }
        """;

    [Fact]
    public async Task Raises_a_simulated_reading_for_every_enabled_reading_definition()
    {
        // "Spare" is disabled and must be absent from the result. "Temperature" has no Simulation
        // of its own and is paired with the device-level Simulation entry passed as deviceProps.
        // That text ends with a comma because it is spliced in before "UnitGroups".
        var config = CollectorTestKit.Load(Config("""
            { "Name": "Good", "DataType": "Int32", "Multiplier": 2, "VariableName": "good",
              "Simulation": { "GeneratorType": "Number", "NumberGeneration": { "StartValue": 10, "IncrementBy": 5 } } },
            { "Name": "Scrap", "DataType": "Int32", "VariableName": "scrap",
              "Simulation": { "GeneratorType": "Number", "NumberGeneration": { "StartValue": 3, "IncrementBy": 0 } } },
            { "Name": "Total", "DataType": "Double", "Expression": "good + scrap;" },
            { "Name": "Temperature", "DataType": "Double" },
            { "Name": "Alarms", "DataType": "Boolean", "Simulation": { "BooleanGeneration": { "Array": { "IsArray": true, "ArrayItemCount": 4 } } } },
            { "Name": "Operator", "DataType": "String" },
            { "Name": "Spare", "DataType": "Double", "Enabled": false },
            { "Name": "Bounded", "DataType": "Double", "Simulation": { "GeneratorType": "RandomNumber", "RandomNumberGeneration": { "MinValue": 5, "MaxValue": 5.01 } } }
            """,
            """ "Simulation": [ { "Enabled": true, "Name": "Temperature", "DataType": "Double", "Options": { "GeneratorType": "GaussianNumber" } } ], """));
        using var collector = new SimulationDataCollector(config, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        var result = await kit.WaitFor(r => r.Readings.Count > 0);

        Assert.True(result.IsSimulation);
        Assert.Equal((Guid.Parse(TenantId), Guid.Parse(DeviceUid), "4"), (result.TenantId, result.DeviceUid, result.Version));
        // Seven names appear because "Spare" is left out.
        Assert.Equal(new[] { "Alarms", "Bounded", "Good", "Operator", "Scrap", "Temperature", "Total" }, result.Readings.Select(r => r.ReadingDefinitionName).Order());
        Assert.All(result.Readings, r => Assert.True(r.IsSimulation));
        Assert.Equal(30d, CollectorTestKit.Reading(result, "Good").Values.Single().Value);   // (10 + 5) * 2
        // The expression sees good after its multiplier, so 30 + 3 gives 33.
        Assert.Equal(33d, CollectorTestKit.Reading(result, "Total").Values.Single().Value);
        Assert.InRange((double)CollectorTestKit.Reading(result, "Bounded").Values.Single().Value, 5, 5.01);   // only-positive keeps MinValue
        // ArrayItemCount 4 yields four values indexed 0 to 3.
        Assert.Equal(new int?[] { 0, 1, 2, 3 }, CollectorTestKit.Reading(result, "Alarms").Values.Select(v => v.Index));
        // A String definition is expected to produce a VariantReading holding a string.
        Assert.IsType<string>(Assert.IsType<VariantReading>(CollectorTestKit.Reading(result, "Operator")).Values.Single().Value);
        Assert.Empty(kit.Errors);
    }

    [Fact]
    public async Task Stress_test_config_generates_every_interval_and_stops_after_its_duration()
    {
        var config = CollectorTestKit.Load(Config("""{ "Name": "Good", "DataType": "Int32" }"""));
        // The settings replace the single configured definition: each result must carry three
        // readings, per the assert below.
        config.PrepareForStressTest(new StressTestSettings { Enabled = true, DeviceCount = 2, ReadingPerDevice = 3, SimulationMilliseconds = 50, StressTestDurationInSeconds = 1 });
        using var collector = new SimulationDataCollector(config, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        // Waiting two seconds outlasts the one-second stress duration, so collecting should
        // already have stopped.
        await Task.Delay(2000);
        var count = kit.Results.Count;

        Assert.False(collector.IsCollecting);
        Assert.InRange(count, 4, 42);   // 2 devices, every 50 ms for 1 s
        Assert.All(kit.Results, r => Assert.Equal(3, r.Readings.Count));
        // Another pause with no new results shows that generation really stopped rather than just
        // slowing down.
        await Task.Delay(200);
        Assert.Equal(count, kit.Results.Count);
    }

    [Fact]
    public async Task ReadData_returns_the_asked_signal_types_and_reads_the_variables_their_expressions_need()
    {
        var config = CollectorTestKit.Load(Config("""
            { "Name": "Good", "DataType": "Int32", "VariableName": "good", "Simulation": { "NumberGeneration": { "StartValue": 7, "IncrementBy": 0 } } },
            { "Name": "Scrap", "DataType": "Int32", "VariableName": "scrap", "ExtraProps": { "SignalType": "SCRAP" },
              "Simulation": { "NumberGeneration": { "StartValue": 2, "IncrementBy": 0 } } },
            { "Name": "Total", "DataType": "Double", "Expression": "good + scrap;", "ExtraProps": { "SignalType": "COUNT" } },
            { "Name": "Running", "DataType": "Boolean", "ExtraProps": { "SignalType": "STATUS" } }
            """));
        using var collector = new SimulationDataCollector(config, null);

        // Signal types are asked for as "count" and "SCRAP". "count" is expected to match the
        // definition tagged COUNT.
        var result = Assert.Single(await collector.ReadData(Guid.Parse(DeviceUid), Guid.Parse(UnitUid), new List<string> { "count", "SCRAP" }));

        Assert.True(result.IsOnDemandDataResult);
        // Total is 7 + 2 = 9, so Good was read for the expression although it is not returned
        // itself. Running (STATUS) was not asked for.
        Assert.Equal(new[] { ("Scrap", 2d), ("Total", 9d) }, result.Readings.Select(r => (r.ReadingDefinitionName, (double)r.Values.Single().Value)).Order());
        // An unknown device uid gives an empty list.
        Assert.Empty(await collector.ReadData(Guid.NewGuid()));
    }

    [Fact]
    public async Task A_failed_reading_discards_the_whole_pass_only_with_DiscardAllOnError()
    {
        // Bit_S7 is no OPC UA data type, so its value can not be generated.
        const string readings = """
            { "Name": "Good", "DataType": "Int32" },
            { "Name": "Broken", "DataType": "Bit_S7" }
            """;
        using var keeping = new SimulationDataCollector(CollectorTestKit.Load(Config(readings)), null);
        // Only the second collector sets DiscardAllOnError; both use the same reading definitions.
        using var discarding = new SimulationDataCollector(CollectorTestKit.Load(Config(readings, """ "DiscardAllOnError": true, "OpcUaUseSubscriptions": false, """)), null);
        var errors = new List<Guid?>();
        keeping.OnError += (_, e) => errors.Add(e.ReadingDefUid);
        discarding.OnError += (_, e) => errors.Add(e.ReadingDefUid);

        var kept = Assert.Single(await keeping.ReadData(Guid.Parse(DeviceUid)));
        var discarded = await discarding.ReadData(Guid.Parse(DeviceUid));

        Assert.Equal("Good", Assert.Single(kept.Readings).ReadingDefinitionName);
        // With DiscardAllOnError the failing Bit_S7 reading empties the whole pass, so even Good
        // is missing.
        Assert.Empty(discarded);
        Assert.Equal(3, errors.Count);   // the reading twice, then the discarded pass
    }

    [Fact]
    public async Task A_work_order_cycle_makes_an_idle_counter_start_an_undefined_stoppage()
    {
        // The unit's cycle signal is not collected: its cycle comes from the work order.
        var config = CollectorTestKit.Load(Config("""
            { "Name": "Count", "DataType": "Int32", "ExtraProps": { "SignalType": "COUNT" },
              "Simulation": { "NumberGeneration": { "StartValue": 5, "IncrementBy": 0 } } },
            { "Name": "Cycle", "DataType": "Double", "Enabled": false,
              "ExtraProps": { "SignalType": "STOCK_CYCLE", "StockCycleType": "Duration", "StockCycleDurationType": "Milliseconds" } }
            """));
        using var collector = new SimulationDataCollector(config, null);
        var kit = new CollectorTestKit(collector);

        // A null list must be accepted before the real work orders are given.
        collector.UpdateCycles(null);
        // The work order gives the unit a 200 ms duration cycle. It is matched to the unit by
        // tenant, instance, device and unit uids.
        collector.UpdateCycles(new List<MesExternalWorkOrderPayload> { new()
        {
            Unit = new() { TenantId = Guid.Parse(TenantId), InstanceId = Guid.Parse(InstanceId), DeviceUid = Guid.Parse(DeviceUid), UnitUid = Guid.Parse(UnitUid) },
            StockCycle = new() { Duration = 200, Type = NwCycleTypes.Duration, DurationType = NwCycleDurationTypes.Milliseconds }
        } });
        await collector.CollectInBackground();

        var result = await kit.WaitFor(r => r.Readings.Any(x => x.ReadingDefUid == SignalConsts.UndefinedStoppageReadingDefId));

        var stoppage = result.Readings.Single(x => x.ReadingDefUid == SignalConsts.UndefinedStoppageReadingDefId);
        // The stoppage is raised on the unit, with value 1.
        Assert.Equal((Guid.Parse(UnitUid), 1d), (stoppage.UnitUid, (double)stoppage.Values.Single().Value));
        // Only one result carries the stoppage, so it is raised once and not on every pass while
        // the counter stays idle.
        Assert.Equal(1, kit.Results.Count(r => r.Readings.Any(x => x.ReadingDefUid == SignalConsts.UndefinedStoppageReadingDefId)));
    }
}
