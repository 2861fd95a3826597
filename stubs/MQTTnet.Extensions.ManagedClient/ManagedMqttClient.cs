// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
using MQTTnet.Exceptions;
using MQTTnet.Protocol;
using MQTTnet.Server;

namespace MQTTnet.Extensions.ManagedClient
{
    /// <summary>
    /// Keeps one MQTTnet 5 IMqttClient connected. A connection loop connects, waits AutoReconnectDelay after a
    /// failed attempt, and sends the recorded subscriptions (all of them after a reconnect without a kept
    /// session). A publishing loop runs while connected and sends the pending queue in order.
    /// </summary>
    internal sealed class ManagedMqttClient : IManagedMqttClient
    {
        static readonly TimeSpan ConnectionCheckInterval = TimeSpan.FromSeconds(1);

        readonly IMqttClient _mqtt;
        readonly LinkedList<ManagedMqttApplicationMessage> _queue = new LinkedList<ManagedMqttApplicationMessage>();
        readonly SemaphoreSlim _queueSignal = new SemaphoreSlim(0);
        readonly SemaphoreSlim _wakeConnectionLoop = new SemaphoreSlim(0);
        readonly Dictionary<string, MqttQualityOfServiceLevel> _subscriptions = new Dictionary<string, MqttQualityOfServiceLevel>();
        readonly Dictionary<string, MqttQualityOfServiceLevel> _toSubscribe = new Dictionary<string, MqttQualityOfServiceLevel>();
        readonly HashSet<string> _toUnsubscribe = new HashSet<string>();
        readonly object _publishLock = new object();

        ManagedMqttClientOptions _options;
        CancellationTokenSource _connectionCts;
        Task _connectionTask;
        CancellationTokenSource _publishCts;
        Task _publishTask;
        bool _cleanDisconnect = true;
        bool _disposed;

        public ManagedMqttClient(IMqttClient mqttClient)
        {
            _mqtt = mqttClient;
            _mqtt.ApplicationMessageReceivedAsync += e => RaiseAsync(ApplicationMessageReceivedAsync, e);
            _mqtt.DisconnectedAsync += e =>
            {
                Signal(_wakeConnectionLoop);
                return RaiseAsync(DisconnectedAsync, e);
            };
        }

        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public event Func<ApplicationMessageProcessedEventArgs, Task> ApplicationMessageProcessedAsync;

        public event Func<ApplicationMessageSkippedEventArgs, Task> ApplicationMessageSkippedAsync;

        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        public bool IsStarted => _connectionCts != null;

        public bool IsConnected => _mqtt.IsConnected;

        public Task StartAsync(ManagedMqttClientOptions options)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (options == null) throw new ArgumentNullException(nameof(options));
            if (options.ClientOptions == null) throw new ArgumentException("The client options are not set.", nameof(options));
            if (IsStarted) throw new InvalidOperationException("The managed client is already started.");

            _options = options;
            _cleanDisconnect = true;
            var cts = new CancellationTokenSource();
            _connectionCts = cts;
            _connectionTask = Task.Run(() => MaintainConnectionAsync(cts.Token));
            return Task.CompletedTask;
        }

        public async Task StopAsync(bool cleanDisconnect = true)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (!IsStarted) return;

            _cleanDisconnect = cleanDisconnect;
            _connectionCts.Cancel();
            lock (_queue) _queue.Clear();

            try { await _connectionTask.ConfigureAwait(false); } catch { }

