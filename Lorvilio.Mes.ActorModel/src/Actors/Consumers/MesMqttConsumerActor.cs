/*
 * Runs an MQTT managed client against the configured broker, subscribes it to the tenant topic,
 * and forwards each decoded batch to the actor itself as an MqDataReadingMessage. The start, stop,
 * bind and unbind hooks of the base actor share _client and _isBoundToQueue. StopAsync resets
 * both, so the next StartAsync builds a fresh client and subscribes again. The receive handler
 * runs outside the actor, so it touches no actor state and only Tells _self.
 */
using System.Text;
using System.Text.Json;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Configuration.Mqtt;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Consumers;

/// <summary>
/// Consumes machine data (ReadingPayload arrays) for the configured tenant from the MQTT topic
/// "trexmes/{tenant}/consumer".
/// </summary>
public class MesMqttConsumerActor : MesBaseMqConsumerActor
{
    private readonly MqttConsumerConfig _config;
    private readonly string _topic;
    private IManagedMqttClient _client;
    private bool _isBoundToQueue;

    public MesMqttConsumerActor(IServiceProvider sp, MesConfig mesConfig) : base(sp, mesConfig)
    {
        _config = mesConfig?.Consumer?.Mqtt;
        // Without an MQTT section _topic stays null, but StartAsync returns at the validity check
        // before the topic is ever used.
        _topic = _config?.Topic(mesConfig.TenantId);
    }

    protected override async Task StartAsync()
    {
        // A missing config counts as invalid, because null?.IsValid() is null and null != true.
        if (_config?.IsValid() != true)
        {
            _log.Error("MQTT consumer configuration is not valid");
            return;
        }

        // A started and connected client is kept; the tick only makes sure of the subscription.
        if (_client?.IsStarted == true && _client?.IsConnected == true)
        {
            await BindToQueueAsync();
            return;
        }

        // Any client left over, started but disconnected or never started, is stopped and disposed
        // before a new one is built.
        await StopAsync();
        try
        {
            var conn = _config.Connection;
            _client = new MqttFactory().CreateManagedMqttClient();
            // The handler is attached before the client starts, so messages that arrive as soon as
            // it connects are handled.
            _client.ApplicationMessageReceivedAsync += MqttReceiveHandler;

            var builder = new MqttClientOptionsBuilder()
                .WithCleanSession(conn.CleanSession)
                .WithTcpServer(conn.Server, conn.Port);
            if (conn.HasCredentials)
                builder = builder.WithCredentials(conn.UserName, conn.Password);

            // Once the client's queue holds more than MaxPendingMessages (100 by default), the
            // oldest message is dropped. Reconnects wait AutoReconnectDelayInSeconds, 5 by
            // default.
            var options = new ManagedMqttClientOptionsBuilder()
                .WithPendingMessagesOverflowStrategy(MQTTnet.Server.MqttPendingMessagesOverflowStrategy.DropOldestQueuedMessage)
                .WithMaxPendingMessages(conn.MaxPendingMessages ?? 100)
                .WithAutoReconnectDelay(TimeSpan.FromSeconds(conn.AutoReconnectDelayInSeconds ?? 5))
                .WithClientOptions(builder.Build())
                .Build();

            await _client.StartAsync(options);
            await BindToQueueAsync();
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not connect to MQTT server");
        }
    }

    protected override async Task StopAsync()
    {
        if (_client?.IsStarted == true)
        {
            _client.ApplicationMessageReceivedAsync -= MqttReceiveHandler;
            await _client.StopAsync(cleanDisconnect: true);
        }
        // Dispose and the resets run whatever state the client is in, so StopAsync can also be
        // called before the first start.
        _client?.Dispose();
        _client = null;
        _isBoundToQueue = false;
    }

    protected override async Task UnbindFromQueueAsync()
    {
        // A null or stopped client has nothing to unsubscribe.
        if (_client?.IsStarted != true)
            return;

        try
        {
            await _client.UnsubscribeAsync(_topic);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not unsubscribe from topic. Topic={_topic}");
        }
    }

    protected override async Task<bool> BindToQueueAsync()
    {
        if (_client?.IsStarted != true)
        {
            _log.Error($"Can not subscribe to topic. Client Started = {_client?.IsStarted}, Topic={_topic}");
            _isBoundToQueue = false;
            return false;
        }

        // Once subscribed, later calls return at once until StopAsync clears the flag.
        if (_isBoundToQueue)
            return true;

        // An earlier subscription to the topic is removed before subscribing again, and
        // unsubscribe errors are only logged.
        await UnbindFromQueueAsync();
        try
        {
            // The configured QOS sets the delivery guarantee the broker uses for this
            // subscription.
            await _client.SubscribeAsync(_topic, _config.QOS);
            _isBoundToQueue = true;
            return true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not subscribe to topic. Topic={_topic}");
        }
        return false;
    }

    /// <summary>
    /// Runs on an MQTT client thread: it only Tells. A malformed batch is logged and dropped.
    /// </summary>
    private Task MqttReceiveHandler(MqttApplicationMessageReceivedEventArgs arg)
    {
        try
        {
            var msgStr = Encoding.UTF8.GetString(arg.ApplicationMessage.Payload);
            var options = JsonConstants.Default();
            options.Converters.Add(new DataReadingObjectValueConverter());

            var payload = JsonSerializer.Deserialize<ReadingPayload[]>(msgStr, options);
            // A JSON null literal yields null and is dropped without a log entry, while invalid
            // JSON throws and is logged below.
            if (payload != null)
                _self.Tell(new MqDataReadingMessage { Payload = payload });
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not receive message from MQTT");
        }
        return Task.CompletedTask;
    }

    public static Props CreateProps(ActorSystem sys, MesConfig config)
    {
        // The dependency resolver supplies the IServiceProvider argument, and config fills the
        // MesConfig constructor parameter.
        return DependencyResolver.For(sys).Props<MesMqttConsumerActor>(config);
    }
}
