/*
 * Publishes broker messages to a RabbitMQ exchange through RabbitMQ.Client. StartMqClient opens a
 * connection and channel and declares a direct exchange. It declares one queue per name in
 * QueueNames.All, with an optional TTL, and binds each topic's queue to the exchange under a
 * routing key built from tenant, instance and the topic pair. Any failure in that setup closes
 * everything, so the next check or publish repeats it from scratch. A publish validates config and
 * exchange, ensures the connection and sends the JSON payload with the routing key for the
 * message's pair. All work runs synchronously and the returned tasks are already completed.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using RabbitMQ.Client;
using System.Text.Json;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Configuration.Rabbit;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Publishers;

public class MesRabbitPublisherActor : MesBaseMqPublisherActor
{
    private RabbitPublisherConfig _config;
    private IConnection _connection;
    private IModel _channel;
    private ConnectionFactory _factory;
    private string _timerKey = "mes_rabbit_publisher_actor_conn";

    public MesRabbitPublisherActor(IServiceProvider sp, MesConfig mesConfig) : base(sp, mesConfig)
    {
        _config = mesConfig?.Publisher?.Rabbit!;
    }

    protected override Task HandleBrokerPublishMessage(BrokerPublishMessageBase message)
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("RabbitMQ configuration is not valid. Can not publish");
            return Task.CompletedTask;
        }
        // Publishing needs the exchange name, so an invalid exchange section stops the publish
        // even when the rest of the config is valid.
        if (_config.Exchange?.IsValid() != true)
        {
            _log.Error("RabbitMQ Exchange configuration is not valid. Can not publish");
            return Task.CompletedTask;
        }

        // StartMqClient does all its work before returning a completed task, so the connection
        // state checked below already reflects it.
        StartMqClient();
        if (_channel == null || _connection?.IsOpen != true)
        {
            _log.Error($"Can not publish to RabbitMQ. Is Connected={_connection?.IsOpen}, Channel Initialized={_channel != null}");
            return Task.CompletedTask;
        }

        try
        {
            // ContentType is set on the message's basic properties, so consumers can tell the body
            // is JSON.
            var props = _channel.CreateBasicProperties();
            props.ContentType = "application/json";

            var payload = JsonSerializer.Serialize(message.Payload, JsonConstants.Default());
            var payloadBytes = System.Text.Encoding.UTF8.GetBytes(payload);

            _channel.BasicPublish(_config.Exchange.Name, MqPublisherConsts.RoutingKeyFor(
                MqBrokerTypes.RabbitMQ, _mesConfig!.TenantId, _mesConfig.InstanceId,
                message.RoutingKeyOrTopic.Item1, message.RoutingKeyOrTopic.Item2),
                props, payloadBytes);
        }
        catch (Exception e)
        {
            _log.Error(e, "Error while publishing to RabbitMQ.");
            return Task.CompletedTask;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Works when both fields are null; afterwards both are null, which StartMqClient treats as not
    /// connected.
    /// </summary>
    protected override Task CloseMqClient()
    {
        // The connection is closed before the channel. The channel is then closed only if it is
        // still open.
        if (_connection != null && _connection.IsOpen)
            _connection.Close();
        _connection?.Dispose();
        _connection = null;

        if (_channel != null && _channel.IsOpen)
            _channel.Close();
        _channel?.Dispose();
        _channel = null;

        return Task.CompletedTask;
    }

    protected override Task StartMqClient()
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("RabbitMQ configuration is not valid");
            return Task.CompletedTask;
        }

        // An open connection is kept; a closed or missing one leads to a full rebuild of
        // connection, channel, exchange, queues and bindings.
        if (_connection != null && _connection.IsOpen)
            return Task.CompletedTask;

        CloseMqClient();

        // Set by a failed queue declare, a failed bind or a failed connect, so partial setup is
        // torn down at the end.
        var err = false;
        try
        {
            var conn = _config!.Connection!;

            // The factory is built on the first start and reused afterwards, so connection
            // settings are read from config only once per actor.
            _factory ??= new ConnectionFactory
            {
                HostName = conn.HostName,
                VirtualHost = conn.VirtualHost,
                UserName = conn.UserName,
                Password = conn.Password,
                Port = conn.Port
            };

            _connection = _factory.CreateConnection();
            _channel = _connection.CreateModel();

            var ex = _config.Exchange!;
            var q = _config.Queue!;
            // A direct exchange delivers a message to the queues whose binding key equals its
            // routing key exactly.
            _channel.ExchangeDeclare(ex.Name, "direct", ex.Durable);

            //queue declaration is only needed by subscribers. so this part is unnecessary.
            //however just-in-case declaring quques, in order to create them if needed.
            foreach (var queueName in MqPublisherConsts.QueueNames.All)
            {
                var args = new Dictionary<string, object>();
                try
                {
                    // TTL is lifted nullable, so a null TTL compares false and no argument is
                    // added; x-message-ttl is in milliseconds.
                    if (q.TTL > 0)
                        args.Add("x-message-ttl", q.TTL.Value);

                    var q_name = MqPublisherConsts.QueueFor(
                        MqBrokerTypes.RabbitMQ, _mesConfig!.TenantId,
                        _mesConfig.InstanceId, queueName);

                    // Arguments are name, durable from config, not exclusive, not auto-delete, and
                    // the TTL arguments; a failure for one queue is logged and the loop continues
                    // with the next.
                    _channel.QueueDeclare(
                        q_name, q.Durable, false, false, args);
                }
                catch (Exception e)
                {
                    err = true;
                    _log.Error(e, "Can not declare queue. Queue:" + queueName);
                }
            }

                foreach (var topic in MqPublisherConsts.Topics.All)
            {
                try
                {
                    var queueName = MqPublisherConsts.QueueFor(
                        MqBrokerTypes.RabbitMQ, 
                        _mesConfig!.TenantId, 
                        _mesConfig.InstanceId,
                        topic.Key);
                    // This key is built the same way as the one used in
                    // HandleBrokerPublishMessage, so a message with this topic pair lands in this
                    // queue.
                    var queueRoutingKey = MqPublisherConsts.RoutingKeyFor(
                        MqBrokerTypes.RabbitMQ, 
                        _mesConfig.TenantId,
                        _mesConfig.InstanceId,
                        topic.Value.Item1, topic.Value.Item2);

                    _channel.QueueBind(queueName, ex.Name, queueRoutingKey);
                }
                catch (Exception e)
                {
                    err = true;
                    _log.Error(e, $"Can not bind queue. Queue:{topic.Key}, RoutingKey:{topic.Value}");
                }
            }
        }
        catch (Exception e)
        {
            err = true;
            _log.Error(e, "Can not start Rabbit MQ consumer");
        }

        // Even one failed queue or binding closes a connection that otherwise works, so the actor
        // stays disconnected until a later attempt sets up everything without error.
        if (err)
            CloseMqClient();

        return Task.CompletedTask;
    }
    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        // The resolver supplies IServiceProvider from the actor system's DI container, and config
        // fills the remaining constructor argument.
        return DependencyResolver.For(sys).Props<MesRabbitPublisherActor>(config);
    }
}
