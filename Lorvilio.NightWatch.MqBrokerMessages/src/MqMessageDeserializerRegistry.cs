/*
 * On first use, builds one shared instance of every concrete deserializer in this assembly and
 * hands them out by type.
 */
namespace Lorvilio.NightWatch.MqBrokerMessages;

public static class MqMessageDeserializerRegistry
{
    static Dictionary<MqMessageDeserializerTypes, MqMessageDeserializerBase> _deserializers;


    static MqMessageDeserializerRegistry()
    {
        _deserializers = new Dictionary<MqMessageDeserializerTypes, MqMessageDeserializerBase>();
        var assembly = System.Reflection.Assembly.GetAssembly(typeof(MqMessageDeserializerRegistry));
        if (assembly == null) { return; }
        // Each concrete subclass needs a parameterless constructor and a distinct Type, because a
        // duplicate key makes Add throw and the type initializer fail.
        assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(MqMessageDeserializerBase)))
                           .Select(t => (MqMessageDeserializerBase) Activator.CreateInstance(t))
                           .ToList().ForEach(d => _deserializers.Add(d.Type, d));
    }

    public static MqMessageDeserializerBase GetDeseralizer(MqMessageDeserializerTypes type)
    {
        // An unregistered type throws KeyNotFoundException, and all callers share the returned
        // instance.
        return _deserializers[type];
    }
}
