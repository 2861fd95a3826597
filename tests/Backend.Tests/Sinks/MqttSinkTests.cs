/*
 * Checks two MQTT sinks by subscribing a client on the local broker to every topic under
 * nw/<tenant>/ and keeping the last payload per topic. The reading sink publishes a flat device
 * message and the alert sink one message per alert.
 */
using System.Collections.Concurrent;
using System.Text;
using MQTTnet;
using Xunit;

namespace Backend.Tests.Sinks;

public class MqttSinkTests
{
    [Fact]
    public async Task ReadingsAndAlerts_ArriveAtTheBroker()
    {
        var alertSink = Guid.NewGuid();
        using var host = new SinkTestHost($$"""
            "MqttSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", "Server": "127.0.0.1", "Port": 1883, "Topics": [ { "PublishType": "Device_Flat" } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", "Server": "127.0.0.1", "Port": 1883, "Topics": [ { "AlertPublishType": "PerAlertMessage" } ] } ]
            """);
        // Keyed by topic, so a repeated publish overwrites the entry and Count counts distinct
        // topics.
        var received = new ConcurrentDictionary<string, string>();
        using var client = new MqttClientFactory().CreateMqttClient();
        client.ApplicationMessageReceivedAsync += e =>
        {
            received[e.ApplicationMessage.Topic] = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
            return Task.CompletedTask;
        };
        await client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        await client.SubscribeAsync($"nw/{host.TenantId}/#");

        await SinkTestHost.Until(() => received.Count >= 2, () =>
        {
            host.PublishReadings(("energy", 42.5));
            host.PublishReadingAlert(alertSink);
            return Task.CompletedTask;
        });

        // Readings are expected under nw/<tenant>/<instance>/<device>/device_flat, and alerts one
        // level deeper under the unit's uid.
        var reading = received.Single(r => r.Key.StartsWith($"nw/{host.TenantId}/{host.InstanceId}/{host.DeviceUid}/device_flat"));
        Assert.Contains("42.5", reading.Value);
        var alert = received.Single(r => r.Key.StartsWith($"nw/{host.TenantId}/{host.InstanceId}/{host.DeviceUid}/{host.UnitUid}/"));
        Assert.Contains("hot", alert.Value);
    }
}
