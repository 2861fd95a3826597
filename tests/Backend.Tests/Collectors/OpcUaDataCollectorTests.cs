/*
 * Exercises OpcUaDataCollector against node values written to JSON image files, one file per host
 * and port, in the directory named by the environment variable below. The tests cover three paths:
 * polling with namespace prefixing and value conversion, a subscription that picks up a rewritten
 * image, and on-demand ReadData with bad-quality filtering and an unknown node. Each test builds a
 * device with Device(port, ...), wraps it with ConfigFor and reads results through
 * CollectorTestKit or ReadData.
 */
using Lorvilio.NightWatch.DataCollector.OpcUa;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.OpcUa;
using Xunit;
using static Backend.Tests.Collectors.DeviceImages;

namespace Backend.Tests.Collectors;

// OPC UA polling and subscriptions against the stand-in's device image (OPCUA_DEVICE_IMAGE_DIR).
public class OpcUaDataCollectorTests
{
    private const string Variable = "OPCUA_DEVICE_IMAGE_DIR";

    [Fact]
    public async Task Polling_reads_the_nodes_named_by_namespace_and_reading_name()
    {
        // The file name carries the port that Device(48401, ...) uses. A node entry may be a plain
        // value, an object with value and sourceTimestamp, or an array.
        Write(Variable, "127.0.0.1_48401.json", """
            { "nodes": {
                "ns=2;s=Press.Counter": 42,
                "ns=2;s=Press.Temp": { "value": 21.5, "sourceTimestamp": "2024-05-01T10:00:00Z" },
                "ns=3;s=Alarms": [ true, false, true ],
                "ns=2;s=Press.Recipe": "R-7" } }
            """);
        // Plain names such as "Press.Counter" are expected to be resolved in the namespace from
        // ServerNamespace "2". The name "ns=3;s=Alarms" already names a full node id and is read
        // from namespace 3.
        var device = Device(48401,
            new ReadingDefinition { Name = "Press.Counter", DataType = NwDataTypes.Int32, Multiplier = 2 },
            new ReadingDefinition { Name = "Press.Temp", DataType = NwDataTypes.Double },
            new ReadingDefinition { Name = "ns=3;s=Alarms", DataType = NwDataTypes.Boolean },
            new ReadingDefinition { Name = "Press.Recipe", DataType = NwDataTypes.String });
        device.OpcUaClientConfig = new OpcUaClientConfig { ServerNamespace = "2" };
        // Polling mode, checked below through DeviceUsesSubscriptionModel being false.
        device.OpcUaUseSubscriptions = false;
        using var collector = new OpcUaDataCollector(ConfigFor(DataCollectorTypes.OpcUA, device), null, 1);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        // The wait ends on the first result that holds all four readings.
        var result = await kit.WaitFor(r => r.Readings.Count == 4);

        Assert.False(result.DeviceUsesSubscriptionModel);
        // Multiplier 2 turns the node value 42 into 84.
        Assert.Equal(new object[] { 84d }, Values(result, "Press.Counter"));
        // Boolean array items come back as 1 and 0 doubles, one value per element.
        Assert.Equal(new object[] { 1d, 0d, 1d }, Values(result, "ns=3;s=Alarms"));
        Assert.Equal(new object[] { "R-7" }, Values(result, "Press.Recipe"));
        Assert.Equal(DateTimeOffset.Parse("2024-05-01T10:00:00Z"), CollectorTestKit.Reading(result, "Press.Temp").SourceUtcTimestamp);
        Assert.Empty(kit.Errors);
    }

    [Fact]
    public async Task A_subscription_delivers_a_changed_value()
    {
        // VALUE is replaced to produce two versions of the same image; rewriting the file is how
        // the node value changes while subscribed.
        const string image = """{ "nodes": { "ns=2;s=Counter": VALUE } }""";
        Write(Variable, "127.0.0.1_48402.json", image.Replace("VALUE", "1"));
        var device = Device(48402, new ReadingDefinition { Name = "ns=2;s=Counter", DataType = NwDataTypes.Int64 });
        device.OpcUaUseSubscriptions = true;
        using var collector = new OpcUaDataCollector(ConfigFor(DataCollectorTypes.OpcUA, device), null, 1);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        var first = await kit.WaitFor(r => r.Readings.Count > 0);
        Write(Variable, "127.0.0.1_48402.json", image.Replace("VALUE", "2"));
        // Success here is reaching a result carrying 2; a subscription that missed the change
        // would leave this wait unsatisfied.
        await kit.WaitFor(r => r.Readings.Any(x => Equals(x.Values.Single().Value, 2d)));

        Assert.True(first.DeviceUsesSubscriptionModel);
        Assert.Equal(new object[] { 1d }, Values(first, "ns=2;s=Counter"));
    }

    [Fact]
    public async Task A_bad_quality_value_is_discarded_only_with_DiscardBadQualitySignals_and_an_unknown_node_fails()
    {
        Write(Variable, "127.0.0.1_48403.json", """
            { "nodes": { "ns=2;s=Temp": { "value": 99.9, "status": "BadSensorFailure" }, "ns=2;s=Speed": 3.5 } }
            """);
        // Builds a new collector per call, so the two passes share nothing but the image file. It
        // returns the sorted reading names plus the messages raised through OnError.
        async Task<(List<string> Names, List<string> Errors)> Read(bool discard)
        {
            var device = Device(48403,
                new ReadingDefinition { Name = "Temp", DataType = NwDataTypes.Double },
                new ReadingDefinition { Name = "Speed", DataType = NwDataTypes.Double },
                new ReadingDefinition { Name = "Gone", DataType = NwDataTypes.Double });
            // Sequential bulk reads: one node per request.
            device.OpcUaClientConfig = new OpcUaClientConfig { ServerNamespace = "ns=2;s=", UseSequentialBulkRead = true, DelayBetweenSequentialBulkReadsInMs = 10 };
            device.DiscardBadQualitySignals = discard;
            using var collector = new OpcUaDataCollector(ConfigFor(DataCollectorTypes.OpcUA, device), null, 1);
            var errors = new List<string>();
            collector.OnError += (_, e) => errors.Add(e.Message);
            // ReadData is called directly without CollectInBackground and must return exactly one
            // result for the device.
            var result = Assert.Single(await collector.ReadData(device.Uid));
            return (result.Readings.Select(r => r.ReadingDefinitionName).Order().ToList(), errors);
        }

        var discarding = await Read(true);
        var keeping = await Read(false);

        // Temp carries a Bad status and is dropped only when discarding. It is kept otherwise.
        Assert.Equal(new[] { "Speed" }, discarding.Names);
        Assert.Equal(new[] { "Speed", "Temp" }, keeping.Names);
        // The one error raised while discarding names 'Gone'. The bad-quality Temp adds no error
        // of its own.
        Assert.Contains("'Gone'", Assert.Single(discarding.Errors));
    }
}
