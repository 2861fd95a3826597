namespace Lorvilio.NightWatch.MqBrokerMessages;

/// <summary>
/// Payload formats. Class is a user-written MqCustomMessageDeserializerBase compiled from
/// MqDataCollectorConfigBase.DeserializerClassSourceCode; the others are built in.
/// </summary>
public enum MqMessageDeserializerTypes
{
    NameValue,
    NameValueTimestamp,
    IotBox,
    AdvantechWise_2410,
    Class
}
