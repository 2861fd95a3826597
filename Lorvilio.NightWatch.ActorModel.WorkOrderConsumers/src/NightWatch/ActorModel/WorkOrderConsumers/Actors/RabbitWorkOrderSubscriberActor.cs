/*
 * Binds a tenant-specific RabbitMQ queue to the nightwatch exchange, consumes it and forwards each
 * decoded work-order batch to the parent actor as an MqWorkOrderMessage. As in the MQTT
 * subscriber, a periodic CheckMqBrokerConnectionMessage timer drives connection upkeep. An open
 * connection and channel only get their binding rechecked; otherwise everything is closed and a
 * new connection, channel, binding and consumer are created. Deliveries arrive on the consumer's
 * Received event from the client library and reach the parent through a reference captured in the
 * constructor. Stopping cancels the timer and closes the connection and channel, then disposes the
 * DI scope.
 */
using System;
using System.Text;
using System.Text.Json;
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Lorvilio.Mes.ActorModel.Actors.Consumers;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Models.Sinks;


namespace Lorvilio.NightWatch.ActorModel.WorkOrderConsumers.Actors;

public class RabbitWorkOrderSubscriberActor : ReceiveActor, IWithTimers
{
    public ITimerScheduler Timers { get; set; }
    private readonly ILoggingAdapter _log = Akka.Event.Logging.GetLogger(Context);
    private readonly RabbitSubscriberConfig? _config;
    private readonly IServiceScope _scope;
    private readonly IActorRef _self;
    /// <summary>
    /// Captured in the constructor because the Received event runs outside the actor's message
    /// processing.
    /// </summary>
    private readonly IActorRef _parent;
    private readonly Guid _tenantId;
    private IConnection _connection;
    private IModel _channel;
    /// <summary>
    /// Built on the first connect and reused for every reconnect.
    /// </summary>
    private ConnectionFactory _factory;
    private EventingBasicConsumer? _consumer;
    /// <summary>
    /// True after QueueBind succeeds on the current channel. CloseMqClient and a failed
    /// precondition in BindToQueue reset it.
    /// </summary>
    private bool _isBoundToQueue = false;
    private string _timerKey = $"{Name}_conn";

    private readonly string _queueName;
    private readonly string _exchangeName;
    private readonly string _routingKey;

    public static string Name => "nightwatch_rabbit_workorder_consumer_actor";

    public RabbitWorkOrderSubscriberActor(IServiceProvider sp, Guid tenantId, RabbitSubscriberConfig config)
    {
        _scope = sp.CreateScope();

        _config = config;
        _self = Self;
        _parent = Context.Parent;
        _tenantId = tenantId;
        _exchangeName = "nightwatch";
        // Example: a tenant Guid g gives routing key workorder_g and queue
        // workorder_transactions_g. The queue and exchange are not declared here, only bound.
        _routingKey = $"workorder_{_tenantId}";
        _queueName = $"workorder_transactions_{_tenantId}";

        // With a synchronous Receive, the blocking connect runs inside message processing, so
        // timer ticks queue up behind it.
        Receive<CheckMqBrokerConnectionMessage>(HandleCheckMqBrokerConnectionMessage);
    }

    private void HandleCheckMqBrokerConnectionMessage(CheckMqBrokerConnectionMessage obj)
    {
        StartMqClient();
    }

    private void CloseMqClient()
    {
        if (_consumer != null)
        {
            // Detaching the handler stops further deliveries from reaching the parent once closing
            // starts.
            _consumer.Received -= _consumer_Received;
        }
        // The connection is closed before the channel, so the channel may already be closed by the
        // time it is checked.
        if (_connection != null && _connection.IsOpen)
        {
            _connection.Close();
        }
        _connection?.Dispose();
        _connection = null;
        if (_channel != null && _channel.IsOpen)
        {
            _channel.Close();
        }
        _channel?.Dispose();
        _channel = null;
        // Cleared so the next channel is bound again rather than skipped.
        _isBoundToQueue = false;
    }
    private void StartMqClient()
    {
        if (!_config.IsValid())
        {
            _log.Error("RabbitMQ configuration is not valid");
            return;
        }

        // An open connection with an open channel is kept; only the binding is rechecked.
        if (_connection != null && _connection.IsOpen && _channel != null && _channel.IsOpen)
        {
            BindToQueue();
            return;
        }

        CloseMqClient();
        try
        {
            // The port falls back to 5672, the standard AMQP port.
            _factory ??= new ConnectionFactory
            {
                HostName = _config.Server,
                VirtualHost = _config.VirtualHost,
                UserName = _config.Username,
                Password = _config.Password,
                Port = _config.Port ?? 5672
            };

            _connection = _factory.CreateConnection();
            _channel = _connection.CreateModel();
            // Binding runs before the consumer starts. A bind failure is only logged, and
            // consumption of the queue still begins.
            BindToQueue();
            _consumer = new EventingBasicConsumer(_channel);
            _consumer.Received += _consumer_Received;
            // With autoAck the broker treats each message as acknowledged on delivery, so the
            // handler sends no acknowledgement.
            _channel.BasicConsume(_queueName, autoAck: true, _consumer);
        }
        catch (Exception ex)
        {
            // Connection failures are only logged; the next timer tick retries.
            _log.Error(ex, "Can not start Rabbit MQ consumer");
        }
    }

