/*
 * MQTT publisher settings: a connection, the protocol version (3.1.1 by default), a QoS level, and
 * a validity check.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.Mes.Model.Configuration.Mqtt;

public class MqttPublisherConfig
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MqttConnectionConfig Connection { get; set; } = new();

    [Category("Protocol")]
    [DisplayName("Protocol Version")]
    public MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.V311;

    /// <summary>
    /// True only for protocol version 5.0 or later, so it is false under the default. It is
    /// read-only and never serialized.
    /// </summary>
    [ReadOnly(true)]
    [JsonIgnore]
    public bool ProtocolSupportsContentType => ProtocolVersion >= MqttProtocolVersion.V500;

    public MqttQualityOfServiceLevel QOS { get; set; } = MqttQualityOfServiceLevel.ExactlyOnce;

    public bool IsValid() => Connection?.IsValid() ?? false;
}
