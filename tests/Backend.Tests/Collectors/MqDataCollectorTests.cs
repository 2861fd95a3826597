/*
 * Checks that one MqDataCollector ingests messages from three kinds of broker at once: an MQTT
 * topic, a RabbitMQ exchange bound to a queue, and a Redis channel, each tied to its own device.
 * The test declares the Rabbit exchange and queue and opens its own publishing clients before the
 * collector starts. It then publishes one message per broker and waits for the result of the
 * matching device. The message formats differ per broker: name/value, an array of
 * name/value/timestamp, and a class compiled from source. Finally it checks that disposing the
 * collector removed its Rabbit consumer.
 */
using System.Text;
using Lorvilio.NightWatch.DataCollector.MqBroker;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.MqBrokerMessages;
using MQTTnet;
using MQTTnet.Protocol;
using RabbitMQ.Client;
using StackExchange.Redis;
using Xunit;

namespace Backend.Tests.Collectors;

// Broker ingestion from mosquitto, RabbitMQ and Redis (127.0.0.1, started by scripts/hosts.sh).
public class MqDataCollectorTests
{
    /// <summary>
    /// Source for the Class deserializer, handed over as text in DeserializerClassSourceCode. It
    /// maps each top-level JSON property to an MqRawData holding that property's name and its value
    /// as a double, stamped with the current UTC time. For the Redis message
    /// {"Speed":1.25,"Unknown":3} it yields two raw entries, although the device only defines
    /// Speed.
    /// </summary>
    private const string SpeedDeserializer = @"
public class ConveyorDeserializer : MqCustomMessageDeserializerBase
{
    public override List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null)
        => JObject.Parse(json).Properties().Select(p => new MqRawData { Name = p.Name, Value = p.Value.ToObject<double>(), TimestampUtc = DateTimeOffset.UtcNow }).ToList();