    private void UnbindFromQueue()
    {
        if (_config == null)
            return;

        try
        {
            // Removes the current binding so that BindToQueue can recreate it. Any error here,
            // such as a missing binding, is only logged.
            _channel.QueueUnbind(_queueName, _exchangeName, _routingKey);

        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not unbind from queue. Is Connection Open = {_connection?.IsOpen}, Channel Is Open: {_channel != null}, Queue={_queueName}, Exchange={_exchangeName}, RoutingKey={_routingKey}");
        }
    }
    private bool BindToQueue()
    {
        // Without a config, a channel or an open connection, the flag is cleared so a later tick
        // binds again.
        if (_config == null || _channel == null || _connection?.IsOpen != true)
        {
            _log.Error($"Can not bind to queue. Is Connection Open = {_connection?.IsOpen}, Channel Is Open: {_channel != null}, Queue={_queueName}, Exchange={_exchangeName}, RoutingKey={_routingKey}");
            _isBoundToQueue = false;
            return false;
        }

        if (_isBoundToQueue)
            return true;

        UnbindFromQueue();
        try
        {
            _channel.QueueBind(_queueName, _exchangeName, _routingKey);
            _isBoundToQueue = true;
            return true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not bind to queue. Queue={_queueName}, Exchange={_exchangeName}, RoutingKey={_routingKey}");
        }
        return false;
    }

    private void _consumer_Received(object? sender, BasicDeliverEventArgs e)
    {
        var body = e.Body.ToArray();

        // Empty bodies and empty strings are ignored, and nothing is forwarded for them.
        if (body.Length == 0)
        {
            return;
        }

        var msgStr = Encoding.UTF8.GetString(body);
        if (string.IsNullOrEmpty(msgStr))
        {
            return;
        }

        var options = Lorvilio.NightWatch.Commons.JsonConstants.Default();
        options.Converters.Add(new Lorvilio.NightWatch.Commons.DataReadingObjectValueConverter());

        // Uses the same array format and converter as the MQTT subscriber. A JSON null is dropped.
        var payload = JsonSerializer.Deserialize<Models.WorkOrder.MesExternalWorkOrderPayload[]>(msgStr, options);
        if (payload == null)
        {
            return;
        }
        var message = new MqWorkOrderMessage
        {
            Payload = payload
        };
        _parent.Tell(message);
    }

    protected override void PreStart()
    {
        // The first tick comes after 10 ms, then one every CheckConnectionIntervalInSeconds,
        // defaulting to 5 seconds.
        var checkMqServerConnIn = TimeSpan.FromSeconds(_config?.CheckConnectionIntervalInSeconds ?? 5);
        var startAfter = TimeSpan.FromMilliseconds(10);

        Timers?.StartPeriodicTimer(_timerKey, new CheckMqBrokerConnectionMessage(), startAfter, checkMqServerConnIn);
        base.PreStart();
    }
    public override void AroundPostStop()
    {
        // The timer is cancelled before closing so no tick reconnects during shutdown, and the
        // connection is closed before PostStop disposes the scope.
        Timers?.Cancel(_timerKey);
        CloseMqClient();

        base.AroundPostStop();
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
    }


    public static Props CreateProps(ActorSystem sys, Guid tenantId, RabbitSubscriberConfig config)
    {
        // The DI resolver provides the IServiceProvider, and tenantId and config are passed on to
        // the constructor.
        return Akka.DependencyInjection.DependencyResolver
                                    .For(sys)
                                    .Props<RabbitWorkOrderSubscriberActor>(tenantId, config);
    }

}
