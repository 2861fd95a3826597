/*
 * Settings for publishing MES events: an on/off switch, a broker type (RabbitMQ by default), one
 * section per broker, and a connection check interval.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.Mes.Model.Configuration.Mqtt;
using Lorvilio.Mes.Model.Configuration.Rabbit;
using Lorvilio.Mes.Model.Configuration.Redis;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Configuration;

public class MesMqPublisherConfig
{
    public bool Enabled { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public MqBrokerTypes PublisherType { get; set; } = MqBrokerTypes.RabbitMQ;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RabbitPublisherConfig Rabbit { get; set; } = new();


    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MqttPublisherConfig Mqtt { get; set; } = new();


    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RedisPublisherConfig Redis { get; set; } = new();


    /// <summary>
    /// A backing field is used so that the setter can clamp the value.
    /// </summary>
    private int _CheckConnectionIntervalInSeconds = 5;

    [DisplayName("MQ Connection Check Interval (milliseconds)")]
    public int CheckConnectionIntervalInSeconds
    {
        get => _CheckConnectionIntervalInSeconds;
        // Same rule as on the consumer: zero or a negative value becomes 5.
        set => _CheckConnectionIntervalInSeconds = value <= 0 ? 5 : value;
    }
}
