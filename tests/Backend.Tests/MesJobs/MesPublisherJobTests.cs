/*
 * Runs the MES line once per broker type, chosen by a command-line override of the publisher type,
 * and gathers what the line publishes into one queue. MQTT and Redis messages arrive through
 * subscription callbacks, while RabbitMQ messages are pulled from the tenant's queues on each
 * poll. The test passes once a stoppage signal and both kinds of counter slice have been seen. In
 * the RabbitMQ run the queues are deleted afterwards, even on failure.
 */
using System.Collections.Concurrent;
using System.Text;
using Backend.Tests.Sinks;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Models;
using MQTTnet;
using RabbitMQ.Client;
using StackExchange.Redis;
using Xunit;

namespace Backend.Tests.MesJobs;

// MES state changes published to MQTT, RabbitMQ and Redis (the shipped settings' Publisher, one type per run).
public class MesPublisherJobTests
{
    /// <summary>
    /// Written by the MQTT handler, the Redis handler and the RabbitMQ drain, which may run on
    /// different threads; this is why the queue is concurrent.
    /// </summary>
    private readonly ConcurrentQueue<(string Topic, string Payload)> _received = new();

    /// <summary>
    /// Brokers separate topic parts differently. Mapping ':' and '_' to '/' lets a Redis channel
    /// ending in counter:slice, or a queue ending in counter_slice, match "counter/slice".
    /// </summary>
    private bool Got(string topic, string text) =>
        _received.Any(m => m.Topic.Replace(':', '/').Replace('_', '/').EndsWith(topic) && m.Payload.Contains(text));

    [Theory]
    [InlineData("Mqtt")]
    [InlineData("RabbitMQ")]
    [InlineData("Redis")]
    public async Task Stoppages_and_counter_slices_of_the_cron_and_of_snapshots_are_published(string broker)
    {
        await using var line = new MesLineHost();
        // The queue names for every publisher queue of this tenant and instance are built up front
        // whatever the broker, so Drain and the cleanup both have them.
        var queues = MqPublisherConsts.QueueNames.All.Select(q => MqBrokerTypes.RabbitMQ.QueueFor(line.Tenant, MesLineHost.Instance, q)).ToList();
        using var mqtt = new MqttClientFactory().CreateMqttClient();
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        using var rabbit = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" }.CreateConnection();
        mqtt.ApplicationMessageReceivedAsync += e =>
        {
            _received.Enqueue((e.ApplicationMessage.Topic, Encoding.UTF8.GetString(e.ApplicationMessage.Payload)));
            return Task.CompletedTask;
        };
        await mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        await mqtt.SubscribeAsync($"mes/{line.Tenant}/#");
        await redis.GetSubscriber().SubscribeAsync(RedisChannel.Pattern($"mes:{line.Tenant}:*"), (channel, value) => _received.Enqueue(((string)channel, value.ToString())));
        // BasicGet with auto-ack removes each message it returns; the loop empties each queue
        // until it returns null.
        void Drain()
        {
            using var channel = rabbit.CreateModel();
            foreach (var queue in queues)
                while (channel.BasicGet(queue, true) is { } got) _received.Enqueue((queue, Encoding.UTF8.GetString(got.Body.Span)));
        }

        try
        {
            await line.StartAsync($"--Mes:Publisher:PublisherType={broker}");
            // Count is repeated until a counter status exists, which shows the collector is
            // subscribed; the readings after it are sent only once.
            await line.Until(db => db.CounterStatuses.Any(), () => line.Publish("Count", 5));
            await line.Publish("Pulse", 2);
            await line.Publish("Stop", 1);

            await SinkTestHost.Until(() =>
            {
                if (broker == "RabbitMQ") Drain();
                // RabbitMQ has no push subscription here, so its queues are drained before each
                // check; all three messages must be seen in the same poll.
                return Got("stoppage/signal", "StartedOnUtc") && Got("counter/slice", "\"TriggeredBy\":\"SSS\"") && Got("counter/slice", "\"SignalType\":\"PULSE_COUNT\"");
            });
        }
        finally
        {
            using var channel = rabbit.CreateModel();
            // Only the RabbitMQ run deletes the queues, and it does so in finally, so a failed run
            // also removes them.
            if (broker == "RabbitMQ") queues.ForEach(q => channel.QueueDelete(q));
        }
    }
}
