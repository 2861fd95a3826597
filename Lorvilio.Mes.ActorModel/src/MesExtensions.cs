/*
 * Internal helpers for MES actors: publishing an event on an actor system's event stream, wrapping
 * a reading for caching, narrowing readings to one tenant, instance and unit, and creating
 * work-order subscriber actors from enabled config entries. Each helper returns early when its
 * main argument is null, and the two helpers that return a value give back null in that case.
 */
using Akka.Actor;
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.ActorModel.Models;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.ActorModel {
    internal static class MesExtensions {
        public static void PublishToBroker<TData>(this ActorSystem system,
            TData e,
            (string topic, string partialTopic) routingKey) {
            if (system == null)
                return;
            // When the conversion yields null, nothing is published, so event-stream subscribers
            // never see the event.
            var brokerMsg = e.ToBrokerPublishMessage(routingKey);
            if (brokerMsg != null) {
                system.EventStream.Publish(brokerMsg);
            }
        }

        public static CachedReadingPayload WrapToCachedReading(this ReadingPayload reading)
        {
            if (reading == null) return null;
            return new CachedReadingPayload {
                Reading = reading,
            };
        }

        public static List<ReadingPayload> FilterReadingsByUnit(
            this List<ReadingPayload> readings,
            Guid tenantId,
            Guid instanceId,
            Guid unitUid) {
            if (readings == null) return null; 
            // A reading is kept only when all three ids match, and the result is a new list, so
            // the caller's list is not changed; e.g. 10 readings where 3 share the tenant,
            // instance and unit give a 3-item list.
            return readings.Where(x => x.TenantId == tenantId).Where(x => x.InstanceId == instanceId).Where(x => x.UnitUid == unitUid).ToList();
        }

        public static void CreateWorkOrderSubscriberActors(
            this IUntypedActorContext context, MesConfig config,
            Dictionary<string, IActorRef> workOrderSubscribers) {
            if (context == null || config == null) return;
            // Only enabled subscriber entries are kept; a missing Consumer or WorkOrderSubscribers
            // section yields null, and the Count check below treats null the same as an empty
            // list.
            var subscriberSinkConfigs = config?.Consumer?.WorkOrderSubscribers?.Where(x => x.Enabled)
                ?.ToList();
            if (subscriberSinkConfigs?.Count > 0) {
                // Delegates to the overload that takes the tenant id and the filtered sink list,
                // and passes the caller's dictionary through to it unchanged.
                context.CreateWorkOrderSubscriberActors(config.TenantId,
                    subscriberSinkConfigs, workOrderSubscribers);
            }
        }

    }
}
