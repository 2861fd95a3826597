/*
 * Publishes collector readings and alerts for one tenant and instance to RabbitMQ, as set out by a
 * sink config. Each handler first filters on the sink kind: Integration sinks take readings, and
 * Alert sinks take reading and device alerts. The handler then opens the connection lazily through
 * StartMqClient and turns the payload into messages that each carry an exchange, a routing key and
 * a body. Each message is published as JSON, and a failed publish is logged without stopping the
 * others. The connection and channel are shared mutable state, rebuilt when not open and released
 * on stop and before a restart.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using RabbitMQ.Client;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Support;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;
using DeviceAlertStatusResult = Lorvilio.NightWatch.Models.Alerts.DeviceAlertStatusResult;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;

public class RabbitSinkActor : ReceiveActor
{
    /// <summary>
    /// The logger comes from Context, which is available here because field initializers run during
    /// actor construction.
    /// </summary>
    private readonly ILoggingAdapter _log = Context.GetLogger();
    private readonly RabbitSinkConfig _config;
    private readonly Guid _tenantId;
    private readonly Guid _instanceId;
    /// <summary>
    /// The connection and channel stay null until the first message that needs publishing calls
    /// StartMqClient.
    /// </summary>
    private IConnection? _connection;
    private IModel? _channel;
    /// <summary>
    /// The factory is built once from the config and reused for every reconnect.
    /// </summary>
    private ConnectionFactory? _factory;

    public RabbitSinkActor(Guid tenantId, Guid instanceId, RabbitSinkConfig rabbitConfig)
    {
        _config = rabbitConfig;
        _tenantId = tenantId;
        _instanceId = instanceId;
        // Only these three message types are handled; anything else goes unhandled through
        // ReceiveActor.
        Receive<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
        Receive<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
        Receive<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
    }

    private void HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
    {
        // Readings are published only by Integration sinks; other kinds ignore them at debug
        // level.
        if (_config.SinkKind != SinkKinds.Integration)
        {
            _log.Debug($"{Self.Path.Name} received DataReceivedFromCollectorEvent but sink kind is not Integration. Will not publish to RabbitMQ. TenantId={_tenantId}");
            return;
        }
        // The connection is opened before the payload is checked, so a null payload still opens a
        // connection on first use.
        StartMqClient();
        if (_channel == null)
        {
            _log.Debug($"{Self.Path.Name} received DataReceivedFromCollectorEvent but channel is null. Will not publish to RabbitMQ. TenantId={_tenantId}");
            return;
        }

        // The null-conditional check also covers a null message as well as a null payload.
        if (message?.Payload == null)
        {
            _log.Debug($"Can not publish readings to RabbitMQ. Message or NumericReadingResult is null. TenantId={_tenantId}");
            return;
        }
        
        var rabbitMessages = message.Payload.TransformRabbit(_tenantId, _instanceId, _config.Topics , _config.SinkKind);
        // HasItems treats both null and empty results as nothing to publish.
        if (!rabbitMessages.HasItems())
        {
            _log.Debug($"Can not publish readings to RabbitMQ. NumericReadingResult transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }
        // Each message is published on its own; a failure is logged at debug and the loop moves
        // on, with no retry.
        foreach (var msg in rabbitMessages)
        {
            // New properties are created for every message, each marked as JSON.
            var properties = _channel.CreateBasicProperties();
            properties.ContentType = "application/json";
            try
            {
                _channel.BasicPublish(msg.Exchange, msg.RoutingKey, properties, msg.Body);
            }
            catch (Exception e)
            {
                _log.Debug(e, $"Error while publishing readings to RabbitMQ. TenantId={_tenantId} ");
            }
        }
    }

    private void HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            _log.Debug($"{Self.Path.Name} received DeliverAlertMessageToSink but sink kind is not Alert. Will not publish to RabbitMQ. TenantId={_tenantId}");
            return;
        }
        // The handler returns silently when no topic has an alert publish type other than None,
        // and in that case no connection is opened.
        if(!_config.Topics.Any(x=>x.AlertPublishType.HasValue && x.AlertPublishType != AlertPublishTypes.None)) return;
        StartMqClient();

        // This check runs after StartMqClient, so even a null message triggers a connection.
        if (message == null)
        {
            _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
            return;
        }
        if(!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
            return;
        }

        if (_channel == null)
        {
            _log.Debug($"{Self.Path.Name} received DeliverAlertMessageToSink but channel is not null. Will not publish to RabbitMQ. TenantId={_tenantId}");
            return;
        }

        // The TryParse result is ignored, and the parsed value goes straight into the comparison
        // below.
        Guid.TryParse(message.SinkUid, out var messageSinkUid);
        // A message is published only when its SinkUid matches this sink's Uid, so alerts routed
        // to another sink are dropped.
        if (_config.Uid != messageSinkUid)
        {
            _log.Debug($"{GetType().Name} - {messageSinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        // The alert results are converted before going through the same TransformRabbit used for
        // readings.
        var rabbitMessages =message.Alerts.FromAlertStatusResults()
            .TransformRabbit(_tenantId, _instanceId, _config.Topics, _config.SinkKind);
        if (!rabbitMessages.HasItems())
        {
            _log.Debug($"Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }
        foreach (var msg in rabbitMessages)
        {
            var properties = _channel.CreateBasicProperties();
            properties.ContentType = "application/json";
            try
            {
                _channel.BasicPublish(msg.Exchange, msg.RoutingKey, properties, msg.Body);
            }
            catch (Exception e)
            {
                _log.Debug(e, $"Error while publishing alerts to RabbitMQ. TenantId={_tenantId}");
            }
        }
    }
    /// <summary>
    /// Follows the reading-alert handler step by step, except that it gates on
    /// DeviceAlertPublishType instead of AlertPublishType.
    /// </summary>
    private void HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            _log.Debug($"{Self.Path.Name} received DeliverAlertMessageToSink but sink kind is not Alert. Will not publish to RabbitMQ. TenantId={_tenantId}");
            return;
        }
        // With no topic enabled for device alerts, the handler returns before connecting.
        if (!_config.Topics.Any(x => x.DeviceAlertPublishType.HasValue && x.DeviceAlertPublishType != DeviceAlertPublishTypes.None)) return;
        StartMqClient();

        if (message == null)
        {
            _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
            return;
        }
        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
            return;
        }

        if (_channel == null)
        {
            _log.Debug($"{Self.Path.Name} received DeliverAlertMessageToSink but channel is not null. Will not publish to RabbitMQ. TenantId={_tenantId}");
            return;
        }

        Guid.TryParse(message.SinkUid, out var messageSinkUid);
        if (_config.Uid != messageSinkUid)
        {
            _log.Debug($"{GetType().Name} - {messageSinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        var rabbitMessages = message.Alerts.FromAlertStatusResults()
            .TransformRabbit(_tenantId, _instanceId, _config.Topics, _config.SinkKind);
        if (!rabbitMessages.HasItems())
        {
            _log.Debug($"Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }
        foreach (var msg in rabbitMessages)
        {
            var properties = _channel.CreateBasicProperties();
            properties.ContentType = "application/json";
            try
            {
                _channel.BasicPublish(msg.Exchange, msg.RoutingKey, properties, msg.Body);
            }
            catch (Exception e)
            {
                _log.Debug(e, $"Error while publishing alerts to RabbitMQ. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Does nothing while the connection is open; otherwise it tears down any stale state,
    /// reconnects and redeclares the topology on the new channel.
    /// </summary>
    private void StartMqClient()
    {
        if (_connection != null && _connection.IsOpen) return;
        CloseMqClient();
        // The port falls back to 5672, the standard AMQP port, when the config leaves it null.
        _factory ??= new ConnectionFactory
        {
            HostName = _config.Server,
            VirtualHost = _config.VirtualHost,
            UserName = _config.Username,
            Password = _config.Password,
            Port = _config.Port ?? 5672
        };
        // Exceptions from CreateConnection or CreateModel are not caught here, so they reach the
        // calling handler and then actor supervision.
        _connection = _factory.CreateConnection();
        _channel = _connection.CreateModel();
        foreach (var topic in _config.Topics)
        {
            var args = new Dictionary<string, object>();
            // For any sink kind other than Integration this uses the alert publish type; the device
            // alert queue is declared and bound below when its code differs.
            var publishType = _config.SinkKind == SinkKinds.Integration
                ? topic.PublishType.GetCode()
                : topic.AlertPublishType.GetCode();

            // The routing key and queue name come from the same call with the same arguments, so
            // each queue is bound under its own name.
            var routingKey = topic.QueueName(_tenantId, _instanceId, _config.SinkKind, publishType);
            var queueName = topic.QueueName(_tenantId, _instanceId, _config.SinkKind, publishType);
            try
            {
                _channel.ExchangeDeclare(topic.ExchangeName, "direct", topic.ExchangeDurable,topic.ExchangeAutoDelete);
                // A TTL is set only when the value is positive. For example, 60000 makes messages
                // expire after 60 seconds, while null or 0 leaves args empty.
                if (topic.QueueMessageTtlInMilliseconds is > 0)
                    args.Add("x-message-ttl", topic.QueueMessageTtlInMilliseconds.Value);
                _channel.QueueDeclare(queueName, topic.QueueDurable, topic.QueueExclusive, topic.QueueAutoDelete, args);
                _channel.QueueBind(queueName, topic.ExchangeName, routingKey);
                var deviceAlertPublishType = topic.DeviceAlertPublishType.GetCode();
                // A second queue is added only for non-Integration sinks whose device alert type
                // is not None and whose code differs from the alert code. When the two codes are
                // equal, the queue declared above already carries both kinds of alert.
                if (_config.SinkKind != SinkKinds.Integration && topic.DeviceAlertPublishType != DeviceAlertPublishTypes.None && deviceAlertPublishType != publishType)
                {
                    var deviceAlertQueueName = topic.QueueName(_tenantId, _instanceId, _config.SinkKind, deviceAlertPublishType);
                    // The device alert queue reuses the topic's durability, exclusivity,
                    // auto-delete and TTL arguments.
                    _channel.QueueDeclare(deviceAlertQueueName, topic.QueueDurable, topic.QueueExclusive, topic.QueueAutoDelete, args);
                    // As with the main queue, this one is bound under its own name as the routing
                    // key.
                    _channel.QueueBind(deviceAlertQueueName, topic.ExchangeName, deviceAlertQueueName);
                }
            }
            catch (Exception e)
            {
                // A declare or bind failure affects only this topic; the loop continues and the
                // connection stays open for the other topics.
                _log.Error(e, $"Can not declare exchange/queue and bind them. Exchange:{topic.ExchangeName}, QueueName:{queueName}. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Closes each object if it is open and disposes it, then nulls both fields so the next
    /// StartMqClient rebuilds from scratch.
    /// </summary>
    private void CloseMqClient()
    {
        if (_connection != null && _connection.IsOpen)
            _connection.Close();
        _connection?.Dispose();
        _connection = null;
        if (_channel != null && _channel.IsOpen)
            _channel.Close();
        _channel?.Dispose();
        _channel = null;
    }

    public override void AroundPostStop()
    {
        // Releases the broker connection when the actor stops, before the base stop logic runs.
        CloseMqClient();
        base.AroundPostStop();
    }

    protected override void PreRestart(Exception reason, object message)
    {
        // Releases the connection before a restart so the failed instance does not leave it open;
        // the new instance reconnects lazily.
        CloseMqClient();
        base.PreRestart(reason, message);
    }
    
    /// <summary>
    /// Builds Props through the dependency resolver, which passes tenantId, instanceId and config
    /// on to the constructor.
    /// </summary>
    public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, RabbitSinkConfig config) =>
        DependencyResolver.For(sys).Props<RabbitSinkActor>(tenantId, instanceId, config);
}