            _connectionCts.Dispose();
            _connectionCts = null;
            _connectionTask = null;
        }

        public async Task EnqueueAsync(MqttApplicationMessage applicationMessage)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (applicationMessage == null) throw new ArgumentNullException(nameof(applicationMessage));
            if (_options == null) throw new InvalidOperationException("call StartAsync before publishing messages");

            MqttTopicValidator.ThrowIfInvalid(applicationMessage);

            var message = new ManagedMqttApplicationMessage(applicationMessage);
            ManagedMqttApplicationMessage skipped = null;
            lock (_queue)
            {
                if (_queue.Count >= _options.MaxPendingMessages)
                {
                    if (_options.PendingMessagesOverflowStrategy == MqttPendingMessagesOverflowStrategy.DropNewMessage)
                    {
                        skipped = message;
                    }
                    else if (_queue.First != null)
                    {
                        skipped = _queue.First.Value;
                        _queue.RemoveFirst();
                    }
                }

                if (skipped != message) _queue.AddLast(message);
            }

            if (skipped != message) Signal(_queueSignal);
            if (skipped != null)
                await RaiseAsync(ApplicationMessageSkippedAsync, new ApplicationMessageSkippedEventArgs(skipped)).ConfigureAwait(false);
        }

        public Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (topic == null) throw new ArgumentNullException(nameof(topic));

            lock (_subscriptions)
            {
                _subscriptions[topic] = qualityOfServiceLevel;
                _toSubscribe[topic] = qualityOfServiceLevel;
                _toUnsubscribe.Remove(topic);
            }

            Signal(_wakeConnectionLoop);
            return Task.CompletedTask;
        }

        public Task UnsubscribeAsync(string topic)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (topic == null) throw new ArgumentNullException(nameof(topic));

            lock (_subscriptions)
            {
                _subscriptions.Remove(topic);
                _toSubscribe.Remove(topic);
                _toUnsubscribe.Add(topic);
            }

            Signal(_wakeConnectionLoop);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            _connectionCts?.Cancel();
            _connectionCts = null;
            lock (_publishLock) _publishCts?.Cancel();
            _mqtt.Dispose();
        }

        async Task MaintainConnectionAsync(CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        await MaintainConnectionOnceAsync(ct).ConfigureAwait(false);
                    }
                    catch (Exception) when (!ct.IsCancellationRequested && !_disposed)
                    {
                        await Task.Delay(_options.AutoReconnectDelay, ct).ConfigureAwait(false);
                    }
                }
            }
            catch
            {
                // Cancelled by StopAsync/Dispose, or the inner client was disposed.
            }
            finally
            {
                await StopPublishingAsync().ConfigureAwait(false);
                if (!_disposed && _mqtt.IsConnected)
                {
                    var reason = _cleanDisconnect
                        ? MqttClientDisconnectOptionsReason.NormalDisconnection
                        : MqttClientDisconnectOptionsReason.DisconnectWithWillMessage;
                    try { await _mqtt.DisconnectAsync(new MqttClientDisconnectOptions { Reason = reason }, CancellationToken.None).ConfigureAwait(false); } catch { }
                }

                lock (_subscriptions)
                {
                    _subscriptions.Clear();
                    _toSubscribe.Clear();
                    _toUnsubscribe.Clear();
                }
            }
        }

        async Task MaintainConnectionOnceAsync(CancellationToken ct)
        {
            if (!_mqtt.IsConnected)
            {
                await StopPublishingAsync().ConfigureAwait(false);

                MqttClientConnectResult result;
                try
                {
                    result = await _mqtt.ConnectAsync(_options.ClientOptions, ct).ConfigureAwait(false);
                }
                catch (Exception) when (!ct.IsCancellationRequested)
                {
                    // A failed connect attempt here is only waited out and retried, with no event,
                    // unlike MQTTnet's managed client, which also raises ConnectingFailedAsync.
                    await Task.Delay(_options.AutoReconnectDelay, ct).ConfigureAwait(false);
                    return;
                }

                // Without a kept session the broker has forgotten the subscriptions: send them all again.
                await SyncSubscriptionsAsync(!result.IsSessionPresent, ct).ConfigureAwait(false);
                StartPublishing();
                return;
            }

            await _wakeConnectionLoop.WaitAsync(ConnectionCheckInterval, ct).ConfigureAwait(false);
            if (!_mqtt.IsConnected) return;

            await SyncSubscriptionsAsync(false, ct).ConfigureAwait(false);
            lock (_publishLock)
            {
                if (_publishTask != null && !_publishTask.IsCompleted) return;
            }
            StartPublishing();
        }

        async Task SyncSubscriptionsAsync(bool replayAll, CancellationToken ct)
        {
            List<string> unsubscribe;
            List<KeyValuePair<string, MqttQualityOfServiceLevel>> subscribe;
            lock (_subscriptions)
            {
                unsubscribe = replayAll ? new List<string>() : _toUnsubscribe.ToList();
                subscribe = (replayAll ? _subscriptions : _toSubscribe).ToList();
                _toUnsubscribe.Clear();
                _toSubscribe.Clear();
            }

            try
            {
                if (unsubscribe.Count > 0)
                {
                    var builder = new MqttClientUnsubscribeOptionsBuilder();
                    foreach (var topic in unsubscribe) builder.WithTopicFilter(topic);
                    await _mqtt.UnsubscribeAsync(builder.Build(), ct).ConfigureAwait(false);
                }

                if (subscribe.Count > 0)
                {
                    var builder = new MqttClientSubscribeOptionsBuilder();
                    foreach (var (topic, qos) in subscribe) builder.WithTopicFilter(topic, qos);
                    await _mqtt.SubscribeAsync(builder.Build(), ct).ConfigureAwait(false);
                }
            }
            catch (Exception) when (!ct.IsCancellationRequested)
            {
                // Not sent: keep them for the next attempt unless they were changed meanwhile.
                lock (_subscriptions)
                {
                    foreach (var topic in unsubscribe)
                        if (!_subscriptions.ContainsKey(topic)) _toUnsubscribe.Add(topic);
                    foreach (var (topic, _) in subscribe)
                        if (_subscriptions.TryGetValue(topic, out var qos)) _toSubscribe.TryAdd(topic, qos);
                }
            }
        }

        void StartPublishing()
        {
            lock (_publishLock)
            {
                var cts = new CancellationTokenSource();
                _publishCts = cts;
                _publishTask = Task.Run(() => PublishQueuedMessagesAsync(cts.Token));
            }
        }

        async Task StopPublishingAsync()
        {
            Task task;
            lock (_publishLock)
            {
                _publishCts?.Cancel();
                _publishCts = null;
                task = _publishTask;
                _publishTask = null;
            }

            if (task != null)
            {
                try { await task.ConfigureAwait(false); } catch { }
            }
        }

        async Task PublishQueuedMessagesAsync(CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested && _mqtt.IsConnected)
                {
                    ManagedMqttApplicationMessage message;
                    lock (_queue) message = _queue.First?.Value;

                    if (message == null)
                    {
                        await _queueSignal.WaitAsync(ct).ConfigureAwait(false);
                        continue;
                    }

                    // A connection failure ends this loop; the connection loop starts it again once reconnected.
                    if (!await TryPublishQueuedMessageAsync(message, ct).ConfigureAwait(false)) return;
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        async Task<bool> TryPublishQueuedMessageAsync(ManagedMqttApplicationMessage message, CancellationToken ct)
        {
            Exception error = null;
            var connectionOk = true;
            try
            {
                await _mqtt.PublishAsync(message.ApplicationMessage, ct).ConfigureAwait(false);
                lock (_queue) _queue.Remove(message);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // Stopping or reconnecting: the message stays queued.
                throw;
            }
            catch (MqttCommunicationException e)
            {
                error = e;
                connectionOk = false;
                // QoS 1 and 2 messages stay queued and are sent again after reconnecting.
                if (message.ApplicationMessage.QualityOfServiceLevel == MqttQualityOfServiceLevel.AtMostOnce)
                {
                    lock (_queue) _queue.Remove(message);
                }
            }
            catch (Exception e)
            {
                error = e;
                lock (_queue) _queue.Remove(message);
            }

            await RaiseAsync(ApplicationMessageProcessedAsync, new ApplicationMessageProcessedEventArgs(error)).ConfigureAwait(false);
            return connectionOk;
        }

        static void Signal(SemaphoreSlim signal)
        {
            if (signal.CurrentCount == 0) signal.Release();
        }

        static async Task RaiseAsync<T>(Func<T, Task> handlers, T args)
        {
            if (handlers == null) return;

            foreach (Func<T, Task> handler in handlers.GetInvocationList())
            {
                try
                {
                    await handler(args).ConfigureAwait(false);
                }
                catch
                {
                    // A failing handler must not stop the connection or publishing loop.
                }
            }
        }
    }
}
