// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
// MQTTnet 5 renamed v4's MqttFactory to MqttClientFactory; this keeps the v4 name the callers construct.
namespace MQTTnet
{
    public sealed class MqttFactory : MqttClientFactory
    {
    }
}
