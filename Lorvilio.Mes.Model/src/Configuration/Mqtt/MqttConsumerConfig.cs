/*
 * MQTT consumer settings: a connection, a QoS level (ExactlyOnce by default), a validity check,
 * and a per-tenant topic.
 */
using Lorvilio.NightWatch.Models.Brokers;
using MQTTnet.Protocol;
using System.ComponentModel;

namespace Lorvilio.Mes.Model.Configuration.Mqtt;

public class MqttConsumerConfig
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MqttConnectionConfig Connection { get; set; } = new();

    public MqttQualityOfServiceLevel QOS { get; set; } = MqttQualityOfServiceLevel.ExactlyOnce;

    /// <summary>
    /// A null Connection counts as invalid.
    /// </summary>
    public bool IsValid() => Connection?.IsValid() ?? false;

    public string Topic(Guid tenantId) => $"trexmes/{tenantId}/consumer";
}
