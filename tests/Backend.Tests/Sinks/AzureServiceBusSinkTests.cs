using System.Text.Json.Nodes;
using Xunit;

namespace Backend.Tests.Sinks;

public class AzureServiceBusSinkTests
{
    /// <summary>
    /// Readings are sent to the data sink's queue, reading and device alerts to the alert sink's
    /// topic; the stand-in of scripts/hosts.sh (127.0.0.1:5673) records them per entity name, so
    /// each run names its own queue and topic.
    /// </summary>
    [Fact]
    public async Task ReadingsAndAlerts_ReachTheirQueueAndTopic()
    {
        const string recorded = "/tmp/backend-standins/servicebus";
        var queue = $"readings-{Guid.NewGuid():N}";
        var topic = $"alerts-{Guid.NewGuid():N}";
        var alertSink = Guid.NewGuid();
        var connection = "\"PlainTextConnectionString\": \"Endpoint=sb://127.0.0.1:5673;SharedAccessKeyName=any;SharedAccessKey=any;UseDevelopmentEmulator=true\"";
        using var host = new SinkTestHost($$"""
            "AzureServiceBusSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", {{connection}}, "AzureServiceBusItemConfigs": [ { "IsTopic": false, "QueueOrTopicName": "{{queue}}", "PublishType": "Device_Flat" } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", {{connection}}, "AzureServiceBusItemConfigs": [ { "QueueOrTopicName": "{{topic}}" } ] } ]
            """);
        List<string> Bodies(string entity)
        {
            var file = Path.Combine(recorded, entity + ".jsonl");
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => (string)JsonNode.Parse(l)!["body"]).ToList() : new();
        }

        host.PublishReadings(("energy", 42.5));
        host.PublishReadingAlert(alertSink);
        host.PublishDeviceAlert(alertSink);
        await SinkTestHost.Until(() => Bodies(queue).Count > 0 && Bodies(topic).Count >= 2);

        Assert.Contains("42.5", Assert.Single(Bodies(queue)));
        Assert.Contains(Bodies(topic), b => b.Contains("hot"));
        Assert.Contains(Bodies(topic), b => b.Contains("No Data"));
    }
}
