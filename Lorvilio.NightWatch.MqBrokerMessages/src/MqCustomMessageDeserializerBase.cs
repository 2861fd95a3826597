/*
 * Fixes the reported type to Class for every derived deserializer.
 */
namespace Lorvilio.NightWatch.MqBrokerMessages;

public abstract class MqCustomMessageDeserializerBase : MqMessageDeserializerBase
{

    public override MqMessageDeserializerTypes Type => MqMessageDeserializerTypes.Class;
}
