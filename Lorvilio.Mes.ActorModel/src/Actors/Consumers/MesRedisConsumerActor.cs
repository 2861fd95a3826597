/*
 * Connects a StackExchange.Redis multiplexer with the configured server and credentials,
 * subscribes it to the tenant channel, and forwards each decoded batch to the actor itself. The
 * start, stop, bind and unbind hooks share _multiplexer and _isBoundToQueue. StopAsync closes and
 * disposes the multiplexer and clears the flag, so the next start reconnects and subscribes again.
 * The message handler runs outside the actor and only Tells _self.
 */
using System.Text.Json;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using StackExchange.Redis;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Configuration.Redis;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Consumers;

/// <summary>
/// Consumes machine data (ReadingPayload arrays) for the configured tenant from the Redis channel
/// "trexmes:{tenant}:consumer".
/// </summary>
public class MesRedisConsumerActor : MesBaseMqConsumerActor
{
    private readonly RedisConsumerConfig _config;
    private readonly RedisChannel _channel;
    private ConnectionMultiplexer _multiplexer;
    private bool _isBoundToQueue;

    public MesRedisConsumerActor(IServiceProvider sp, MesConfig mesConfig) : base(sp, mesConfig)
    {
        _config = mesConfig?.Consumer?.Redis;
        // Literal makes the channel name match exactly rather than as a pattern. A missing Redis
        // section still sets the readonly field, and StartAsync returns at the validity check
        // before using it.
        _channel = RedisChannel.Literal(_config?.Topic(mesConfig.TenantId) ?? string.Empty);
    }

    protected override async Task StartAsync()
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("Redis consumer configuration is not valid");
            return;
        }

        // A connected multiplexer is kept, and the call only makes sure of the subscription.
        if (_multiplexer?.IsConnected == true)
        {
            await BindToQueueAsync();
            return;
        }

        await StopAsync();
        try
        {
            var conn = _config.Connection;
            // Server is parsed as a StackExchange.Redis configuration string. The callback then
            // sets the user and password on the parsed options before connecting.
            _multiplexer = await ConnectionMultiplexer.ConnectAsync(conn.Server, options =>
            {
                options.User = conn.UserName;
                options.Password = conn.Password;
            });
            await BindToQueueAsync();
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not connect to Redis server");
        }
    }

    protected override async Task StopAsync()
    {
        // The multiplexer is closed only while connected. Dispose and the resets run either way.
        if (_multiplexer?.IsConnected == true)
            await _multiplexer.CloseAsync();
        _multiplexer?.Dispose();
        _multiplexer = null;
        _isBoundToQueue = false;
    }

    protected override async Task UnbindFromQueueAsync()
    {
        try
        {
            // With no multiplexer there is nothing to unsubscribe.
            if (_multiplexer != null)
                await _multiplexer.GetSubscriber().UnsubscribeAsync(_channel);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not unsubscribe from channel. Channel={_channel}");
        }
    }

    protected override async Task<bool> BindToQueueAsync()
    {
        // The multiplexer itself subscribes again after a reconnect.
        if (_isBoundToQueue)
            return true;

        try
        {
            // The handler is registered together with the subscription and is invoked for each
            // message published on the channel.
            await _multiplexer!.GetSubscriber().SubscribeAsync(_channel, RedisReceiveHandler);
            _isBoundToQueue = true;
            return true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not subscribe to channel. Channel={_channel}");
        }
        return false;
    }

    /// <summary>
    /// Runs on a Redis client thread: it only Tells. A malformed batch is logged and dropped.
    /// </summary>
    private void RedisReceiveHandler(RedisChannel channel, RedisValue value)
    {
        try
        {
            var options = JsonConstants.Default();
            options.Converters.Add(new DataReadingObjectValueConverter());

            // value.ToString() gives the message text. A JSON null yields null and is dropped,
            // while invalid JSON throws and is logged below.
            var payload = JsonSerializer.Deserialize<ReadingPayload[]>(value.ToString(), options);
            if (payload != null)
                _self.Tell(new MqDataReadingMessage { Payload = payload });
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not receive message from Redis");
        }
    }

    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        // The dependency resolver supplies the IServiceProvider argument, and config fills the
        // MesConfig constructor parameter.
        return DependencyResolver.For(sys).Props<MesRedisConsumerActor>(config);
    }
}
