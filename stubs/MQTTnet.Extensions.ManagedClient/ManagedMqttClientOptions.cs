// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
using MQTTnet.Server;

namespace MQTTnet.Extensions.ManagedClient
{
    /// <summary>
    /// Carries only these four settings, unlike the MQTTnet v4 class, which also offers others such
    /// as a pending-message storage and a connection check interval.
    /// </summary>
    public sealed class ManagedMqttClientOptions
    {
        public MqttClientOptions ClientOptions { get; set; }

        public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);

        public int MaxPendingMessages { get; set; } = int.MaxValue;

        public MqttPendingMessagesOverflowStrategy PendingMessagesOverflowStrategy { get; set; } = MqttPendingMessagesOverflowStrategy.DropNewMessage;
    }

    public sealed class ManagedMqttClientOptionsBuilder
    {
        readonly ManagedMqttClientOptions _options = new ManagedMqttClientOptions();

        public ManagedMqttClientOptionsBuilder WithPendingMessagesOverflowStrategy(MqttPendingMessagesOverflowStrategy value)
        {
            _options.PendingMessagesOverflowStrategy = value;
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithMaxPendingMessages(int value)
        {
            _options.MaxPendingMessages = value;
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan value)
        {
            _options.AutoReconnectDelay = value;
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions value)
        {
            _options.ClientOptions = value;
            return this;
        }

        public ManagedMqttClientOptions Build()
        {
            if (_options.ClientOptions == null) throw new InvalidOperationException("The client options are not set.");

            return _options;
        }
    }
}
