/*
 * Turns one DataReadingResult into outgoing messages for each sink kind: MQTT, Azure Service Bus,
 * Redis, RabbitMQ and webhooks, plus Redis chart series. Each sink method follows the same path.
 * For each usable topic it combines the caller filter with the topic's MES mode through
 * ApplyMesModeFilter. SerializeToSinkPayload then produces descriptor-keyed JSON strings for the
 * topic's publish type, and each non-blank string is wrapped in that sink's message type.
 * TransformChartData works differently: it joins numeric readings against chart definitions and
 * groups the values per unit and definition.
 */
using MQTTnet;
using MQTTnet.Protocol;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using System.Text;
using Lorvilio.NightWatch.ActorModel.Support;
using Azure.Messaging.ServiceBus;
using System.Net.Http;
using Lorvilio.NightWatch.Influx;
using RabbitMQ.Client;

namespace Lorvilio.NightWatch.ActorModel
{
    public static class DeviceReadingsTransformExtensions
    {

        /// <summary>
        /// Picks the serializer for the topic's publish type. A null publish type, or one the
        /// switch does not list, yields null instead of a dictionary. The dictionary keys are
        /// descriptors that MQTT and Redis use to build the concrete topic name.
        /// </summary>
        private static Dictionary<NwSinkPayloadDescriptor, string> SerializeToSinkPayload(this DataReadingResult payload, ReadingPublishTypes? publishType, Func<DataReading, bool>? filter = null)
        {
            if (publishType != null)
            {
                // Device_AsIs takes no filter, so the MES-mode and caller filters are ignored
                // for that publish type.
                switch(publishType)
                {
                    case ReadingPublishTypes.Device_AsIs:
                        return payload.SerializeToSinkPayload_By_Device_AsIs();
                    case ReadingPublishTypes.Device_Flat:
                        return payload.SerializeToSinkPayload_Device_Flat(filter);
                    case ReadingPublishTypes.Device_GroupedByUnit:
                        return payload.SerializeToSinkPayload_Device_GroupedByUnit(filter);
                    case ReadingPublishTypes.Unit_Flat:
                        return payload.SerializeToSinkPayload_Unit_Flat(filter);
                    case ReadingPublishTypes.Unit_AsIs:
                        return payload.SerializeToSinkPayload_Unit_AsIs(filter);
                }
            }
            return null;
            
        }


        /// <summary>
        /// TopicMesMode
        /// Signal = 10,
        /// NonSignal = 20
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private static Func<DataReading, bool>? ApplyMesModeFilter(TopicMesMode mode, Func<DataReading, bool>? filter)
        {
            // The caller filter runs first and short-circuits. Signal keeps readings with a
            // non-blank SignalType whose MesProcess is not explicitly false, so a missing
            // MesProcess counts as true. NonSignal needs a blank SignalType and MesProcess exactly
            // false. A reading with no ReadingDefExtraProps has a null MesProcess, which is not
            // equal to false, so NonSignal drops it. Any other mode returns the caller filter
            // unchanged, possibly null.
            return mode switch
            {
                TopicMesMode.Signal => new Func<DataReading, bool>(x =>
                    (filter == null || filter(x))
                    && !string.IsNullOrWhiteSpace(x.ReadingDefExtraProps?.SignalType)
                    && (x.ReadingDefExtraProps?.MesProcess != false)
                ),
                TopicMesMode.NonSignal =>  new Func<DataReading, bool>(x =>
                    (filter == null || filter(x))
                    && string.IsNullOrWhiteSpace(x.ReadingDefExtraProps?.SignalType)
                    && (x.ReadingDefExtraProps?.MesProcess == false)
                ),
                _ => filter
            };
        }



