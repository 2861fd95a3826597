/*
 * Listens on one tenant's Redis pub/sub channel for work-order batches and forwards each decoded
 * batch to the parent actor as an MqWorkOrderMessage. A periodic timer started in PreStart sends
 * CheckMqBrokerConnectionMessage, and each tick either makes sure a live multiplexer is subscribed
 * or drops the old one, connects anew and subscribes. The multiplexer and the bound flag are the
 * shared state, and CloseMqClient resets both together, so a new connection gets subscribed again.
 * An invalid configuration stops every tick before any connection is tried.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using Lorvilio.Mes.ActorModel.Actors.Consumers;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.ActorModel.WorkOrderConsumers.Actors;

/// <summary>
/// Per-tenant Redis pub/sub listener. A periodic timer connects when needed and keeps the tenant
/// channel subscribed.
/// </summary>
public class RedisWorkOrderSubscriberActor : ReceiveActor, IWithTimers
{
    public ITimerScheduler Timers { get; set; }
    private readonly ILoggingAdapter _log = Akka.Event.Logging.GetLogger(Context);
    private readonly RedisSubscriberConfig? _config;
    private readonly IServiceScope _scope;
    private readonly Guid _tenantId;
    private readonly IActorRef _parent;
    private ConnectionMultiplexer? _multiplexer;
    /// <summary>
    /// Set only after SubscribeAsync succeeds, so a failed subscribe is tried again on the next
    /// tick.
    /// </summary>
    private bool _isBoundToQueue = false;
    private string _timerKey = $"{Name}_conn";
    private readonly RedisChannel _channel;
    public static string Name => "nightwatch_redis_workorder_consumer_actor";

    public RedisWorkOrderSubscriberActor(IServiceProvider sp, Guid tenantId, RedisSubscriberConfig config)
    {
        // The scope lives as long as the actor and is disposed in PostStop.
        _scope = sp.CreateScope();

        _config = config;
        _tenantId = tenantId;
        // Parent is captured here because Context cannot be used from the Redis callback threads.
        _parent = Context.Parent;

        // For example, tenant 1234 gives channel "nightwatch:1234:workorder:transactions".
        _channel = RedisChannel.Literal($"nightwatch:{_tenantId}:workorder:transactions");

        // ReceiveAsync holds the mailbox until the connect and subscribe finish, so two ticks
        // never run at the same time.
        ReceiveAsync<CheckMqBrokerConnectionMessage>(_ => StartMqClient());
    }

    private async Task StartMqClient()
    {
        // A null config also stops here, because null is not equal to true.
        if (_config?.IsValid() != true)
        {
            _log.Error("Redis configuration is not valid");
            return;
        }

        // When already connected, it only makes sure the channel is subscribed; if it is still
        // bound, this returns at once.
        if (_multiplexer?.IsConnected == true)
        {
            await BindToQueue();
            return;
        }

        // A disconnected multiplexer is disposed first, so a new one is never created alongside
        // it.
        CloseMqClient();
        try
        {
            // Configuration, when set, is a StackExchange.Redis configuration string; otherwise Server:Port.
            var configuration = string.IsNullOrWhiteSpace(_config.Configuration) ? $"{_config.Server}:{_config.Port}" : _config.Configuration;
            _multiplexer = await ConnectionMultiplexer.ConnectAsync(configuration, options =>
            {
                options.User = _config.Username;
                options.Password = _config.Password;
                // AbortOnConnectFail makes ConnectAsync throw when the first connect fails;
                // _multiplexer then stays null and the next tick starts over.
                options.AbortOnConnectFail = true;
            });
            await BindToQueue();
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not connect to Redis server");
        }
    }

    private async Task BindToQueue()
    {
        // The multiplexer itself subscribes again after a reconnect.
        if (_isBoundToQueue)
            return;

        try
        {
            await _multiplexer!.GetSubscriber().SubscribeAsync(_channel, RedisReceiveHandler);
            _isBoundToQueue = true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not subscribe to channel. Channel={_channel}");
        }
    }

    /// <summary>
    /// Runs on a Redis client thread, not in the actor mailbox: it only Tells. A malformed batch is
    /// logged and dropped.
    /// </summary>
    private void RedisReceiveHandler(RedisChannel channel, RedisValue value)
    {
        try
        {
            // Options are built again for every message, with DataReadingObjectValueConverter
            // added to the defaults.
            var options = Lorvilio.NightWatch.Commons.JsonConstants.Default();
            options.Converters.Add(new Lorvilio.NightWatch.Commons.DataReadingObjectValueConverter());

            var payload = JsonSerializer.Deserialize<MesExternalWorkOrderPayload[]>(value.ToString(), options);
            // A JSON null literal deserializes to null and is dropped without telling the parent.
            if (payload == null)
                return;

            _parent.Tell(new MqWorkOrderMessage { Payload = payload });
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not receive message from Redis");
        }
    }

    private void CloseMqClient()
    {
        _multiplexer?.Dispose();
        _multiplexer = null;
        _isBoundToQueue = false;
    }

    protected override void PreStart()
    {
        // Without a config the check runs every 5 seconds; the first one fires 10 ms after start.
        var checkMqServerConnIn = TimeSpan.FromSeconds(_config?.CheckConnectionIntervalInSeconds ?? 5);
        var startAfter = TimeSpan.FromMilliseconds(10);

        Timers?.StartPeriodicTimer(_timerKey, new CheckMqBrokerConnectionMessage(), startAfter, checkMqServerConnIn);
        base.PreStart();
    }

    protected override void PostStop()
    {
        // Disposing the multiplexer also ends the subscription, and the DI scope is released after
        // it.
        CloseMqClient();
        _scope?.Dispose();
    }

    public static Props CreateProps(ActorSystem sys, Guid tenantId, RedisSubscriberConfig config)
    {
        // Akka.DependencyInjection supplies the IServiceProvider, and tenantId and config fill the
        // remaining constructor arguments.
        return Akka.DependencyInjection.DependencyResolver
                                    .For(sys)
                                    .Props<RedisWorkOrderSubscriberActor>(tenantId, config);
    }
}
