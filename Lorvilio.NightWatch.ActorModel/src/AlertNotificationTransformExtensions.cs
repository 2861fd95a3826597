/*
 * Turns lists of reading-alert and device-alert results into ready-to-send messages for MQTT,
 * Azure Service Bus, Redis and RabbitMQ sinks. Each Transform method walks its configured targets
 * and calls a private SerializeAlert overload, which turns the whole payload into a dictionary of
 * descriptor keys to JSON strings, shaped by that target's publish type. One message is then built
 * for each non-blank string. MQTT and Redis names are built from the descriptor key, RabbitMQ
 * routing keys from the publish type code, and Service Bus uses the configured queue name. A null
 * payload or no targets gives null rather than an empty list, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MQTTnet;
using Microsoft.Extensions.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using System.Text.Json;
using Azure.Messaging.ServiceBus;
using Lorvilio.NightWatch.ActorModel.Support;
using static Lorvilio.NightWatch.Commons.UtilityExtensions;
using static Lorvilio.NightWatch.Models.AlertReadingResultExtenions;
using StackExchange.Redis;
using Lorvilio.NightWatch.Models.Alerts;

namespace Lorvilio.NightWatch.ActorModel;

public static class AlertNotificationTransformExtensions
{

    /// <summary>
    /// Maps the reading-alert publish type to a serializer: PerAlertMessage and
    /// GroupedByUnitMessages each call their own serializer extension. Any other value, including
    /// null, falls to the default branch and returns null, so callers produce no messages for that
    /// target.
    /// </summary>
    static Dictionary<NwSinkReadingAlertPayloadDescriptor, string> SerializeAlert(this List<ReadingAlertStatusResultSurrogate> payload, AlertPublishTypes? publishType)
    {
        switch (publishType)
        {
            case AlertPublishTypes.PerAlertMessage:
                {
                    var result = payload.SerializeAs_PerAlertMessage();
                    return result;
                }
            case AlertPublishTypes.GroupedByUnitMessages:
                {
                    return payload.SerializeAs_GroupedByDevice();
                }
            default:
                break;
        }
        return null;

    }
    /// <summary>
    /// Transforms the payload into a list of MqttApplicationMessages
    /// </summary>
    /// <param name="payload"></param>
    /// <param name="tenantId"></param>
    /// <param name="instanceId"></param>
    /// <param name="topics"></param>
    /// <returns></returns>
    public static List<MqttApplicationMessage> TransformMqtt(this List<ReadingAlertStatusResultSurrogate> payload
        , Guid tenantId, Guid instanceId, List<MqttTopic> topics)
    {
        // Only a null payload is rejected here. An empty payload list still runs through the loop
        // and depends on the serializer returning nothing.
        if (payload is null || !topics.HasItems())
        {
            return null;
        }
        var result = new List<MqttApplicationMessage>();
        // Disabled topics are skipped. Each enabled topic serializes the full payload on its own,
        // so two topics with different publish types yield differently shaped messages from the
        // same alerts.
        foreach (var topic in topics.Where(x => x.Enabled))
        {
            var transformedPayload = SerializeAlert(payload, topic.AlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    // Blank serialized strings are dropped, so a topic may add fewer messages than
                    // its dictionary has entries.
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        var message = new MqttApplicationMessage();
                        byte[] encoded = System.Text.Encoding.UTF8.GetBytes(v);
                        message.QualityOfServiceLevel = topic.QualityOfServiceLevel;
                        message.PayloadSegment = encoded;
                        message.ContentType = "application/json";
                        // The topic is built from tenant, instance and the entry's descriptor key,
                        // joined with "/", the MQTT level separator. The Redis transforms use ":"
                        // for the same call.
                        message.Topic = topic.AlertTopicOrQueue(tenantId, instanceId, k, "/");
                        result.Add(message);
                    }
                }
            }
        }

        return result;

    }


    /// <summary>
    /// Builds Service Bus messages for reading alerts. The client, tenant and instance arguments
    /// play no part in building them.
    /// </summary>
    public static List<AzureServiceBusMessageTopicQueue> TransformAzureServiceBus(this List<ReadingAlertStatusResultSurrogate> payload
        , ServiceBusClient client
        , Guid tenantId, Guid instanceId, List<AzureServiceBusItemConfig> serviceBusItems)
    {
        // The third check also returns null when every item has a blank QueueOrTopicName. For
        // example, two items both named "" give null, the same as having no items at all.
        if (payload is null || !serviceBusItems.HasItems() || !serviceBusItems.Any(x => !string.IsNullOrWhiteSpace(x.QueueOrTopicName)))
        {
            return null;
        }
        var result = new List<AzureServiceBusMessageTopicQueue>();
        // Uses the same name filter as the guard, so every item reached here has a usable
        // destination. Service Bus items have no Enabled flag checked here, unlike MQTT, Redis and
        // Rabbit topics.
        foreach (var serviceBusItem in serviceBusItems.Where(x => !string.IsNullOrWhiteSpace(x.QueueOrTopicName)))
        {
            var transformedPayload = SerializeAlert(payload, serviceBusItem.AlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        // The body is the UTF-8 bytes of the JSON string.
                        var message = new ServiceBusMessage(System.Text.Encoding.UTF8.GetBytes(v));
                        // The descriptor key k is not used, so each dictionary entry becomes a
                        // separate message to the same queue or topic.
                        result.Add(new AzureServiceBusMessageTopicQueue { TopicOrQueueName = serviceBusItem.QueueOrTopicName, Message = message });
                    }
                }
            }
        }

        return result;

    }

    /// <summary>
    /// Device-alert version of the Service Bus transform. It reads DeviceAlertPublishType instead
    /// of AlertPublishType; items set to anything other than PerAlertMessage yield no messages.
    /// </summary>
    public static List<AzureServiceBusMessageTopicQueue> TransformAzureServiceBus(this List<DeviceAlertStatusResultSurrogate> payload
        , ServiceBusClient client
        , Guid tenantId, Guid instanceId, List<AzureServiceBusItemConfig> serviceBusItems)
    {
        // Same null-returning guard as the reading-alert overload: no items, or only blank-named
        // ones, gives null.
        if (payload is null || !serviceBusItems.HasItems() || !serviceBusItems.Any(x => !string.IsNullOrWhiteSpace(x.QueueOrTopicName)))
        {
            return null;
        }
        var result = new List<AzureServiceBusMessageTopicQueue>();
        foreach (var serviceBusItem in serviceBusItems.Where(x => !string.IsNullOrWhiteSpace(x.QueueOrTopicName)))
        {
            var transformedPayload = SerializeAlert(payload, serviceBusItem.DeviceAlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        var message = new ServiceBusMessage(System.Text.Encoding.UTF8.GetBytes(v));
                        result.Add(new AzureServiceBusMessageTopicQueue { TopicOrQueueName = serviceBusItem.QueueOrTopicName, Message = message });
                    }
                }
            }
        }

        return result;

    }

    /// <summary>
    /// Device alerts support only PerAlertMessage. Any other value, or null, returns null and the target
    /// is skipped.
    /// </summary>
    static Dictionary<NwSinkDeviceAlertPayloadDescriptor, string> SerializeAlert(this List<DeviceAlertStatusResultSurrogate> payload, DeviceAlertPublishTypes? publishType)
    {
        switch (publishType)
        {
            case DeviceAlertPublishTypes.PerAlertMessage:
                {
                    return payload.SerializeAs_PerAlertMessage();
                }
            default:
                break;
        }
        return null;
    }



    /// <summary>
    /// Transforms the payload into a list of MqttApplicationMessages
    /// </summary>
    /// <param name="payload"></param>
    /// <param name="tenantId"></param>
    /// <param name="instanceId"></param>
    /// <param name="topics"></param>
    /// <returns></returns>
    public static List<MqttApplicationMessage> TransformMqtt(this List<DeviceAlertStatusResultSurrogate> payload
        , Guid tenantId, Guid instanceId, List<MqttTopic> topics)
    {
        // Null payload or no topics returns null; an enabled topic whose device publish type is
        // not PerAlertMessage contributes nothing to the returned list.
        if (payload is null || !topics.HasItems())
        {
            return null;
        }
        var result = new List<MqttApplicationMessage>();
        foreach (var topic in topics.Where(x => x.Enabled))
        {
            // Device alerts are serialized only per alert, so each entry here stands for one
            // device alert.
            var transformedPayload = SerializeAlert(payload, topic.DeviceAlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        var message = new MqttApplicationMessage();
                        byte[] encoded = System.Text.Encoding.UTF8.GetBytes(v);
                        message.QualityOfServiceLevel = topic.QualityOfServiceLevel;
                        message.PayloadSegment = encoded;
                        message.ContentType = "application/json";
                        // Same topic construction as the reading-alert MQTT transform, keyed by
                        // the device-alert descriptor.
                        message.Topic = topic.AlertTopicOrQueue(tenantId, instanceId, k, "/");
                        result.Add(message);
                    }
                }
            }
        }

        return result;

    }

    /// <summary>
    /// Builds Redis messages for reading alerts, one for each non-blank serialized entry on each
    /// enabled topic.
    /// </summary>
    public static List<RedisMessage> TransformRedis(this List<ReadingAlertStatusResultSurrogate> payload
        , Guid tenantId, Guid instanceId, List<RedisTopic> topics)
    {
        // Returns null, not an empty list, when there is nothing to publish to; an empty list
        // means topics existed but produced no text.
        if (payload is null || !topics.HasItems())
        {
            return null;
        }
        var result = new List<RedisMessage>();

        foreach (var topic in topics.Where(x => x.Enabled))
        {
            var transformedPayload = SerializeAlert(payload, topic.AlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        // The channel name uses ":" as the separator, following the
                        // colon-delimited naming common in Redis. The payload is passed as the
                        // JSON string, not as bytes.
                        var message = new RedisMessage(topic.AlertTopicOrQueue(tenantId, instanceId, k, ":"), v);
                        result.Add(message);
                    }
                }
            }

        }
        return result;
    }

    /// <summary>
    /// Device-alert version of the Redis transform, driven by DeviceAlertPublishType.
    /// </summary>
    public static List<RedisMessage> TransformRedis(this List<DeviceAlertStatusResultSurrogate> payload
        , Guid tenantId, Guid instanceId, List<RedisTopic> topics)
    {
        if (payload is null || !topics.HasItems())
        {
            return null;
        }
        var result = new List<RedisMessage>();

        foreach (var topic in topics.Where(x => x.Enabled))
        {
            // Only PerAlertMessage produces entries, so other device publish types leave this
            // topic out of the result.
            var transformedPayload = SerializeAlert(payload, topic.DeviceAlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        var message = new RedisMessage(topic.AlertTopicOrQueue(tenantId, instanceId, k, ":"), v);
                        result.Add(message);
                    }
                }
            }

        }
        return result;
    }


    /// <summary>
    /// Builds RabbitMQ messages. sinkKind is passed in by the caller and goes into every routing
    /// key.
    /// </summary>
    public static List<RabbitMessage> TransformRabbit(this List<ReadingAlertStatusResultSurrogate> payload
     , Guid tenantId, Guid instanceId, List<RabbitTopic> topics, SinkKinds sinkKind)
    {
        // Null payload or no topics returns null, as in the other transforms.
        if (payload is null || !topics.HasItems())
        {
            return null;
        }
        var result = new List<RabbitMessage>();

        foreach (var topic in topics.Where(x => x.Enabled))
        {
            var transformedPayload = SerializeAlert(payload, topic.AlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        // The routing key comes from tenant, instance, sink kind and the publish
                        // type code, not from the descriptor key k. All messages from one topic
                        // therefore share a routing key and differ only in body.
                        var id = topic.RoutingKey(tenantId, instanceId, sinkKind, topic.AlertPublishType.GetCode());
                        // The message is addressed by exchange name plus routing key, so the
                        // exchange's bindings decide which queues receive it.
                        var message = new RabbitMessage(topic.ExchangeName, id, v);
                        result.Add(message);
                    }
                }
            }

        }
        return result;
    }


    /// <summary>
    /// Device-alert version of the Rabbit transform, driven by DeviceAlertPublishType.
    /// </summary>
    public static List<RabbitMessage> TransformRabbit(this List<DeviceAlertStatusResultSurrogate> payload
        , Guid tenantId, Guid instanceId, List<RabbitTopic> topics, SinkKinds sinkKind)
    {
        if (payload is null || !topics.HasItems())
        {
            return null;
        }
        var result = new List<RabbitMessage>();

        foreach (var topic in topics.Where(x => x.Enabled))
        {
            var transformedPayload = SerializeAlert(payload, topic.DeviceAlertPublishType);

            if (transformedPayload.HasItems())
            {
                foreach (var (k, v) in transformedPayload)
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        // The routing key uses the device publish type code, so within one topic
                        // it is the same for every entry.
                        var id = topic.RoutingKey(tenantId, instanceId, sinkKind, topic.DeviceAlertPublishType.GetCode());
                        var message = new RabbitMessage(topic.ExchangeName, id, v);
                        result.Add(message);
                    }
                }
            }

        }
        return result;
    }
}
