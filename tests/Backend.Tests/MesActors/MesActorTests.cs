using System.Text.Json;
using Akka.Actor;
using Akka.DependencyInjection;
using Backend.Tests.Mes;
using Lorvilio.Mes.ActorModel.Actors;
using Lorvilio.Mes.ActorModel.Actors.Consumers;
using Lorvilio.Mes.ActorModel.Actors.Publishers;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RabbitMQ.Client;
using StackExchange.Redis;
using Xunit;

namespace Backend.Tests.MesActors;

public class MesActorTests
{
    private static readonly Guid Device = Guid.NewGuid(), Unit = Guid.NewGuid(), CountDef = Guid.NewGuid(), StopDef = Guid.NewGuid();

    private static ReadingDefinitionExtraProps Props(NwSignalTypes type) => new() { SignalTypeEnum = type, StopStartValue = "1", StopEndValue = "0" };

    /// <summary>The DI container and actor system as the host builds them, over a fresh SQLite MES store.</summary>
    private static (ActorSystem Sys, MesConfig Config, string Db) Start(Action<MesConfig> configure = null)
    {
        var config = MesTestHost.SqliteConfig(out var connectionString);
        config.TenantId = Guid.NewGuid();
        configure?.Invoke(config);
        var services = new ServiceCollection();
        services.AddLogging();
        services.ConfigureCoreMes<MesConfig>(config);
        services.ConfigureReadingProcessors();
        var setup = BootstrapSetup.Create().And(DependencyResolverSetup.Create(services.BuildServiceProvider()));
        return (ActorSystem.Create("mes", setup), config, connectionString);
    }

    private static async Task Until(Func<bool> done, Func<Task> step = null)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(20); !done() && DateTime.UtcNow < deadline; await Task.Delay(300))
            if (step != null) await step();
        Assert.True(done());
    }

    private static DataReadingResult Collected(MesConfig config, double count, double stop, DateTimeOffset at)
    {
        NumericReading Reading(Guid def, NwSignalTypes type, double value)
        {
            var r = new NumericReading(Device, Unit, "unit", def, "pcs", NwDataTypes.Double, at) { ReadingDefExtraProps = Props(type) };
            r.Values.Add(new NumericReadingValue(def, value));
            return r;
        }
        return new("1.0.0") { TenantId = config.TenantId, InstanceId = config.InstanceId, DeviceUid = Device,
            Readings = new() { Reading(CountDef, NwSignalTypes.COUNT, count), Reading(StopDef, NwSignalTypes.STOP, stop) } };
    }

    [Fact]
    public async Task Coordinator_StoresCounterStatusStoppageAndCronSliceFromCollectedReadings()
    {
        // A cron slice every second; with no reading cache registered it takes the latest changes.
        var (sys, config, db) = Start(c => c.CounterSlice.Cron = "* * * * * *");
        using var _ = sys;
        var unit = new Unit { Uid = Unit, Name = "unit", ReadingDefinitions = new()
        {
            new() { Uid = CountDef, Name = "count", DataType = NwDataTypes.Double, ExtraProps = Props(NwSignalTypes.COUNT) },
            new() { Uid = StopDef, Name = "stop", DataType = NwDataTypes.Double, ExtraProps = Props(NwSignalTypes.STOP) },
        } };
        var collector = new DataCollectorConfig { TenantId = config.TenantId, InstanceId = config.InstanceId, DeviceGroups = new()
            { new() { Name = "line", Devices = new() { new() { Uid = Device, Name = "press", UnitGroups = new() { new() { Name = "ug", Units = new() { unit } } } } } } } };

        var coordinator = sys.ActorOf(MesCoordinatorActor.CreateProps(sys, config));
        coordinator.Tell(new ConfigLoadedEvent(collector));
        var t0 = DateTimeOffset.UtcNow;
        coordinator.Tell(new CollectorDataReceivedEvent(Collected(config, 10, 1, t0)));
        coordinator.Tell(new CollectorDataReceivedEvent(Collected(config, 15, 0, t0.AddSeconds(30))));

        using var mes = new MesDbContext(SupportedDatabases.Sqlite, db);
        await Until(() => mes.Stoppages.AsNoTracking().Any(s => s.ReadingDefUid == StopDef && s.EndedOnUtc == t0.AddSeconds(30))
                          && mes.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == CountDef && c.CurrentValue == 15)
                          && mes.CounterSlices.AsNoTracking().Any(c => c.ReadingDefUid == CountDef && c.TriggeredBy == null));
    }

    [Fact]
    public async Task RabbitConsumer_StoresPublishedReadingBatch()
    {
        var exchange = $"mes-test-{Guid.NewGuid():N}";
        var (sys, config, db) = Start(c => c.Consumer = new MesMqConsumerConfig { Enabled = true, ConsumerType = MqBrokerTypes.RabbitMQ,
            Rabbit = new() { ExchangeName = exchange, Connection = new RabbitConnectionConfig { HostName = "127.0.0.1", UserName = "guest", Password = "guest" } } });
        using var _ = sys;
        var rabbit = config.Consumer.Rabbit;
        using var connection = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" }.CreateConnection();
        using var channel = connection.CreateModel();
        // The consumer only binds: exchange and queue are the broker admin's.
        channel.ExchangeDeclare(exchange, ExchangeType.Direct, durable: false, autoDelete: true);
        channel.QueueDeclare(rabbit.QueueName(config.TenantId), durable: false, exclusive: false, autoDelete: true);
        sys.ActorOf(MesRabbitConsumerActor.CreateProps(sys, config));

        var reading = new ReadingPayload("1.0.0") { TenantId = config.TenantId, InstanceId = config.InstanceId, DeviceUid = Device, UnitUid = Unit,
            ReadingDefUid = CountDef, ReadingDefExtraProps = Props(NwSignalTypes.COUNT), Value = 7.0, ValueType = "Double", ReceivedOnUtc = DateTimeOffset.UtcNow };
        var batch = JsonSerializer.SerializeToUtf8Bytes(new[] { reading }, JsonConstants.Default());

        using var mes = new MesDbContext(SupportedDatabases.Sqlite, db);
        await Until(() => mes.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == CountDef && c.CurrentValue == 7.0),
            () => { channel.BasicPublish(exchange, rabbit.RoutingKey(config.TenantId), null, batch); return Task.CompletedTask; });
    }

    [Fact]
    public async Task RedisPublisher_PublishesStateChange()
    {
        var (sys, config, _) = Start(c => c.Publisher = new MesMqPublisherConfig { Enabled = true, PublisherType = MqBrokerTypes.Redis,
            Redis = new() { Connection = new RedisConnectionConfig { Server = "127.0.0.1:6379" } } });
        using var system = sys;
        var topic = MqPublisherConsts.Topics.Stoppage;
        var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        await redis.GetSubscriber().SubscribeAsync(RedisChannel.Literal(MqBrokerTypes.Redis.TopicFor(config.TenantId, config.InstanceId, topic.category, topic.key)),
            (_, value) => received.TrySetResult(value));
        sys.ActorOf(MesRedisPublisherActor.CreateProps(sys, config));

        var stoppage = new MesStoppageDto { Id = Guid.NewGuid(), UnitUid = Unit };
        await Until(() => received.Task.IsCompleted, () => { sys.EventStream.Publish(stoppage.ToBrokerPublishMessage(topic)); return Task.CompletedTask; });
        Assert.Contains(stoppage.Id.ToString(), await received.Task);
    }
}
