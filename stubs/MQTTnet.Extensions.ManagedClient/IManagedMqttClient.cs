// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
using MQTTnet.Protocol;

namespace MQTTnet.Extensions.ManagedClient
{
    /// <summary>
    /// An MQTT client that keeps itself connected: it reconnects after AutoReconnectDelay, queues outgoing
    /// messages (bounded by MaxPendingMessages) and replays its subscriptions after a reconnect.
    /// </summary>
    public interface IManagedMqttClient : IDisposable
    {
        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        event Func<ApplicationMessageProcessedEventArgs, Task> ApplicationMessageProcessedAsync;

        event Func<ApplicationMessageSkippedEventArgs, Task> ApplicationMessageSkippedAsync;

        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        bool IsStarted { get; }

        bool IsConnected { get; }

        /// <summary>Starts the connection loop and returns without waiting for the first connection.</summary>
        Task StartAsync(ManagedMqttClientOptions options);

        /// <summary>Stops the connection loop, drops the pending messages and forgets the subscriptions.</summary>
        Task StopAsync(bool cleanDisconnect = true);

        /// <summary>Queues the message; it is published once the client is connected.</summary>
        Task EnqueueAsync(MqttApplicationMessage applicationMessage);

        /// <summary>Records the subscription; it is sent once connected and again after every reconnect.</summary>
        Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel);

        Task UnsubscribeAsync(string topic);
    }
}
