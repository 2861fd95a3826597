/*
 * Subscribes one tenant to its work-order MQTT topic and forwards each decoded batch to the parent
 * actor as an MqWorkOrderMessage. A periodic timer started in PreStart sends
 * CheckMqBrokerConnectionMessage. On each tick the actor either rechecks the subscription on a
 * started, connected client, or closes the old managed client, builds a new one and subscribes.
 * Incoming messages arrive on the MQTT client's callbacks rather than through the mailbox, so they
 * reach the parent through a reference captured in the constructor. On stop the timer is cancelled
 * and the client is closed, then the DI scope is disposed.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using Lorvilio.Mes.ActorModel.Actors.Consumers;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.WorkOrderConsumers.Actors;

public class MqttWorkOrderSubscriberActor : ReceiveActor, IWithTimers
{
    public ITimerScheduler Timers { get; set; }
    private readonly ILoggingAdapter _log = Akka.Event.Logging.GetLogger(Context);
    private readonly MqttSubscriberConfig? _config;
    /// <summary>
    /// Created from the injected provider in the constructor and disposed in PostStop, after the
    /// client has been closed.
    /// </summary>
    private readonly IServiceScope _scope;
    private readonly Guid _tenantId;
    private readonly IActorRef _self;
    /// <summary>
    /// Captured while the actor context is available, because the MQTT receive callback runs
    /// outside the actor's message processing, where Context must not be used.
    /// </summary>
    private readonly IActorRef _parent;
    private IManagedMqttClient? _client = null;
    /// <summary>
    /// True once SubscribeAsync has succeeded on the current client. It is reset whenever the
    /// client is closed or found not started, so a new client subscribes again.
    /// </summary>
    private bool _isBoundToQueue = false;
    /// <summary>
    /// Every instance uses the same key, but Akka timers are scoped per actor so instances do not
    /// clash. PreStart and AroundPostStop must use this same key to start and cancel the check
    /// timer.
    /// </summary>
    private string _timerKey = $"{Name}_conn";
    private readonly string _topic;
    public static string Name => "nightwatch_mqtt_workorder_consumer_actor";


    public MqttWorkOrderSubscriberActor(IServiceProvider sp, Guid tenantId, MqttSubscriberConfig config)
    {
        _scope = sp.CreateScope();

        _config = config;
        _tenantId = tenantId;
        _self = Self;
        _parent = Context.Parent;

        // Example: for a tenant Guid g the topic is nightwatch/g/workorder/transactions.
        _topic = $"nightwatch/{_tenantId}/workorder/transactions";

        // ReceiveAsync keeps the mailbox suspended until the handler's task completes, so a slow
        // connect cannot overlap with the next timer tick.
        ReceiveAsync<CheckMqBrokerConnectionMessage>(HandleCheckMqBrokerConnectionMessage);
    }

    private async Task HandleCheckMqBrokerConnectionMessage(CheckMqBrokerConnectionMessage obj)
    {
        await StartMqClient();
    }



    private async Task StartMqClient()
    {
        // A null or invalid config is logged on every tick and nothing is connected.
        if (_config?.IsValid() != true)
        {
            _log.Error("MQTT configuration is not valid");
            return;
        }

        // A healthy client is kept. BindToQueue returns at once if the client is already
        // subscribed, and otherwise subscribes again.
        if (_client?.IsStarted == true && _client?.IsConnected == true)
        {
            await BindToQueue();
            return;
        }

        // Any previous client, started or not, is detached, stopped and disposed before the
        // replacement is created.
        await CloseMqClient();
        try
        {
            _client = new MqttFactory().CreateManagedMqttClient();
            _client.ApplicationMessageReceivedAsync += MqttReceiveHandler;
            _client.ApplicationMessageProcessedAsync += _client_ApplicationMessageProcessedAsync;
            _client.ApplicationMessageSkippedAsync += _client_ApplicationMessageSkippedAsync;
            // Defaults when unset: 5 seconds between reconnect attempts and at most 100 pending
            // messages, with the oldest queued one dropped on overflow.
            var reconnectDelay = TimeSpan.FromSeconds(_config.AutoReconnectDelayInSeconds ?? 5);
            var maxPendingMessages = _config.MaxPendingMessages ?? 100;

            var builder = new MqttClientOptionsBuilder()
                                         .WithCleanSession(_config.CleanSession)
                                         .WithTcpServer(_config.Server, _config.Port);


            if (_config.HasCredentials)
            {
                builder = builder.WithCredentials(_config.Username, _config.Password);
            }

            var managedOptionsBuilder = new ManagedMqttClientOptionsBuilder()
                                  .WithPendingMessagesOverflowStrategy(MQTTnet.Server.MqttPendingMessagesOverflowStrategy.DropOldestQueuedMessage)
                                  .WithMaxPendingMessages(maxPendingMessages)
                                  .WithAutoReconnectDelay(reconnectDelay)
                                  .WithClientOptions(builder.Build());

            var managedOptions = managedOptionsBuilder.Build();
            // The subscription is requested right after StartAsync, on the now-started client.
            await _client.StartAsync(managedOptions);
            await BindToQueue();
        }
        catch (Exception ex)
        {
            // Failures are only logged; the next timer tick retries.
            _log.Error(ex, "Can not connect to MQTT server");
        }
    }

    private Task _client_ApplicationMessageSkippedAsync(ApplicationMessageSkippedEventArgs arg)
    {
        _log.Debug($"MQTT message was skipped. Topic: {arg.ApplicationMessage.ApplicationMessage.Topic}");
        return Task.CompletedTask;
    }

    private Task _client_ApplicationMessageProcessedAsync(ApplicationMessageProcessedEventArgs arg)
    {
        if (arg.Exception != null)
            _log.Error(arg.Exception, "MQTT message can not be processed");

        return Task.CompletedTask;
    }

    private Task MqttReceiveHandler(MqttApplicationMessageReceivedEventArgs arg)
    {
        try
        {
            // The payload is read as UTF-8 JSON holding an array of work-order payloads.
            var msgStr = Encoding.UTF8.GetString(arg.ApplicationMessage.Payload);
            var options = Lorvilio.NightWatch.Commons.JsonConstants.Default();
            options.Converters.Add(new Lorvilio.NightWatch.Commons.DataReadingObjectValueConverter());

            var payload = JsonSerializer.Deserialize<Models.WorkOrder.MesExternalWorkOrderPayload[]>(msgStr, options);
            // A JSON null deserializes to null and is dropped without notifying the parent.
            if (payload == null)
            {
                return Task.CompletedTask;
            }
            var message = new MqWorkOrderMessage
            {
                Payload = payload
            };
            _parent.Tell(message);
        }
        catch (Exception ex)
        {
            // A malformed message is logged and dropped, and the handler still returns a completed
            // task.
            _log.Error(ex, "Can not receive message from MQTT");
        }
        return Task.CompletedTask;
    }

    private async Task CloseMqClient()
    {
        // Handlers are detached only from a started client, but the client is disposed and cleared
        // in every case.
        if (_client?.IsStarted == true)
        {
            _client.ApplicationMessageReceivedAsync -= MqttReceiveHandler;
            _client.ApplicationMessageProcessedAsync -= _client_ApplicationMessageProcessedAsync;
            _client.ApplicationMessageSkippedAsync -= _client_ApplicationMessageSkippedAsync;
            await _client.StopAsync(cleanDisconnect: true);
        }
        _client?.Dispose();
        _client = null;
        // Cleared so that BindToQueue on the next client subscribes instead of returning early.
        _isBoundToQueue = false;
    }

    private async Task UnbindFromQueue()
    {
        if (_config == null || _client?.IsStarted != true)
            return;

        try
        {
            await _client.UnsubscribeAsync(_topic);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not unsubscribe from topic. Client Started = {_client?.IsStarted}, Topic={_topic}");
        }
    }
    private async Task<bool> BindToQueue()
    {
        // With no config or a client that is not started, the flag is cleared so a later call
        // tries again.
        if (_config == null || _client?.IsStarted != true)
        {
            _log.Error($"Can not subscribe to topic.Client Started = {_client?.IsStarted}, Topic={_topic}");
            _isBoundToQueue = false;
            return false;
        }

        if (_isBoundToQueue)
            return true;

        // Any earlier subscription to the topic is removed first. Errors from that step are logged
        // and do not prevent the subscribe.
        await UnbindFromQueue();
        try
        {
            // QoS 2 asks the broker for exactly-once delivery on this subscription.
            await _client.SubscribeAsync(_topic, MqttQualityOfServiceLevel.ExactlyOnce);
            _isBoundToQueue = true;
            return true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Can not subscribe to topic. Client Started = {_client?.IsStarted}, Topic={_topic}");
        }
        return false;
    }



    protected override void PreStart()
    {
        // The first tick comes after 10 ms, then one every CheckConnectionIntervalInSeconds, or
        // every 5 seconds when that is unset.
        var checkMqServerConnIn = TimeSpan.FromSeconds(_config?.CheckConnectionIntervalInSeconds ?? 5);
        var startAfter = TimeSpan.FromMilliseconds(10);

        Timers?.StartPeriodicTimer(_timerKey, new CheckMqBrokerConnectionMessage(), startAfter, checkMqServerConnIn);
        base.PreStart();
    }


    /// <summary>
    /// The client is closed before PostStop disposes the scope.
    /// </summary>
    public override void AroundPostStop()
    {
        // Cancelled first so that no further check tick is queued while the client closes.
        Timers?.Cancel(_timerKey);

        // Blocks on the async close because this override cannot be awaited.
        CloseMqClient().GetAwaiter().GetResult();

        base.AroundPostStop();
    }

    protected override void PostStop()
    {
        _scope?.Dispose();
    }


    public static Props CreateProps(ActorSystem sys, Guid tenantId, MqttSubscriberConfig config)
    {
        // The DI resolver supplies the IServiceProvider argument, and tenantId and config fill the
        // remaining constructor parameters.
        return Akka.DependencyInjection.DependencyResolver
                                    .For(sys)
                                    .Props<MqttWorkOrderSubscriberActor>(tenantId, config);
    }

}
