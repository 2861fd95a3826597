/*
 * Publishes collector readings and alert batches to an MQTT broker through a managed MQTTnet
 * client owned by one actor. Each of the three handlers first checks that the configured sink kind
 * and topics suit the message, then makes sure the client is started, turns the payload into MQTT
 * messages using the configured topics and enqueues them one by one. The client is built lazily on
 * the first qualifying message and rebuilt whenever it is found not started. It is stopped and
 * disposed when the actor stops or before it restarts. The handlers are registered with
 * ReceiveAsync, so messages are processed one at a time and client setup never overlaps.
 */
using Akka.Event;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using MQTTnet;
using MQTTnet.Client;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models;
using Akka.DependencyInjection;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.ActorModel.Commons;
using Akka.Actor;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Models.Alerts;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;

public class MqttSinkActor : ReceiveActor
{
    private readonly MqttSinkConfig _config;
    private readonly Guid _tenantId;
    private readonly Guid _instanceId;
    /// <summary>
    /// Null until the first qualifying message; replaced by StartMqClientAsync whenever it is not
    /// started, and set back to null by CloseMqClient.
    /// </summary>
    private IManagedMqttClient _client;
    private readonly ILoggingAdapter _log = Akka.Event.Logging.GetLogger(Context);

    public MqttSinkActor(Guid tenantId, Guid instanceId, MqttSinkConfig mqttConfig)
    {
        _config = mqttConfig;
        _tenantId = tenantId;
        _instanceId = instanceId;
        // Each handler applies its own sink-kind filter, so an integration sink ignores both alert
        // messages and an alert sink ignores collector data.
        ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
        ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
        ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
    }

