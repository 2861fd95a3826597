/*
 * Consumes one device's RabbitMQ queue. It connects with the configured host, virtual host and
 * credentials, and binds the queue to the configured exchange and routing key. It then attaches an
 * EventingBasicConsumer whose deliveries are decoded as UTF-8 and passed, with the Rabbit config,
 * to the base class's ProcessPayload. StartAsync and StopAsync each take their own semaphore, and
 * StartAsync calls StopAsync to discard an unusable connection before opening a new one.
 * _isBoundToQueue keeps QueueBind from repeating on the same channel until StopAsync resets it.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;
using System.Text;
using System.Threading.Tasks;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.MqBroker.Consumers
{
    public class RabbitDataConsumer : MqDataConsumerBase
    {
        /// <summary>
        /// A random identifier for this instance, independent of the device.
        /// </summary>
        public Guid Uid { get; private set; } = Guid.NewGuid();


        private readonly RabbitDataCollectorConfig _config;

        /// <summary>
        /// Set after a successful QueueBind on the current channel and reset by StopAsync.
        /// </summary>
        private bool _isBoundToQueue;
        private IConnection _connection;
        private IModel _channel;
        /// <summary>
        /// Built on the first start and kept across restarts, so later reconnections use the
        /// connection settings read that first time.
        /// </summary>
        private ConnectionFactory _factory;
        private EventingBasicConsumer _consumer;



        /// <summary>
        /// The logger is optional; a missing device or Rabbit config throws ArgumentNullException.
        /// </summary>
        public RabbitDataConsumer(Guid tenantId, Device device, INightWatchLogger logger = null)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            if (device.RabbitDataCollectorConfig == null) throw new ArgumentNullException(nameof(device.RabbitDataCollectorConfig));
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext<RabbitDataConsumer>();
            _tenantId = tenantId;
            _device = device;
            _config = device.RabbitDataCollectorConfig;
        }

        public async override Task<bool> StartAsync()
        {
            await _startSem.WaitAsync();
            try
            {
                if (!_config.IsValid())
                {
                    _log.Error($"RabbitMQ configuration is not valid. Device = {_device}");
                    return false;
                }

                // Reuse requires both the connection and the channel to be open; if either one is
                // closed, everything is torn down and rebuilt.
                if (_connection != null && _connection.IsOpen && _channel != null && _channel.IsOpen)
                {
                    await BindToQueueAsync();
                    // Consumer has been started. Just bind to queue
                    return true;
                }

                // First stop the consumer 
                await StopAsync();

                try
                {
                    var connectionConfig = _config.Connection;
                    if (_factory == null)
                    {
                        _factory = new ConnectionFactory()
                        {
                            HostName = connectionConfig.HostName,
                            VirtualHost = connectionConfig.VirtualHost,
                            UserName = connectionConfig.UserName,
                            Password = connectionConfig.Password,
                            Port = connectionConfig.Port
                        };
                    }



                    _connection = _factory.CreateConnection();
                    _channel = _connection.CreateModel();

                    // Binding happens before the consumer is attached, so the queue is already
                    // linked to the exchange when deliveries begin.
                    await BindToQueueAsync();

                    _consumer = new EventingBasicConsumer(_channel);
                    _consumer.Received += _consumer_Received;
                    // With autoAck set to true, the broker counts each message as acknowledged on
                    // delivery, so a message that fails in the handler is not redelivered.
                    _channel.BasicConsume(_config.QueueName, autoAck: true, _consumer);

                    return true;
                }
                catch (Exception e)
                {
                    _log.Error(e, $"Can not start Rabbit MQ consumer. Device = {_device}");
                    return false;
                }
            }
            finally { _startSem.Release(); }



        }

        /// <summary>
        /// Handlers are detached first; the channel is closed before the connection.
        /// </summary>
        public async override Task StopAsync()
        {
            await _stopSem.WaitAsync();
            try
            {
                if(_consumer != null)
                {
                    _consumer.Received -= _consumer_Received;
                }

                if(_channel != null && _channel.IsOpen)
                {
                    _channel.Close();
                }
                _channel?.Dispose();
                // Clearing these references and the bound flag makes the next StartAsync reconnect
                // and bind again; StartAsync also replaces the consumer object.
                _channel = null;

                if(_connection != null && _connection.IsOpen)
                {
                    _connection.Close();
                }
                _connection?.Dispose();
                _connection = null;

                _isBoundToQueue = false;
            }
            finally { _stopSem.Release(); }

        }

        /// <summary>
        /// Any failure, including a null channel, is logged and swallowed, and the method completes
        /// synchronously.
        /// </summary>
        protected override Task UnbindFromQueueAsync()
        {
            string queueName = _config.QueueName;
            string routeKey = _config.RoutingKey;
            try
            {
                _channel.QueueUnbind(queueName, _config.ExchangeName, routeKey);
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not unbind from queue. Is Connection Open = {_connection?.IsOpen}, Channel Is Open: {_channel != null}, Queue={queueName}, Exchange={_config?.ExchangeName}, RoutingKey={routeKey}. Device = {_device}");
            }


            return Task.CompletedTask;
        }

        protected async override Task<bool> BindToQueueAsync()
        {
            // Binding needs a channel object and an open connection; if either is missing, the
            // bound flag is cleared and the method returns false.
            if (_channel == null || _connection?.IsOpen != true)
            {
                _log.Error($"Can not bind to queue. Is Connection Open = {_connection?.IsOpen}, Channel Is Open: {_channel != null}. Device ={_device}");
                _isBoundToQueue = false;
                return false;
            }
            // Already bound
            if (_isBoundToQueue) return true;

            // Removes any existing binding with the same queue, exchange and routing key before
            // binding again.
            await UnbindFromQueueAsync();

            string queueName = _config.QueueName;
            string routeKey = _config.RoutingKey;
            try
            {
                // This class declares neither the queue nor the exchange, so both must already
                // exist on the broker.
                _channel.QueueBind(queueName, _config.ExchangeName, routeKey);
                _isBoundToQueue = true;
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not bind to queue. Queue={queueName}, Exchange={_config.ExchangeName}, RoutingKey={routeKey}. Device = {_device}");
                return false;
            }
        }

        private void _consumer_Received(object sender, BasicDeliverEventArgs e)
        {
            try
            {
                byte[] body = e.Body.ToArray();
                // An empty body is dropped silently, without the debug log that empty decoded text
                // gets.
                if (body.Length == 0) return;

                string m = Encoding.UTF8.GetString(body);
                // Whitespace-only text passes this check and reaches ProcessPayload.
                if (string.IsNullOrEmpty(m))
                {
                    _log.Debug($"Can not convert Rabbit message to string. Discard message. Device={_device}");
                    return;
                }
                ProcessPayload(m, _config);
            }
            catch (Exception x)
            {
                _log.Error(x, $"Can not receive message from RabbitMQ. Device={_device}");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Blocks until StopAsync has closed the channel and connection, then calls the base
            // implementation.
            StopAsync().GetAwaiter().GetResult();
            base.Dispose(disposing);
        }
    }
}
