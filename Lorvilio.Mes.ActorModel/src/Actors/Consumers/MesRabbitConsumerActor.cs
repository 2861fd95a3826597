/*
 * Opens a RabbitMQ connection and channel, binds the tenant queue to the configured exchange with
 * the tenant routing key, and consumes the queue with automatic acknowledgement. Each decoded
 * batch is forwarded to the actor itself. The connection, channel, consumer, cached factory and
 * _isBoundToQueue are shared by the start, stop, bind and unbind hooks. StopAsync clears all of
 * them except the factory, so a restart reconnects with the settings captured on the first start.
 * The delivery handler runs outside the actor and only Tells _self.
 */
using System.Text;
using System.Text.Json;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Configuration.Rabbit;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Consumers;

/// <summary>
/// Consumes machine data (ReadingPayload arrays) for the configured tenant from the RabbitMQ queue
/// "trexmes_{tenant}_consumer", bound to the exchange of the consumer config under the same key.
/// </summary>
public class MesRabbitConsumerActor : MesBaseMqConsumerActor
{
    private readonly RabbitConsumerConfig _config;
    private readonly string _queueName;
    private readonly string _routingKey;
    private IConnection _connection;
    private IModel _channel;
    private ConnectionFactory _factory;
    private EventingBasicConsumer _consumer;
    private bool _isBoundToQueue;

    public MesRabbitConsumerActor(IServiceProvider sp, MesConfig mesConfig) : base(sp, mesConfig)
    {
        _config = mesConfig?.Consumer?.Rabbit;
        // The queue name and routing key are worked out once from the tenant. Without a Rabbit
        // section they stay null, and StartAsync returns at the validity check before they are
        // used.
        _queueName = _config?.QueueName(mesConfig.TenantId);
        _routingKey = _config?.RoutingKey(mesConfig.TenantId);
    }

    protected override async Task StartAsync()
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("RabbitMQ consumer configuration is not valid");
            return;
        }

        // An open connection with an open channel is kept; the tick only makes sure the queue is bound.
        if (_connection?.IsOpen == true && _channel?.IsOpen == true)
        {
            await BindToQueueAsync();
            return;
        }

        // A half-open leftover, such as an open connection with a closed channel, is torn down
        // before reconnecting.
        await StopAsync();
        try
        {
            var conn = _config.Connection;
            // ??= builds the factory only on the first start, so the connection settings are read
            // once and reused on every reconnect.
            _factory ??= new ConnectionFactory
            {
                HostName = conn.HostName,
                VirtualHost = conn.VirtualHost,
                UserName = conn.UserName,
                Password = conn.Password,
                Port = conn.Port
            };

            // If the broker cannot be reached, these calls throw. The catch below logs the error,
            // and the next StartAsync finds no connection and tries again.
            _connection = _factory.CreateConnection();
            _channel = _connection.CreateModel();
            // Like the work-order subscribers, the exchange and queue are only bound, never
            // declared: both must already exist on the broker.
            await BindToQueueAsync();

            _consumer = new EventingBasicConsumer(_channel);
            _consumer.Received += _consumer_Received;
            // With autoAck set to true, the broker counts a message as delivered when it sends it,
            // so a batch that fails to parse is not redelivered.
            _channel.BasicConsume(_queueName, autoAck: true, _consumer);
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not start Rabbit MQ consumer");
        }
    }

    protected override Task StopAsync()
    {
        if (_consumer != null)
            _consumer.Received -= _consumer_Received;
        _consumer = null;

        // Close is called only on an open connection. Dispose and the null reset run either way.
        if (_connection != null && _connection.IsOpen)
            _connection.Close();
        _connection?.Dispose();
        _connection = null;

        _channel?.Dispose();
        _channel = null;
        // Clearing the flag makes the next BindToQueueAsync bind again on the new channel.
        _isBoundToQueue = false;
        return Task.CompletedTask;
    }

    protected override Task UnbindFromQueueAsync()
    {
        try
        {
            // QueueUnbind removes only the binding for this exchange and routing key. The queue
            // and its messages stay.
            _channel?.QueueUnbind(_queueName, _config.ExchangeName, _routingKey);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not unbind from queue. Queue={_queueName}, Exchange={_config?.ExchangeName}, RoutingKey={_routingKey}");
        }
        return Task.CompletedTask;
    }

    protected override async Task<bool> BindToQueueAsync()
    {
        // Binding needs a channel and an open connection. Otherwise the flag is cleared, so the
        // next successful attempt runs the bind in full.
        if (_channel == null || _connection?.IsOpen != true)
        {
            _log.Error($"Can not bind to queue. Is Connection Open = {_connection?.IsOpen}, Queue={_queueName}");
            _isBoundToQueue = false;
            return false;
        }

        if (_isBoundToQueue)
            return true;

        // The old binding for this key is removed first, and unbind errors are only logged, so
        // they never stop the bind.
        await UnbindFromQueueAsync();
        try
        {
            _channel.QueueBind(_queueName, _config.ExchangeName, _routingKey);
            _isBoundToQueue = true;
            return true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not bind to queue. Queue={_queueName}, Exchange={_config.ExchangeName}, RoutingKey={_routingKey}");
        }
        return false;
    }

    /// <summary>
    /// Runs on a RabbitMQ client thread: it only Tells. A malformed batch is logged and dropped.
    /// </summary>
    private void _consumer_Received(object sender, BasicDeliverEventArgs e)
    {
        try
        {
            // ToArray copies the delivered body out before it is decoded as UTF-8.
            var msgStr = Encoding.UTF8.GetString(e.Body.ToArray());
            // An empty body is skipped before parsing, so it is not logged as a parse error.
            if (string.IsNullOrEmpty(msgStr))
                return;

            var options = JsonConstants.Default();
            options.Converters.Add(new DataReadingObjectValueConverter());

            var payload = JsonSerializer.Deserialize<ReadingPayload[]>(msgStr, options);
            // A JSON null literal yields null and is dropped quietly, while invalid JSON throws
            // and is logged below.
            if (payload == null)
                return;

            _self.Tell(new MqDataReadingMessage { Payload = payload });
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not receive message from RabbitMQ");
        }
    }

    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        // The dependency resolver supplies the IServiceProvider argument, and config fills the
        // MesConfig constructor parameter.
        return DependencyResolver.For(sys).Props<MesRabbitConsumerActor>(config);
    }
}
