/*
 * Settings for the inbound message consumer: an on/off switch, a broker type (RabbitMQ by
 * default), one section per broker, a connection check interval, and per-broker lists of
 * work-order subscribers. WorkOrderSubscribers merges the three subscriber lists into a single
 * list of MqConfigBase.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.Mes.Model.Configuration.Mqtt;
using Lorvilio.Mes.Model.Configuration.Rabbit;
using Lorvilio.Mes.Model.Configuration.Redis;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.Model.Configuration;

public class MesMqConsumerConfig
{
    public bool Enabled { get; set; }

    [DisplayName("Consumer Type")]
    [Description("Default is Rabbit")] 
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public MqBrokerTypes ConsumerType { get; set; } = MqBrokerTypes.RabbitMQ;

    [DisplayName("RabbitMQ Consumer")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RabbitConsumerConfig Rabbit { get; set; } = new();


    [DisplayName("MQTT Consumer")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MqttConsumerConfig Mqtt { get; set; } = new();


    [DisplayName("Redis MQ Consumer")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RedisConsumerConfig Redis { get; set; } = new();


    /// <summary>
    /// A backing field is used so that the setter can replace unusable values.
    /// </summary>
    private int _CheckConnectionIntervalInSeconds = 5;

    [DisplayName("MQ Connection Check Interval (milliseconds)")]
    public int CheckConnectionIntervalInSeconds
    {
        get => _CheckConnectionIntervalInSeconds;
        // Values of zero or less fall back to 5. For example, 0 or -3 both become 5, while 10
        // stays 10.
        set => _CheckConnectionIntervalInSeconds = value <= 0 ? 5 : value;
    }

    [Category("Work Order Subscribers")]
    [DisplayName("RabbitMQ WorkOrder Subscriber")]
    public List<RabbitSubscriberConfig> RabbitWorkOrderSubscribers { get; set; } = new();

    [Category("Work Order Subscribers")]
    [DisplayName("MQTT WorkOrder Subscriber")]
    public List<MqttSubscriberConfig> MqttWorkOrderSubscribers { get; set; } = new();

    [Category("Work Order Subscribers")]
    [DisplayName("Redis WorkOrder Subscriber")]
    public List<RedisSubscriberConfig> RedisWorkOrderSubscribers { get; set; } = new();


    /// <summary>
    /// Hidden from the grid. Each read builds a new list, adding MQTT, then Redis, then RabbitMQ
    /// subscribers, so adding or removing entries on the result leaves the three source lists
    /// unchanged.
    /// </summary>
    [Browsable(false)]
    public List<MqConfigBase> WorkOrderSubscribers
    {
        get
        {
            var orderSubs = new List<MqConfigBase>();
            orderSubs.SafeAddRange(MqttWorkOrderSubscribers);
            orderSubs.SafeAddRange(RedisWorkOrderSubscribers);
            orderSubs.SafeAddRange(RabbitWorkOrderSubscribers);
            return orderSubs;
        }
    }
}
