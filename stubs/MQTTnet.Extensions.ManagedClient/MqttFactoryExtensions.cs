// Stand-in replacement for the unserved MQTTnet.Extensions.ManagedClient package (MQTTnet v4 API), written over MQTTnet 5.
namespace MQTTnet.Extensions.ManagedClient
{
    public static class MqttFactoryExtensions
    {
        public static IManagedMqttClient CreateManagedMqttClient(this MqttFactory factory)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));

            return new ManagedMqttClient(factory.CreateMqttClient());
        }
    }
}
