/*
 * Checks that the work-order subscriber actors a sink creates deliver a batch published on Redis
 * to their parent as an MqWorkOrderMessage. A parent actor creates the subscribers and completes a
 * task with the first message it gets. The test keeps publishing until that task completes.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Backend.Tests.Sinks;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using Xunit;

namespace Backend.Tests.WorkOrders;

public class WorkOrderSubscriberTests
{
    /// <summary>Creates the subscribers as a sink does and hands on the first work order batch it is told.</summary>
    private class ParentActor : ReceiveActor
    {
        public ParentActor(Guid tenantId, MqConfigBase config, TaskCompletionSource<MqWorkOrderMessage> received)
        {
            Context.CreateWorkOrderSubscriberActors(tenantId, new List<MqConfigBase> { config }, new Dictionary<string, IActorRef>());
            // TrySetResult keeps only the first batch; later ones from repeated publishing are
            // ignored.
            Receive<MqWorkOrderMessage>(m => received.TrySetResult(m));
        }
    }

    private const string Batch = """[{ "order": { "externalId": "WO-1", "orderNo": "1001", "startedOnUtc": "2024-05-01T08:00:00Z" } }]""";

    /// <summary>Starts the subscriber in an actor system built like the host's and publishes until the batch arrives.</summary>
    private static async Task<MqWorkOrderMessage> ReceiveAsync(Guid tenantId, MqConfigBase config, Func<Task> publish)
    {
        var sp = new ServiceCollection().BuildServiceProvider();
        using var sys = ActorSystem.Create("wo", BootstrapSetup.Create().And(DependencyResolverSetup.Create(sp)));
        // Continuations run asynchronously, so the awaiting test does not resume inside the
        // actor's message handler.
        var received = new TaskCompletionSource<MqWorkOrderMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        sys.ActorOf(Props.Create(() => new ParentActor(tenantId, config, received)));

        // The subscriber may not have subscribed yet when the batch is first published, and Redis
        // pub/sub drops messages with no listener, so publishing repeats every half second.
        await SinkTestHost.Until(() => received.Task.IsCompleted, publish);
        return await received.Task;
    }

    [Fact]
    public async Task Redis_DeliversPublishedWorkOrders()
    {
        var tenantId = Guid.NewGuid();
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        var config = new RedisSubscriberConfig { Server = "127.0.0.1", Port = 6379 };

        var message = await ReceiveAsync(tenantId, config,
            () => redis.GetSubscriber().PublishAsync(RedisChannel.Literal($"nightwatch:{tenantId}:workorder:transactions"), Batch));

        Assert.Equal("WO-1", Assert.Single(message.Payload).Order.ExternalId);
    }
}
