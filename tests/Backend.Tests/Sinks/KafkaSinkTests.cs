/*
 * Checks three Kafka sinks against a MockBroker: a plain data sink, a data sink that uses a JSON
 * schema registry on the local HTTP server, and an alert sink, each with its own topic. The test
 * waits until every topic has a message and then checks the first message on each.
 */
using HttpStandIn;
using KafkaStandIn;
using Lorvilio.NightWatch.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.Sinks;

public class KafkaSinkTests
{
    /// <summary>
    /// Readings go to the data sink's topic, one keyed message per reading value, as plain JSON, or
    /// with a schema id when the sink names a schema registry; alerts go to the alert sink's topic.
    /// </summary>
    [Fact]
    public async Task ReadingsAndAlerts_ReachTheirTopics()
    {
        using var broker = MockBroker.Start(0, Directory.CreateTempSubdirectory("kafka-").FullName);
        await using var http = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
        await http.StartAsync();
        var alertSink = Guid.NewGuid();
        var kafka = $"\"BootsrapServers\": \"{broker.BootstrapServers}\"";
        using var host = new SinkTestHost($$"""
            "KafkaSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", {{kafka}}, "TopicName": "readings" },
              { "Uid": "{{Guid.NewGuid()}}", "Name": "registry", {{kafka}}, "TopicName": "readings-schema", "JsonSchemaRegistryUrl": "{{http.Urls.First()}}/schema-registry" },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", {{kafka}}, "TopicName": "alerts" } ]
            """);
        RecordedMessage On(string topic) => broker.Messages.FirstOrDefault(m => m.Topic == topic);
        // Sets cycle fields on the host's energy definition before publishing. The schema-registry
        // message is then expected to contain StockCycleDurationType Seconds.
        var energy = host.Config.DeviceGroups[0].Devices[0].UnitGroups[0].Units[0].ReadingDefinitions[0];
        (energy.ExtraProps.StockCycleType, energy.ExtraProps.StockCycleDurationType) = (NwCycleTypes.Duration, NwCycleDurationTypes.Seconds);

        host.PublishReadings(("energy", 42.5));
        host.PublishReadingAlert(alertSink);
        await SinkTestHost.Until(() => new[] { "readings", "readings-schema", "alerts" }.All(t => On(t) != null));

        // The key joins tenant, instance, device and reading definition uids with underscores.
        // Without a registry the message carries no schema id.
        Assert.Equal(($"{host.TenantId}_{host.InstanceId}_{host.DeviceUid}_{host.EnergyUid}", (int?)null), (On("readings").Key, On("readings").SchemaId));
        Assert.Contains("42.5", On("readings").Value);
        // With a registry URL set, the message carries schema id 1.
        Assert.Equal(1, On("readings-schema").SchemaId);
        Assert.Contains("42.5", On("readings-schema").Value);
        Assert.Contains("\"StockCycleDurationType\":\"Seconds\"", On("readings-schema").Value);
        Assert.Contains("hot", On("alerts").Value);
    }
}