    public override List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null) => null;
}";

    /// <summary>
    /// Wraps the readings in a single unit group named "Line" holding one unit with the device's
    /// own name, so every reading hangs under exactly one device and unit.
    /// </summary>
    private static Device Device(string name, MqBrokerTypes type, params ReadingDefinition[] readings) => new()
    {
        Name = name,
        MqBrokerType = type,
        UnitGroups = new() { new() { Name = "Line", Units = new() { new() { Name = name, ReadingDefinitions = readings.ToList() } } } }
    };

    [Fact]
    public async Task Messages_from_mqtt_rabbitmq_and_redis_become_readings_of_their_devices()
    {
        // A fresh id per run keeps the topic, exchange, queue and channel names apart from
        // leftovers of earlier runs on the same brokers.
        var id = Guid.NewGuid().ToString("N");
        // With Divisor 10, the published value 215 is expected to become 21.5.
        var press = Device("Press", MqBrokerTypes.Mqtt, new ReadingDefinition { Name = "Temperature", DataType = NwDataTypes.Double, Divisor = 10 });
        press.MqttDataCollectorConfig = new MqttDataCollectorConfig
        {
            Connection = new MqttConnectionConfig { Server = "127.0.0.1", Port = 1883 },
            Topic = $"nw-test/{id}/press",
            QOS = MqttQualityOfServiceLevel.AtLeastOnce,
            MessageDeserializerType = MqMessageDeserializerTypes.NameValue
        };
        var oven = Device("Oven", MqBrokerTypes.RabbitMQ,
            new ReadingDefinition { Name = "Counter", DataType = NwDataTypes.Int32 },
            new ReadingDefinition { Name = "Recipe", DataType = NwDataTypes.String });
        // IsTimestampUtc makes the offset-less "ts" values count as UTC, which is why
        // ReceivedOnUtc is compared against a zero offset.
        oven.RabbitDataCollectorConfig = new RabbitDataCollectorConfig
        {
            Connection = new RabbitConnectionConfig { HostName = "127.0.0.1", UserName = "guest", Password = "guest" },
            ExchangeName = $"nw-test-{id}",
            QueueName = $"nw-test-{id}",
            RoutingKey = "oven",
            IsTimestampUtc = true,
            MessageDeserializerType = MqMessageDeserializerTypes.NameValueTimestamp
        };
        var conveyor = Device("Conveyor", MqBrokerTypes.Redis, new ReadingDefinition { Name = "Speed", DataType = NwDataTypes.Float });
        conveyor.RedisDataCollectorConfig = new RedisDataCollectorConfig
        {
            Connection = new RedisConnectionConfig { Server = "127.0.0.1:6379" },
            Channel = $"nw-test:{id}:conveyor",
            MessageDeserializerType = MqMessageDeserializerTypes.Class,
            DeserializerClassSourceCode = SpeedDeserializer
        };
        var config = new DataCollectorConfig
        {
            Type = DataCollectorTypes.MqBroker,
            TenantId = Guid.NewGuid(),
            DeviceGroups = new() { new() { Name = "Brokers", Devices = new() { press, oven, conveyor } } }
        };

        // The consumer only binds: exchange and queue are the broker admin's.
        var rabbit = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" }.CreateConnection();
        using var rabbitChannel = rabbit.CreateModel();
        // The exchange is auto-deleted. The queue is not, so it still exists for the
        // consumer-count check after disposal and is deleted explicitly at the end.
        rabbitChannel.ExchangeDeclare(oven.RabbitDataCollectorConfig.ExchangeName, ExchangeType.Direct, durable: false, autoDelete: true);
        rabbitChannel.QueueDeclare(oven.RabbitDataCollectorConfig.QueueName, durable: false, exclusive: false, autoDelete: false);
        using var mqtt = new MqttClientFactory().CreateMqttClient();
        await mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");

        using (var collector = new MqDataCollector(config, null))
        {
            var kit = new CollectorTestKit(collector);
            // CollectInBackground is awaited only to start collecting; the publishes below happen
            // while it runs.
            await collector.CollectInBackground();

            // Each WaitFor pairs a device predicate with a callback that publishes that device's
            // message, so each result is tied to the broker it came through. The MQTT payload
            // names "temperature" in lower case, yet it is expected to land on the reading
            // "Temperature".
            var fromMqtt = await kit.WaitFor(r => r.DeviceUid == press.Uid,
                () => mqtt.PublishStringAsync(press.MqttDataCollectorConfig.Topic, """{"name":"temperature","value":215}"""));
            var fromRabbit = await kit.WaitFor(r => r.DeviceUid == oven.Uid, () =>
            {
                // Routing key "oven" equals the configured RoutingKey; the collector's binding is
                // what routes the message into the queue.
                rabbitChannel.BasicPublish(oven.RabbitDataCollectorConfig.ExchangeName, "oven", null, Encoding.UTF8.GetBytes(
                    """[{"name":"Counter","value":42,"ts":"2024-05-01T08:00:00"},{"name":"Recipe","value":"R-7","ts":"2024-05-01T08:00:00"}]"""));
                return Task.CompletedTask;
            });
            // RedisChannel.Literal publishes to the exact channel name rather than a pattern.
            var fromRedis = await kit.WaitFor(r => r.DeviceUid == conveyor.Uid,
                () => redis.GetSubscriber().PublishAsync(RedisChannel.Literal(conveyor.RedisDataCollectorConfig.Channel), """{"Speed":1.25,"Unknown":3}"""));

            Assert.Equal(21.5, CollectorTestKit.Reading(fromMqtt, "Temperature").Values.Single().Value);
            Assert.Equal(42d, CollectorTestKit.Reading(fromRabbit, "Counter").Values.Single().Value);
            Assert.Equal("R-7", CollectorTestKit.Reading(fromRabbit, "Recipe").Values.Single().Value);
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero), CollectorTestKit.Reading(fromRabbit, "Counter").ReceivedOnUtc);
            // Assert.Single shows that the "Unknown" entry from the deserializer is dropped,
            // because no reading definition carries that name.
            Assert.Equal(1.25, Assert.Single(fromRedis.Readings).Values.Single().Value);
            Assert.All(new[] { fromMqtt, fromRabbit, fromRedis }, r => Assert.True(r.DeviceUsesSubscriptionModel));
            Assert.False(collector.SupportOnDemandData);
        }

        // Disposing the collector stopped its consumer.
        Assert.Equal(0u, rabbitChannel.ConsumerCount(oven.RabbitDataCollectorConfig.QueueName));
        rabbitChannel.QueueDelete(oven.RabbitDataCollectorConfig.QueueName);
        rabbit.Close();
    }
}
