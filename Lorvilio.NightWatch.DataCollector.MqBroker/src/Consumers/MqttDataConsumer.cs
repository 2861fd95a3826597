/*
 * Consumes one device's MQTT topic through an MQTTnet managed client and hands each non-blank
 * UTF-8 payload, with the device's MQTT config, to the base class's ProcessPayload. StartAsync
 * runs under the start semaphore and checks the config first. It keeps a client that is both
 * started and connected and only re-binds it. Otherwise it calls StopAsync to tear the old client
 * down, then builds, starts and subscribes a new one. _isBoundToQueue is shared by the bind and
 * stop paths, so each client subscribes only once. Dispose blocks on StopAsync.
 */
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using System;
using System.Text;
using System.Threading.Tasks;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.MqBroker.Consumers
{
    public class MqttDataConsumer : MqDataConsumerBase
    {
        /// <summary>
        /// A random identifier for this instance, unrelated to the device Uid that is used as the
        /// MQTT client ID.
        /// </summary>
        public Guid Uid { get; private set; } = Guid.NewGuid();

        private readonly string _clientId;
        private readonly MqttDataCollectorConfig _config;

        /// <summary>
        /// Set only after SubscribeAsync succeeds on the current client; StopAsync clears it so
        /// that a rebuilt client subscribes again.
        /// </summary>
        private bool _isBoundToQueue;
        private IManagedMqttClient _client;

        /// <summary>
        /// The logger is optional and falls back to NullNightWatchLogger; a missing device or MQTT
        /// config throws ArgumentNullException.
        /// </summary>
        public MqttDataConsumer(Guid tenantId, Device device, INightWatchLogger logger = null) 
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            if (device.MqttDataCollectorConfig == null) throw new ArgumentNullException(nameof(device.MqttDataCollectorConfig));

            _log = (logger ?? NullNightWatchLogger.Instance).ForContext<MqttDataConsumer>();
           
            _tenantId = tenantId;
            _device = device;
            _config = device.MqttDataCollectorConfig;
        }
     

        public async override Task<bool> StartAsync()
        {
            await _startSem.WaitAsync();
            try
            {
                if (!_config.IsValid())
                {
                    _log.Error($"MQTT configuration is not valid. Device={_device}");
                    return false;
                }

                // A client that is started but not connected (for example, while it reconnects)
                // does not take this branch and is rebuilt below.
                if (_client?.IsStarted == true && _client?.IsConnected == true)
                {
                    await BindToQueueAsync();
                    return true;
                }

                // First stop the consumer 
                await StopAsync();

                var connectionConfig = _config.Connection;
                try
                {
                    var factory = new MqttFactory();

                    _client = factory.CreateManagedMqttClient();
                    _client.ApplicationMessageReceivedAsync += MqttReceiveHandler;
                    _client.ApplicationMessageProcessedAsync += _client_ApplicationMessageProcessedAsync;
                    _client.ApplicationMessageSkippedAsync += _client_ApplicationMessageSkippedAsync;
                    _client.DisconnectedAsync += _client_DisconnectedAsync;


                    // When a setting is missing, the reconnect delay defaults to 5 seconds and the
                    // pending-message limit to 100.
                    TimeSpan autoReconnectDelay = TimeSpan.FromSeconds(connectionConfig.AutoReconnectDelayInSeconds ?? 5);
                    int maxPendingMessages = connectionConfig.MaxPendingMessages ?? 100;

                    // The client ID is the device Uid in "N" format (32 hex digits, no hyphens),
                    // so every consumer of the same device presents the same ID.
                    var clientOptionsBuilder = new MqttClientOptionsBuilder()
                                        .WithCleanSession(connectionConfig.CleanSession)
                                        .WithClientId(_device.Uid.ToString("N"))
                                        .WithTcpServer(connectionConfig.Server, connectionConfig.Port);



                    if (connectionConfig.HasCredentials)
                    {
                        clientOptionsBuilder = clientOptionsBuilder.WithCredentials(connectionConfig.UserName, connectionConfig.Password);
                    }

                    // Once more than maxPendingMessages are queued, the oldest one is dropped;
                    // with the default of 100, queuing a 101st message discards the first.
                    var options = new ManagedMqttClientOptionsBuilder()
                                           .WithPendingMessagesOverflowStrategy(MQTTnet.Server.MqttPendingMessagesOverflowStrategy.DropOldestQueuedMessage)
                                           .WithMaxPendingMessages(maxPendingMessages)
                                           .WithAutoReconnectDelay(autoReconnectDelay)
                                           .WithClientOptions(clientOptionsBuilder.Build())
                                           .Build();

                    await _client.StartAsync(options);

                    // This must follow StartAsync, because BindToQueueAsync refuses to subscribe
                    // while IsStarted is false.
                    await BindToQueueAsync();
                    return true;
                }
                catch (Exception e)
                {
                    _log.Error(e, $"Can not connect to MQTT server. Device={_device}");
                    return false;
                }
            }
            finally { _startSem.Release(); }
        }

        private Task _client_DisconnectedAsync(MqttClientDisconnectedEventArgs args)
        {
            _log.Information($"MQTT client disconnected. Reason='{args.Reason}', ReasonString='{args.ReasonString}', Device={_device.Name}");
            return Task.CompletedTask;
        }

        private Task _client_ApplicationMessageSkippedAsync(ApplicationMessageSkippedEventArgs arg)
        {
            _log.Debug($"MQTT message was skipped. Topic={arg.ApplicationMessage.ApplicationMessage.Topic}. Device={_device}");

            return Task.CompletedTask;

        }

        private Task _client_ApplicationMessageProcessedAsync(ApplicationMessageProcessedEventArgs arg)
        {
            // The event is logged only when it carries an exception; successful events are
            // ignored.
            if (arg.Exception != null)
            {
                _log.Error(arg.Exception, $"MQTT message can not be processed. Device={_device}");
            }
            return Task.CompletedTask;
        }

        private Task MqttReceiveHandler(MqttApplicationMessageReceivedEventArgs arg)
        {
            // Every failure is caught and logged, including the ArgumentNullException that
            // GetString throws for a null payload, so no exception propagates back into the
            // client's handler.
            try
            {
                string r = Encoding.UTF8.GetString(arg.ApplicationMessage.Payload);


                // Whitespace-only text counts as empty here, unlike in the RabbitMQ consumer,
                // which drops only empty strings.
                if (string.IsNullOrWhiteSpace(r))
                {
                    _log.Debug($"Can not convert MQTT message to string. Discard message. Device={_device}");
                    return Task.CompletedTask;
                }

                ProcessPayload(r, _config);
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not receive message from MQTT. Device={_device}");
            }

            return Task.CompletedTask;
        }

        public async override Task StopAsync()
        {
            await _stopSem.WaitAsync();
            try
            {
                // Only a started client has its handlers detached and is stopped; a client that
                // was created but never started is just disposed.
                if (_client?.IsStarted == true)
                {
                    _client.ApplicationMessageReceivedAsync -= MqttReceiveHandler;
                    _client.ApplicationMessageProcessedAsync -= _client_ApplicationMessageProcessedAsync;
                    _client.ApplicationMessageSkippedAsync -= _client_ApplicationMessageSkippedAsync;

                    await _client.StopAsync(true);
                }
                _client?.Dispose();

                // Nulling the client and clearing the flag makes the next StartAsync build and
                // subscribe a fresh client.
                _client = null;
                _isBoundToQueue = false;
            }
            finally { _stopSem.Release(); }
        }

        protected async override Task UnbindFromQueueAsync()
        {
            // Does nothing without a started client; unsubscribe errors are logged and swallowed
            // so that binding can carry on.
            if (_client?.IsStarted != true) return;

            try
            {
                await _client.UnsubscribeAsync(_config.Topic);
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not unsubscribe from topic. Client Started={_client?.IsStarted}, Topic={_config.Topic}. Device={_device}");
            }
        }

        protected async override Task<bool> BindToQueueAsync()
        {
            if (_client?.IsStarted != true)
            {
                _log.Error($"Can not subscribe to topic.Client Started={_client?.IsStarted}. Device={_device}");
                _isBoundToQueue = false;
                return false;
            }

            // Already subscribed on this client, so a second SubscribeAsync is skipped.
            if (_isBoundToQueue) return true;

            // Drops any earlier subscription to the topic before subscribing again with the
            // configured QoS.
            await UnbindFromQueueAsync();
            try
            {
                await _client.SubscribeAsync(_config.Topic, _config.QOS);

                _isBoundToQueue = true;
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not subscribe to topic. Client Started={_client?.IsStarted}, Topic={_config.Topic}. Device={_device}");
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Blocks the calling thread until StopAsync finishes, then defers to the base
            // implementation.
            StopAsync().GetAwaiter().GetResult();
            base.Dispose(disposing);
        }




    }
}