        public static List<MqttApplicationMessage> TransformMqtt(this DataReadingResult payload, List<MqttTopic> topics, Func<DataReading, bool>? filter = null)
        {
            // A null payload or an empty topic list gives null rather than an empty list. If
            // topics exist but nothing serializes, the result is an empty list.
            if (payload == null || !topics.HasItems()) return null;

            var result = new List<MqttApplicationMessage>();
            // Disabled topics are skipped. Each enabled topic is serialized on its own, so one
            // reading can be published once per topic and in a different shape for each.
            foreach (var topic in topics.Where(x => x.Enabled))
            {
                var mesFilter = ApplyMesModeFilter(topic.MesMode, filter);
                Dictionary<NwSinkPayloadDescriptor, string> payloads = payload.SerializeToSinkPayload(topic.PublishType, mesFilter);
                if (payloads.HasItems())
                {
                    foreach (var (readingTypeDescriptor ,val) in payloads)
                    {
                        // Blank serializations are dropped, so no empty message is published.
                        if (!string.IsNullOrWhiteSpace(val))
                        {
                            var msg = new MqttApplicationMessage();
                            byte[] data = Encoding.UTF8.GetBytes(val);

                            msg.QualityOfServiceLevel = topic.QualityOfServiceLevel;
                            msg.PayloadSegment = data;
                            msg.ContentType = "application/json";

                            // The descriptor selects the concrete topic name, and its parts are
                            // joined with "/" as MQTT topic levels.
                            msg.Topic = topic.ReadingTopicOrQueue(payload.TenantId, payload.InstanceId, readingTypeDescriptor, "/");
                            result.Add(msg);
                        }
                    }
                }
            }
            return result;
        }
        public static List<AzureServiceBusMessageTopicQueue> TransformAzureServiceBus(this DataReadingResult payload, List<AzureServiceBusItemConfig> serviceBusItems, Func<DataReading, bool>? filter = null)
        {
            // Returns null unless at least one item has a queue or topic name. Unlike the other
            // sinks there is no Enabled check, so every named item is used.
            if (payload == null || !serviceBusItems.HasItems() || !serviceBusItems.Any(x => !string.IsNullOrWhiteSpace(x.QueueOrTopicName))) return null;

            var result = new List<AzureServiceBusMessageTopicQueue>();
            foreach (var queueOrTopic in serviceBusItems.Where(x => !string.IsNullOrWhiteSpace(x.QueueOrTopicName)))
            {
                var mesFilter = ApplyMesModeFilter(queueOrTopic.MesMode, filter);
                Dictionary<NwSinkPayloadDescriptor, string> payloads = payload.SerializeToSinkPayload(queueOrTopic.PublishType, mesFilter);
                if (payloads.HasItems())
                {
                    // The descriptor is discarded, so every payload of one item goes to that
                    // item's single queue or topic name.
                    foreach (var (_, val) in payloads)
                    {
                        if (!string.IsNullOrWhiteSpace(val))
                        {
                            byte[] data = Encoding.UTF8.GetBytes(val);
                            // The JSON is sent as UTF-8 bytes, and no content type is set on the
                            // message here.
                            var msg = new ServiceBusMessage(data);
                            result.Add(new AzureServiceBusMessageTopicQueue { TopicOrQueueName = queueOrTopic.QueueOrTopicName, Message = msg });
                        }
                    }
                }
            }
            return result;
        }
        public static List<RedisMessage> TransformRedis(this DataReadingResult payload, List<RedisTopic> topics, Func<DataReading, bool>? filter = null)
        {
            if (payload == null || !topics.HasItems()) return null;

            var result = new List<RedisMessage>();
            foreach (var topic in topics.Where(x => x.Enabled))
            {
                var mesFilter = ApplyMesModeFilter(topic.MesMode, filter);
                Dictionary<NwSinkPayloadDescriptor, string> payloads = payload.SerializeToSinkPayload(topic.PublishType, mesFilter);
                if (payloads.HasItems())
                {
                    foreach (var (readingTypeDescriptor, val) in payloads)
                    {
                        if (!string.IsNullOrWhiteSpace(val))
                        {
                            // The channel name joins its parts with ":" in the Redis key style.
                            // Tenant and instance are taken from the payload.
                            var msg = new RedisMessage(topic.ReadingTopicOrQueue(payload.TenantId, payload.InstanceId, readingTypeDescriptor, ":"), val);
                            result.Add(msg);
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Unlike MQTT and Redis, tenant and instance come from the arguments rather than from the
        /// payload.
        /// </summary>
        public static List<RabbitMessage> TransformRabbit(this DataReadingResult payload, Guid tenantId, Guid instanceId, List<RabbitTopic> topics, SinkKinds sinkKind, Func<DataReading, bool>? filter = null)
        {
            if (payload == null || !topics.HasItems()) return null;

            var result = new List<RabbitMessage>();
            foreach (var topic in topics.Where(x => x.Enabled))
            {
                var mesFilter = ApplyMesModeFilter(topic.MesMode, filter);
                Dictionary<NwSinkPayloadDescriptor, string> payloads = payload.SerializeToSinkPayload(topic.PublishType, mesFilter);
                if (payloads.HasItems())
                {
                    foreach (var (_, val) in payloads)
                    {
                        if (!string.IsNullOrWhiteSpace(val))
                        {
                            // The routing key depends only on the topic, the ids, the sink kind
                            // and the publish-type code, not on the descriptor. So all payloads of
                            // one topic share the same key.
                            var routingKey = topic.RoutingKey(tenantId, instanceId, sinkKind, topic.PublishType.GetCode());
                            var msg = new RabbitMessage(
                                topic.ExchangeName,
                                routingKey,
                                val);
                            result.Add(msg);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 資料傳送到 IOT WEB_HOOK
        /// </summary>
        /// <param name="payload"></param>
        /// <param name="topics"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static List<WebHookHttpRequest> TransformWebHook(this DataReadingResult payload, List<WebHookSinkTopic> topics, Func<DataReading, bool>? filter = null)
        {
            if (payload == null || !topics.HasItems()) return null;

            var result = new List<WebHookHttpRequest>();
            foreach (var topic in topics.Where(x => x.Enabled))
            {
                var mesFilter = ApplyMesModeFilter(topic.MesMode, filter);
                Dictionary<NwSinkPayloadDescriptor, string> payloads = payload.SerializeToSinkPayload(topic.PublishType, mesFilter);
                if (payloads.HasItems())
                {
                    foreach (var (_, val) in payloads)
                    {
                        if (!string.IsNullOrWhiteSpace(val))
                        {
                            // Each request is a POST with a UTF-8 JSON body and no URI set here.
                            // The topic is kept alongside it in WebHookHttpRequest.
                            var req = new HttpRequestMessage();
                            req.Method = HttpMethod.Post;
                            req.Content = new StringContent(val, Encoding.UTF8, "application/json");
                            result.Add(new WebHookHttpRequest(topic, req));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The topic MES mode is not applied here. The optional filter is evaluated per reading, so
        /// it keeps or drops all numeric values of a reading together.
        /// </summary>
        public static List<RedisPayload>? TransformChartData(this DataReadingResult payload, List<ChartReadingDefinition> readingDefs, Guid tenantId, Func<DataReading, bool> filter = null)
        {
            // Only a null payload gives null. When no definition matches, the result is an empty
            // list.
            if (payload == null) return null;

            // This mutates the caller's definitions. The join compares Key (name, index and unit)
            // only, so the culture-dependent DisplayName and Enabled on either side do not matter.
            readingDefs.ForEach(x => x.DisplayName = null); // the display name depends on culture, so clear it - not needed

            // select numeric readings
            var numelist = payload.Readings
                .FilterNumericReadings()
                .SelectMany(
                    r => r.Values.FilterNumericReadingValues(),
                    (r, nv) => new { r, nv }
                )
                .Where(a => filter == null || filter(a.r))
                .Select(
                    a => new
                    {
                        a.r.UnitUid,
                        a.nv.Value,
                        a.r.ReceivedOnUtc,
                        a.r.ReceivedOnLocal,
                        ChartReadingDefinition = new ChartReadingDefinition
                        {
                            Name = a.r.ReadingDefinitionName,
                            DisplayName = a.r.ReadingDefinitionDispayText,
                            MeasurementUnit = a.r.MeasurementUnit,
                            Index = a.nv.Index
                        }
                    }
                );

            // group readings by unit + definition, only those in definitions
            var result = readingDefs
                .Join(numelist, rd => rd.Key, r => r.ChartReadingDefinition.Key, (rd, r) => r)
                .GroupBy(x => new { x.UnitUid, x.ChartReadingDefinition })
                .Select(
                    g => new
                    {
                        g.Key,
                        Values = g.Select(x => new NwChartValue(x.ReceivedOnUtc, x.ReceivedOnLocal, x.Value)).ToList()
                    }
                )
                .ToList();


            // Each group becomes one Redis payload whose values are its points serialized as JSON
            // strings. For example, two readings from one unit that both match definition Temp at
            // index 0 give one payload holding two chart values.
            List<RedisPayload> outputs = new List<RedisPayload>();
            foreach (var r in result)
            {
                var chartReadingDefinition= r?.Key?.ChartReadingDefinition;
                var unitUid = r?.Key?.UnitUid;

                var chartValues = r?.Values?.Select(x => x.SerializeAsJson(false, true))?.ToArray();
                // The key ends with the definition's KeyHash_Sha1, giving one chart series key per
                // tenant, unit and definition.
                var payload1 = new RedisPayload($"nightwatch:{tenantId}:chartdata:{unitUid}:{chartReadingDefinition.KeyHash_Sha1}", chartValues);
                outputs.Add(payload1);
            }

            return outputs;
        }
    }
}
