using System.Text;
using RabbitMQ.Client;
using Xunit;

namespace Backend.Tests.Sinks;

public class RabbitSinkTests
{
    /// <summary>
    /// Readings and alerts reach the queues the sink binds; device alerts reach their own queue
    /// also when the topic's reading alerts are grouped by unit (another routing key).
    /// </summary>
    [Fact]
    public async Task ReadingsReadingAlertsAndDeviceAlerts_ReachTheirQueues()
    {
        var alertSink = Guid.NewGuid();
        using var host = new SinkTestHost($$"""
            "RabbitSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", "Server": "127.0.0.1", "VirtualHost": "/", "Username": "guest", "PlainTextPassword": "guest",
                "Topics": [ { "PublishType": "Device_Flat" } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", "Server": "127.0.0.1", "VirtualHost": "/", "Username": "guest", "PlainTextPassword": "guest",
                "Topics": [ { "AlertPublishType": "GroupedByUnitMessages", "DeviceAlertPublishType": "PerAlertMessage" } ] } ]
            """);
        // Queue names are this prefix plus a per-kind suffix, and the fresh tenant and instance
        // ids keep each run's queues apart from other runs.
        var prefix = $"nw_{host.TenantId}_{host.InstanceId}_";
        var queues = new[] { prefix + "data_device_flat", prefix + "alert_alert_grouped_byunit", prefix + "alert_alert_permessage" };
        using var connection = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" }.CreateConnection();
        var received = new Dictionary<string, string>();

        await SinkTestHost.Until(() =>
        {
            foreach (var queue in queues.Where(q => !received.ContainsKey(q)))
            {
                // A queue not declared yet closes the channel, so each look takes its own.
                using var channel = connection.CreateModel();
                try
                {
                    // Auto-ack takes the message off the queue; a queue that has yielded once is
                    // skipped on later passes, so extra copies from republishing are left unread.
                    if (channel.BasicGet(queue, true) is { } got) received[queue] = Encoding.UTF8.GetString(got.Body.Span);
                }
                catch (RabbitMQ.Client.Exceptions.OperationInterruptedException)
                {
                }
            }
            return received.Count == queues.Length;
        }, () =>
        {
            // Publishing again every half second covers sinks whose broker connection or queues
            // are not ready on the first pass.
            host.PublishReadings(("energy", 42.5));
            host.PublishReadingAlert(alertSink);
            host.PublishDeviceAlert(alertSink);
            return Task.CompletedTask;
        });

        Assert.Contains("42.5", received[queues[0]]);
        // The grouped-by-unit alert body carries the alert's name "hot", and the per-message
        // device alert carries the no-data alert's name "No Data".
        Assert.Contains("hot", received[queues[1]]);
        Assert.Contains("No Data", received[queues[2]]);
        using var cleanup = connection.CreateModel();
        foreach (var queue in queues) cleanup.QueueDelete(queue);
    }
}
