/*
 * Publishes broker messages to Redis pub/sub through StackExchange.Redis. StartMqClient connects a
 * ConnectionMultiplexer, named with an id unique to this actor instance, and keeps its subscriber.
 * Each publish validates the config, ensures the connection and serializes the payload to JSON. It
 * then publishes it on a literal channel named from tenant, instance and the message's topic pair.
 * Redis pub/sub does not store messages, so clients not subscribed at that moment do not get them.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using StackExchange.Redis;
using System.Text.Json;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Configuration.Redis;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Publishers;

public class MesRedisPublisherActor : MesBaseMqPublisherActor
{
    private readonly RedisPublisherConfig _config;
    private ConnectionMultiplexer _multiplexer;
    private ISubscriber _subscriber;
    private readonly string _clientId;
    private string _timerKey = "mes_redis_publisher_actor_conn";

    public MesRedisPublisherActor(IServiceProvider sp, MesConfig mesConfig) : base(sp, mesConfig)
    {
        _config = mesConfig?.Publisher?.Redis;
        // A new GUID per actor instance gives each connection its own client name on the server.
        _clientId = $"LorvilioCoreMes_Publisher_{Guid.NewGuid()}";
    }

    protected override async Task HandleBrokerPublishMessage(BrokerPublishMessageBase message)
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("Redis configuration is not valid. Can not publish");
            return;
        }

        await StartMqClient();
        if (_multiplexer?.IsConnected != true)
        {
            _log.Error("Can not publish to Redis.");
            return;
        }

        try
        {
            var payload = JsonSerializer.Serialize(message.Payload, JsonConstants.Default());

            var topic = MqPublisherConsts.TopicFor(
                MqBrokerTypes.Redis,
                _mesConfig!.TenantId, _mesConfig.InstanceId, message.RoutingKeyOrTopic.Item1, message.RoutingKeyOrTopic.Item2);

            // Literal mode keeps characters such as '*' in the topic from being read as a channel
            // pattern.
            var chanel = new RedisChannel(topic, RedisChannel.PatternMode.Literal);
            var redisValue = new RedisValue(payload);

            // With FireAndForget the call returns without waiting for the server's reply.
            var count = await _subscriber.PublishAsync(chanel, redisValue, CommandFlags.FireAndForget);
            if (count == 0)
                _log.Debug("Reading published to zero Redis subscribers.");
        }
        catch (Exception e)
        {
            _log.Error(e, "Error while publishing to Redis.");
            return;
        }
    }

    protected override async Task StartMqClient()
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("Redis configuration is not valid");
            return;
        }

        // A multiplexer that exists but is disconnected is disposed here and replaced by a
        // new ConnectAsync.
        if (_multiplexer?.IsConnected == true)
            return;

        _multiplexer?.Dispose();
        _multiplexer = null;

        var conn = _config!.Connection!;

        try
        {
            // The server string comes from config as it stands; the callback adds client name and
            // credentials. If the connect throws, _multiplexer stays null and the next check or
            // publish tries again.
            _multiplexer = await ConnectionMultiplexer.ConnectAsync(conn.Server, options =>
            {
                options.ClientName = _clientId;
                options.Password = conn.Password;
                options.User = conn.UserName;
            });

            // _subscriber is set only after a successful connect, and publish uses it only when
            // the multiplexer reports it is connected.
            _subscriber = _multiplexer.GetSubscriber();
        }
        catch (Exception e)
        {
            _log.Error(e, $"Can not connect to Redis. {_config}");
        }
    }

    protected override async Task CloseMqClient()
    {
        // Only a connected multiplexer is closed first; one in any state is disposed, and the
        // field is cleared so StartMqClient reconnects.
        if (_multiplexer?.IsConnected == true)
        {
            await _multiplexer.CloseAsync();
        }

        _multiplexer?.Dispose();
        _multiplexer = null;
    }

    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        return DependencyResolver.For(sys).Props<MesRedisPublisherActor>(config);
    }
}
