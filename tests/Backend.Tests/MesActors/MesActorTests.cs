/*
 * Starts the MES actor system the way the host wires it, over a fresh SQLite store. It checks that
 * a reading batch published to RabbitMQ ends up as a counter status row. Start builds the
 * container with ConfigureCoreMes and the reading processors and hands it to Akka through
 * DependencyResolverSetup, so actors created later resolve their services from it.
 */
using System.Text.Json;
using Akka.Actor;
using Akka.DependencyInjection;
using Backend.Tests.Mes;
using Backend.Tests.Sinks;
using Lorvilio.Mes.ActorModel.Actors.Consumers;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RabbitMQ.Client;
using Xunit;

namespace Backend.Tests.MesActors;

public class MesActorTests
{
    private static readonly Guid Device = Guid.NewGuid(), Unit = Guid.NewGuid(), CountDef = Guid.NewGuid();

    private static ReadingDefinitionExtraProps Props(NwSignalTypes type) => new() { SignalTypeEnum = type, StopStartValue = "1", StopEndValue = "0" };

    /// <summary>The DI container and actor system as the host builds them, over a fresh SQLite MES store.</summary>
    private static (ActorSystem Sys, MesConfig Config, string Db) Start(Action<MesConfig> configure = null)
    {
        var config = MesTestHost.SqliteConfig(out var connectionString);
        // A new tenant per run, so the queue name and routing key derived from it do not clash
        // with other runs.
        config.TenantId = Guid.NewGuid();
        // The callback runs before the provider is built, so changes such as enabling the consumer
        // take effect.
        configure?.Invoke(config);
        var services = new ServiceCollection();
        services.AddLogging();
        services.ConfigureCoreMes<MesConfig>(config);
        services.ConfigureReadingProcessors();
        var setup = BootstrapSetup.Create().And(DependencyResolverSetup.Create(services.BuildServiceProvider()));
        return (ActorSystem.Create("mes", setup), config, connectionString);
    }

    [Fact]
    public async Task RabbitConsumer_StoresPublishedReadingBatch()
    {
        // A unique exchange per run. It is declared non-durable and auto-deleting below.
        var exchange = $"mes-test-{Guid.NewGuid():N}";
        var (sys, config, db) = Start(c => c.Consumer = new MesMqConsumerConfig { Enabled = true, ConsumerType = MqBrokerTypes.RabbitMQ,
            Rabbit = new() { ExchangeName = exchange, Connection = new RabbitConnectionConfig { HostName = "127.0.0.1", UserName = "guest", Password = "guest" } } });
        using var _ = sys;
        var rabbit = config.Consumer.Rabbit;
        using var connection = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" }.CreateConnection();
        using var channel = connection.CreateModel();
        // The consumer only binds: exchange and queue are the broker admin's.
        channel.ExchangeDeclare(exchange, ExchangeType.Direct, durable: false, autoDelete: true);
        // The queue name comes from the consumer config and the tenant, the same call the actor's
        // config exposes for binding.
        channel.QueueDeclare(rabbit.QueueName(config.TenantId), durable: false, exclusive: false, autoDelete: true);
        sys.ActorOf(MesRabbitConsumerActor.CreateProps(sys, config));

        var reading = new ReadingPayload("1.0.0") { TenantId = config.TenantId, InstanceId = config.InstanceId, DeviceUid = Device, UnitUid = Unit,
            ReadingDefUid = CountDef, ReadingDefExtraProps = Props(NwSignalTypes.COUNT), Value = 7.0, ValueType = "Double", ReceivedOnUtc = DateTimeOffset.UtcNow };
        // A JSON array holding one reading, serialized with the program's JSON options.
        var batch = JsonSerializer.SerializeToUtf8Bytes(new[] { reading }, JsonConstants.Default());

        using var mes = new MesDbContext(SupportedDatabases.Sqlite, db);
        // The publish is passed to Until with the check, and in MesConsumerJobTests a flag is
        // added to publish only once. So the batch here may go out more than once until the
        // counter row with value 7 appears.
        await SinkTestHost.Until(() => mes.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == CountDef && c.CurrentValue == 7.0),
            () => { channel.BasicPublish(exchange, rabbit.RoutingKey(config.TenantId), null, batch); return Task.CompletedTask; });
    }
}
