// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
// MQTTnet 5 moved the v4 MQTTnet.Client types into MQTTnet; this internal placeholder only keeps the callers'
// `using MQTTnet.Client;` valid without redefining any MQTTnet 5 type.
namespace MQTTnet.Client
{
    internal static class MqttClientNamespace
    {
    }
}
