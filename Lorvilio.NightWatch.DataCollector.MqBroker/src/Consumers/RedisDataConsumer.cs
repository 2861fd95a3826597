/*
 * Subscribes one device's Redis channel and passes each non-empty message text, with the device's
 * Redis config, to ProcessPayload. StartAsync runs under _startSem: it checks the config, reuses a
 * multiplexer that is still connected, or else calls StopAsync and connects anew; both paths end
 * in BindToQueueAsync. BindToQueueAsync opens a ChannelMessageQueue whose handler is
 * RedisReceiveHandler. StopAsync runs under _stopSem, unsubscribes, closes and disposes the
 * multiplexer, and resets _connection, _subscriber, _queue and _isBoundToQueue, which all methods
 * share.
 */
using StackExchange.Redis;
using System;
using System.Threading.Tasks;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.MqBroker.Consumers
{
    /// <summary>
    /// Redis pub/sub consumer: subscribes to the device's RedisDataCollectorConfig.Channel. The
    /// multiplexer reconnects and re-subscribes by itself after a lost connection.
    /// </summary>
    public class RedisDataConsumer : MqDataConsumerBase
    {
        /// <summary>
        /// A fresh value for each instance, set at construction and not taken from the device.
        /// </summary>
        public Guid Uid { get; private set; } = Guid.NewGuid();

        private readonly RedisDataCollectorConfig _config;

        /// <summary>
        /// Set true only after a successful subscribe; false lets BindToQueueAsync subscribe again.
        /// </summary>
        private bool _isBoundToQueue;
        private ConnectionMultiplexer _connection;
        private ISubscriber _subscriber;
        private ChannelMessageQueue _queue;

        public RedisDataConsumer(Guid tenantId, Device device, INightWatchLogger logger = null)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            // nameof yields just "RedisDataCollectorConfig" as the parameter name.
            if (device.RedisDataCollectorConfig == null) throw new ArgumentNullException(nameof(device.RedisDataCollectorConfig));
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext<RedisDataConsumer>();
            _tenantId = tenantId;
            _device = device;
            _config = device.RedisDataCollectorConfig;
        }

        // A channel name with glob characters (*, ?, [) subscribes to a pattern.
        private RedisChannel Channel => new RedisChannel(_config.Channel, RedisChannel.PatternMode.Auto);

        /// <summary>
        /// Same flow as the MQTT and RabbitMQ consumers: serialized start, reuse of a connected
        /// multiplexer, and a full stop before reconnecting.
        /// </summary>
        public async override Task<bool> StartAsync()
        {
            await _startSem.WaitAsync();
            try
            {
                if (!_config.IsValid())
                {
                    _log.Error($"Redis configuration is not valid. Device={_device}");
                    return false;
                }

                // A live multiplexer is kept; BindToQueueAsync returns true at once if the queue
                // is already bound.
                if (_connection?.IsConnected == true)
                {
                    return await BindToQueueAsync();
                }

                // Drops a disconnected multiplexer and its queue before a new one is made.
                await StopAsync();

                try
                {
                    var conn = _config.Connection;
                    _connection = await ConnectionMultiplexer.ConnectAsync(conn.Server, options =>
                    {
                        // Names the connection on the server with the device Uid as 32 hex digits
                        // without hyphens.
                        options.ClientName = _device.Uid.ToString("N");
                        options.Password = conn.Password;
                        options.User = conn.UserName;
                    });
                    _subscriber = _connection.GetSubscriber();

                    // A failed subscribe returns false but keeps the connection, so the next
                    // StartAsync takes the reuse path.
                    return await BindToQueueAsync();
                }
                catch (Exception e)
                {
                    // Failures in connect or GetSubscriber are logged and reported as false, not
                    // thrown.
                    _log.Error(e, $"Can not connect to Redis server. Device={_device}");
                    return false;
                }
            }
            finally { _startSem.Release(); }
        }

        public async override Task StopAsync()
        {
            await _stopSem.WaitAsync();
            try
            {
                // With no connection there is nothing to unsubscribe or close; only the fields are
                // reset.
                if (_connection != null)
                {
                    await UnbindFromQueueAsync();
                    await _connection.CloseAsync();
                    _connection.Dispose();
                }

                // Fields are cleared even without a connection, so BindToQueueAsync refuses until
                // StartAsync connects again.
                _connection = null;
                _subscriber = null;
                _queue = null;
                _isBoundToQueue = false;
            }
            finally { _stopSem.Release(); }
        }

        /// <summary>
        /// Unsubscribe failures are only logged.
        /// </summary>
        protected async override Task UnbindFromQueueAsync()
        {
            // Nothing is subscribed yet, or the queue was already released.
            if (_queue == null) return;

            try
            {
                await _queue.UnsubscribeAsync();
                // On failure _queue stays set, so a later call tries to unsubscribe it again.
                _queue = null;
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not unsubscribe from channel. Channel={_config.Channel}. Device={_device}");
            }
        }

        protected async override Task<bool> BindToQueueAsync()
        {
            // Binding needs a connected multiplexer; without one the bound flag is cleared and
            // false returned.
            if (_subscriber == null || _connection?.IsConnected != true)
            {
                _log.Error($"Can not subscribe to channel. Is Connected={_connection?.IsConnected}. Device={_device}");
                _isBoundToQueue = false;
                return false;
            }

            if (_isBoundToQueue) return true;

            // Releases any earlier queue so this channel ends up with one queue only.
            await UnbindFromQueueAsync();
            try
            {
                // A message queue hands the messages over one at a time, in order, like the other
                // consumers do; a plain handler would be called concurrently.
                _queue = await _subscriber.SubscribeAsync(Channel);
                // Only the message body is used; the channel it came on is ignored, also for
                // pattern subscriptions.
                _queue.OnMessage(m => RedisReceiveHandler(m.Message));
                _isBoundToQueue = true;
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not subscribe to channel. Channel={_config.Channel}. Device={_device}");
                return false;
            }
        }

        /// <summary>
        /// Empty messages are discarded; errors are logged and swallowed.
        /// </summary>
        private void RedisReceiveHandler(RedisValue message)
        {
            try
            {
                // IsNullOrEmpty covers both a null value and a zero-length one.
                if (message.IsNullOrEmpty)
                {
                    _log.Debug($"Empty Redis message. Discard message. Device={_device}");
                    return;
                }

                // The raw message is handed on as a string, with this device's config.
                ProcessPayload(message.ToString(), _config);
            }
            catch (Exception e)
            {
                _log.Error(e, $"Can not receive message from Redis. Device={_device}");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose blocks on StopAsync, so the connection is closed before the base cleanup
            // runs.
            StopAsync().GetAwaiter().GetResult();
            base.Dispose(disposing);
        }
    }
}
