// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
namespace MQTTnet.Extensions.ManagedClient
{
    /// <summary>A message in the managed client's pending queue.</summary>
    public sealed class ManagedMqttApplicationMessage
    {
        public ManagedMqttApplicationMessage(MqttApplicationMessage applicationMessage)
        {
            ApplicationMessage = applicationMessage;
        }

        public MqttApplicationMessage ApplicationMessage { get; }
    }

    /// <summary>Raised after a queued message was sent; Exception is set when sending failed.</summary>
    public sealed class ApplicationMessageProcessedEventArgs : EventArgs
    {
        public ApplicationMessageProcessedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    /// <summary>Raised when a message is dropped because the pending queue is full.</summary>
    public sealed class ApplicationMessageSkippedEventArgs : EventArgs
    {
        public ApplicationMessageSkippedEventArgs(ManagedMqttApplicationMessage applicationMessage)
        {
            ApplicationMessage = applicationMessage;
        }

        public ManagedMqttApplicationMessage ApplicationMessage { get; }
    }
}
