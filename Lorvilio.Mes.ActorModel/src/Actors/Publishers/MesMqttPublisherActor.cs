/*
 * Publishes broker messages to MQTT through an MQTTnet managed client. Each publish validates the
 * config, makes sure the client is started and serializes the payload to UTF-8 JSON. It then
 * builds a message with the configured QoS and a topic built from tenant, instance and the
 * message's topic pair, and enqueues it. The managed client sends queued messages in the
 * background and reconnects by itself. Its processed and skipped events only log. The base class's
 * periodic check calls StartMqClient, which keeps a started client and otherwise rebuilds it.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Extensions.ManagedClient;
using System.Text;
using System.Text.Json;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Configuration.Mqtt;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Publishers;

public class MesMqttPublisherActor : MesBaseMqPublisherActor
{
    private readonly MqttPublisherConfig _config;
    private IManagedMqttClient? _client;

    public MesMqttPublisherActor(IServiceProvider sp, MesConfig mesConfig) : base(sp, mesConfig)
    {
        // The null-forgiving operator does not stop _config from being null; each use first checks
        // _config?.IsValid(), and null counts as invalid because null != true.
        _config = mesConfig?.Publisher?.Mqtt!;
    }

    protected override async Task HandleBrokerPublishMessage(BrokerPublishMessageBase message)
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("MQTT configuration is not valid. Can not publish");
            return;
        }

        // The client is checked here too, not only by the timer, so a publish that arrives before
        // the first check or after a failed start tries to connect first.
        await StartMqClient();
        if (_client?.IsStarted != true || _client?.IsStarted != true)
        {
            _log.Error($"Can not publish to MQTT. Client Started = {_client?.IsStarted}");
            return;
        }

        try
        {
            var payload = JsonSerializer.Serialize(message.Payload, JsonConstants.Default());
            var payloadBytes = Encoding.UTF8.GetBytes(payload);

            var m = new MqttApplicationMessage();
            m.QualityOfServiceLevel = _config.QOS;
            m.PayloadSegment = payloadBytes;
            // Content type is a message property that only MQTT 5 carries, so it is set only when
            // the config says the protocol supports it.
            if (_config.ProtocolSupportsContentType)
                m.ContentType = "application/json";

            m.Topic = MqPublisherConsts.TopicFor(
                MqBrokerTypes.Mqtt, _mesConfig!.TenantId, _mesConfig.InstanceId,
                message.RoutingKeyOrTopic.Item1, message.RoutingKeyOrTopic.Item2);

            // EnqueueAsync returns once the message is queued; delivery happens later, and its
            // outcome is reported through the processed and skipped handlers.
            await _client!.EnqueueAsync(m);
        }
        catch (Exception e)
        {
            _log.Error(e, "Error while publishing to MQTT.");
            return;
        }
    }

    protected override async Task StartMqClient()
    {
        if (_config?.IsValid() != true)
        {
            _log.Error("MQTT configuration is not valid");
            return;
        }

        // An existing client is kept while it is started, since it reconnects on its own. Otherwise
        // it is closed and rebuilt.
        if (_client?.IsStarted == true) return;
        // Reached only when the client is null or not started; closing disposes any such stale
        // client so a fresh one replaces it.
        await CloseMqClient();

        var conn = _config!.Connection!;

        try
        {
            var mqttFactory = new MqttFactory();

            _client = mqttFactory.CreateManagedMqttClient();

            _client.ApplicationMessageProcessedAsync += _client_ApplicationMessageProcessedAsync;
            _client.ApplicationMessageSkippedAsync += _client_ApplicationMessageSkippedAsync;

            // Defaults are a 5 second reconnect delay and a queue of 100 pending messages; when
            // the queue is full the oldest queued message is dropped to make room.
            var reconnectDelay = TimeSpan.FromSeconds(conn.AutoReconnectDelayInSeconds ?? 5);
            var pendingMessages = conn.MaxPendingMessages ?? 100;
            var clientOptions = new MqttClientOptionsBuilder()
                .WithCleanSession(conn.CleanSession)
                .WithTcpServer(conn.Server, conn.Port);
            if (conn.HasCredentials)
                clientOptions = clientOptions.WithCredentials(conn.UserName, conn.Password);

            var options = new ManagedMqttClientOptionsBuilder()
                .WithPendingMessagesOverflowStrategy(MQTTnet.Server.MqttPendingMessagesOverflowStrategy.DropOldestQueuedMessage)
                .WithMaxPendingMessages(pendingMessages)
                .WithAutoReconnectDelay(reconnectDelay)
                .WithClientOptions(clientOptions.Build())
                .Build();

            await _client.StartAsync(options);
        }
        catch (Exception e)
        {
            // If StartAsync throws, _client stays assigned but unstarted, so the next call
            // disposes it and builds a new one.
            _log.Error(e, "Can not connect to MQTT server");
        }
    }

    private Task _client_ApplicationMessageSkippedAsync(ApplicationMessageSkippedEventArgs arg)
    {
        _log.Debug("MQTT message was skipped. Topic: " + arg.ApplicationMessage.ApplicationMessage.Topic);
        return Task.CompletedTask;
    }

    private Task _client_ApplicationMessageProcessedAsync(ApplicationMessageProcessedEventArgs arg)
    {
        // The processed event fires for successful sends too, so only entries carrying an
        // exception are logged.
        if (arg.Exception != null)
        {
            _log.Error(arg.Exception, "MQTT message can not be processed");
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Handlers are detached and StopAsync awaited only for a started client; disposal and clearing
    /// the field happen in every case, and the method does nothing when _client is null.
    /// </summary>
    protected override async Task CloseMqClient()
    {
        if (_client?.IsStarted == true)
        {
            _client.ApplicationMessageProcessedAsync -= _client_ApplicationMessageProcessedAsync;
            _client.ApplicationMessageSkippedAsync -= _client_ApplicationMessageSkippedAsync;
            await _client.StopAsync();
        }

        _client?.Dispose();
        _client = null;
    }

    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        // The resolver supplies IServiceProvider from the actor system's DI container; config is
        // passed as the remaining constructor argument.
        return DependencyResolver.For(sys).Props<MesMqttPublisherActor>(config);
    }
}
