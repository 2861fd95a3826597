/*
 * Defines the message that carries decoded work-order batches from subscriber actors to their
 * parent. Also provides an extension that creates one subscriber child per enabled broker config
 * for a tenant. Each created child is recorded in the caller's dictionary, and that dictionary is
 * also checked to skip configs that already have a child, so repeated calls add only new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Akka.Actor;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers.Actors;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;

/// <summary>
/// Sent by each subscriber actor to its parent. Payload holds the deserialized array from one
/// broker message.
/// </summary>
public class MqWorkOrderMessage
{
    public MqWorkOrderMessage()
    {
    }
    public Models.WorkOrder.MesExternalWorkOrderPayload[] Payload { get; set; }
}

public static class WorkOrderActorModelExtensions
{
    public static void CreateWorkOrderSubscriberActors(this IUntypedActorContext context,
                                                    Guid tenantId,
                                                    List<MqConfigBase> configs,
                                                    Dictionary<string, IActorRef> workOrderSubscribers)
    {
        // Disabled configs are dropped. A null list or one with no enabled configs returns without
        // creating anything.
        var validConfigs = configs?.Where(x => x.Enabled).ToList();
        if ((validConfigs?.Count ?? 0) <= 0)
            return;

        foreach (var config in validConfigs)
        {
            // The dictionary key includes the config Uid, and the child actor name is type
            // name plus that key. Two enabled configs of the same type for one tenant get different
            // keys and different child names.
            var actorName = $"{config.Uid}_{tenantId}";
            // An existing entry is left as is, so calling again with the same configs creates no
            // duplicate children.
            if (!workOrderSubscribers.ContainsKey(actorName))
            {
                if (config is MqttSubscriberConfig mqttSubscriberConfig)
                {
                    var actorProps = MqttWorkOrderSubscriberActor.CreateProps(context.System, tenantId, mqttSubscriberConfig);
                    var subscriberActor = context.ActorOf(actorProps, $"{MqttWorkOrderSubscriberActor.Name}_{actorName}");
                    workOrderSubscribers.Add(actorName, subscriberActor);
                    continue;
                }

                if (config is RabbitSubscriberConfig rabbitSubscriberConfig)
                {
                    var actorProps = RabbitWorkOrderSubscriberActor.CreateProps(context.System, tenantId, rabbitSubscriberConfig);
                    var subscriberActor = context.ActorOf(actorProps, $"{RabbitWorkOrderSubscriberActor.Name}_{actorName}");
                    workOrderSubscribers.Add(actorName, subscriberActor);
                    continue;
                }


                if (config is RedisSubscriberConfig redisSubscriberConfig)
                {
                    var actorProps = RedisWorkOrderSubscriberActor.CreateProps(context.System, tenantId, redisSubscriberConfig);
                    var subscriberActor = context.ActorOf(actorProps, $"{RedisWorkOrderSubscriberActor.Name}_{actorName}");
                    workOrderSubscribers.Add(actorName, subscriberActor);
                    continue;
                }

                // Reached only for a config type without a branch above. Children created earlier
                // in the loop stay in the dictionary.
                throw new NotImplementedException($"Work Order Subscriber of type '{config.GetType().Name}' is not supported");
            }
        }
    }
}