    async Task HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
    {
        if (_config.SinkKind != SinkKinds.Integration)
        {
            // Not reading sink.
            return;
        }

        // The client is started before the null check, so even a null message on an integration
        // sink brings the connection up.
        await StartMqClientAsync();

        if (message == null || message.Payload == null)
        {
            _log.Debug($"Can not publish readings to MQTT. Message or NumericReadingResult is null. TenantId={_tenantId}");
            return;
        }

        // The configured topics drive the transform; an empty or null result ends the call with
        // only a debug log.
        var msgList = message.Payload.TransformMqtt(_config.Topics);
        if (!msgList.HasItems())
        {
            _log.Debug($"Can not publish readings to MQTT. NumericReadingResult transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }

        foreach (var msgItem in msgList)
        {
            // Each message is enqueued in its own try, so a failure on one is logged and the rest
            // are still enqueued.
            try
            {
                if (!_config.ProtocolSupportsContentType)
                {
                    // This sets ContentType property to null, so that it is not sent.
                    msgItem.ContentType = null;
                }

                // Enqueueing hands the message to the managed client's pending queue; the publish
                // happens later, and its outcome is reported to
                // _client_ApplicationMessageProcessedAsync.
                await _client.EnqueueAsync(msgItem);
            }
            catch (Exception ex)
            {
                _log.Debug(ex, $"Error while publishing readings to MQTT. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Proceeds only when this is an alert sink, some topic has an AlertPublishType other than
    /// None, and the message's SinkUid names this sink.
    /// </summary>
    async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            // Not alerts sink.
            return;
        }

        // Is any topic configured to publish alerts?
        if (!_config.Topics.Any(x => x.AlertPublishType.HasValue && x.AlertPublishType != AlertPublishTypes.None))
        {
            // No alert publish type. 
            return;
        }

        // Starting happens after the config checks but before the message is validated, so a null
        // message still triggers a connection attempt.
        await StartMqClientAsync();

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

        // A SinkUid that fails to parse is not rejected on its own; TryParse leaves the default
        // Guid, which then goes through the same comparison.
        Guid.TryParse(message.SinkUid, out Guid sinkUid);
        if (_config.Uid != sinkUid)
        {
            _log.Debug($"{GetType().Name} - {sinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        // Transform result

        var alerts = message.Alerts.FromAlertStatusResults();
        // Tenant and instance ids are passed to the alert transform, while the readings transform
        // takes only the topics.
        var msgList = alerts.TransformMqtt(_tenantId, _instanceId, _config.Topics);
        if (!msgList.HasItems())
        {
            _log.Debug($"Can not publish alerts to MQTT. Alerts transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }

        foreach (var msgItem in msgList)
        {
            try
            {
                if (!_config.ProtocolSupportsContentType)
                {
                    // This sets ContentType property to null, so that it is not sent.
                    msgItem.ContentType = null;
                }

                await _client.EnqueueAsync(msgItem);
            }
            catch (Exception ex)
            {
                _log.Debug(ex, $"Error while publishing alerts to MQTT. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Follows the reading-alert handler step by step, but its topic check looks at
    /// DeviceAlertPublishType; after that the alerts go through the same FromAlertStatusResults and
    /// TransformMqtt calls.
    /// </summary>
    async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            // Not alerts sink.
            return;
        }

        // Is any topic configured to publish device alerts?
        if (!_config.Topics.Any(x => x.DeviceAlertPublishType.HasValue && x.DeviceAlertPublishType != DeviceAlertPublishTypes.None))
        {
            // No devie alert publish type. 
            return;
        }

        await StartMqClientAsync();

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

        Guid.TryParse(message.SinkUid, out Guid sinkUid);
        if (_config.Uid != sinkUid)
        {
            _log.Debug($"{GetType().Name} - {sinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        // Transform result

        var alerts = message.Alerts.FromAlertStatusResults();
        var msgList = alerts.TransformMqtt(_tenantId, _instanceId, _config.Topics);
        if (!msgList.HasItems())
        {
            _log.Debug($"Can not publish alerts to MQTT. Alerts transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }

        foreach (var msgItem in msgList)
        {
            try
            {
                if (!_config.ProtocolSupportsContentType)
                {
                    // This sets ContentType property to null, so that it is not sent.
                    msgItem.ContentType = null;
                }

                await _client.EnqueueAsync(msgItem);
            }
            catch (Exception ex)
            {
                _log.Debug(ex, $"Error while publishing alerts to MQTT. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Returns at once when a started client exists; otherwise it disposes any leftover client and
    /// builds a new one. Failures during build or start are only logged, and the client is left not
    /// started, so the next qualifying message tries the whole setup again.
    /// </summary>
    async Task StartMqClientAsync()
    {
        if (_client?.IsStarted == true)
        {
            return;
        }

        await CloseMqClient();

        try
        {
            var mqFactory = new MqttFactory();
            _client = mqFactory.CreateManagedMqttClient();
            // These handlers are detached again in CloseMqClient before the client is stopped.
            _client.ApplicationMessageProcessedAsync += _client_ApplicationMessageProcessedAsync;
            _client.ApplicationMessageSkippedAsync += _client_ApplicationMessageSkippedAsync;

            // Missing settings fall back to a 5-second reconnect delay and a queue of 100
            // messages. With 100 messages pending, enqueueing a 101st drops the oldest one under
            // DropOldestQueuedMessage.
            var delaySeconds = TimeSpan.FromSeconds(_config.AutoReconnectDelayInSeconds ?? 5);
            var maxPendingMsgs = _config.MaxPendingMessages ?? 100;
            var optionsBuilder = new MqttClientOptionsBuilder()
                .WithCleanSession(_config.CleanSession)
                .WithProtocolVersion(_config.ProtocolVersion)
                .WithTcpServer(_config.Server, _config.Port);
            // Username and password are added only when HasCredentials is set; otherwise the
            // client connects without credentials.
            if (_config.HasCredentials)
            {
                optionsBuilder = optionsBuilder.WithCredentials(_config.Username, _config.Password);
            }
            ManagedMqttClientOptions opts = new ManagedMqttClientOptionsBuilder()
                .WithPendingMessagesOverflowStrategy(MQTTnet.Server.MqttPendingMessagesOverflowStrategy.DropOldestQueuedMessage)
                .WithMaxPendingMessages(maxPendingMsgs)
                .WithAutoReconnectDelay(delaySeconds)
                .WithClientOptions(optionsBuilder.Build())
                .Build();

            // StartAsync launches the managed client's background connection, which reconnects
            // after the configured delay when the link drops.
            await _client.StartAsync(opts);
        }
        catch (Exception ex)
        {
            _log.Debug(ex, $"Can not connect to MQTT server. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Logs the topic of a message that the managed client reports as skipped, such as one dropped
    /// by the overflow strategy.
    /// </summary>
    private Task _client_ApplicationMessageSkippedAsync(ApplicationMessageSkippedEventArgs arg)
    {
        _log.Debug($"MQTT message was skipped. Topic: {arg.ApplicationMessage.ApplicationMessage.Topic}. TenantId={_tenantId}");
        return Task.CompletedTask;
    }

    private Task _client_ApplicationMessageProcessedAsync(ApplicationMessageProcessedEventArgs arg)
    {
        // Only failed publishes are logged, at error level; successful ones pass silently.
        if (arg.Exception != null)
        {
            _log.Error(arg.Exception, $"MQTT message can not be processed. TenantId={_tenantId}");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Handlers are detached and a clean stop is requested only for a started client. Dispose and
    /// reset to null happen in every case, so StartMqClientAsync always builds a fresh client next
    /// time.
    /// </summary>
    async Task CloseMqClient()
    {
        if (_client != null && _client.IsStarted)
        {
            _client.ApplicationMessageProcessedAsync -= _client_ApplicationMessageProcessedAsync;
            _client.ApplicationMessageSkippedAsync -= _client_ApplicationMessageSkippedAsync;
            await _client.StopAsync(true);
        }
        _client?.Dispose();
        _client = null;
    }

    /// <summary>
    /// Waits for the client to close before the base call runs.
    /// </summary>
    public override void AroundPostStop()
    {
        // The hook is synchronous, so the async close is blocked on here. Any error is logged
        // inside CloseMqClientAndWait, and the base call still runs.
        CloseMqClientAndWait();
        base.AroundPostStop();
    }

    protected override void PreRestart(Exception reason, object message)
    {
        // Closing before the restart keeps the failed instance's connection from staying open
        // alongside the one the new instance will create.
        CloseMqClientAndWait();
        base.PreRestart(reason, message);
    }

    private void CloseMqClientAndWait()
    {
        try
        {
            CloseMqClient().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            _log.Debug(ex, $"Error while closing MQTT client. TenantId={_tenantId}");
        }
    }

    public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, MqttSinkConfig config)
    {
        // The resolver matches these three values to the constructor's parameters.
        return DependencyResolver.For(sys).Props<MqttSinkActor>(tenantId, instanceId, config);
    }
}
