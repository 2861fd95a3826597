/*
 * Maps each SinkTypes value to its sink configuration class through two parallel switches. Create
 * returns a new instance typed as NwSinkBase, and GetImplementationTypeFor returns the class's
 * System.Type. Both list the same fifteen cases in the same order, so a new sink type must be
 * added to both.
 */
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public static class SinkFactory
    {
        /// <summary>
        /// Returns a freshly constructed config with its property defaults; for example,
        /// SinkTypes.Redis yields a RedisSinkConfig with 25 chart data points.
        /// </summary>
        public static NwSinkBase Create(SinkTypes sinkType)
        {
            switch (sinkType)
            {
                case SinkTypes.MQTT:
                    return new MqttSinkConfig();
                case SinkTypes.RabbitMQ:
                    return new RabbitSinkConfig();
                case SinkTypes.Redis:
                    return new RedisSinkConfig();
                case SinkTypes.Database:
                    return new DatabaseSinkConfig();
                case SinkTypes.DcasEnergy:
                    return new DcasEnergySinkConfig();
                case SinkTypes.WebHook:
                    return new WebHookSinkConfig();
                case SinkTypes.OpcUa:
                    return new OpcUaSinkConfig();
                case SinkTypes.DcasPanel:
                    return new DcasPanelSinkConfig();
                // Influx2 maps to InfluxSinkConfig, so the enum and class names differ here.
                case SinkTypes.Influx2:
                    return new InfluxSinkConfig();
                case SinkTypes.EasyThingsData:
                    return new EasyThingsDataSinkConfig();
                case SinkTypes.ReThinkDb:
                    return new ReThinkDbSinkConfig();
                case SinkTypes.Kafka:
                    return new KafkaSinkConfig();
                case SinkTypes.MongoDb:
                    return new MongoDbSinkConfig();
                case SinkTypes.TimeStreamDb:
                    return new TimeStreamDbSinkConfig();
                case SinkTypes.AzureServiceBus:
                    return new AzureServiceBusSinkConfig();
                default:
                    // Any unlisted value, including one cast from an out-of-range integer, ends
                    // here and throws instead of returning null.
                    throw new System.NotSupportedException($"Specified sink '{sinkType}' type is not supported");
            }
        }

        /// <summary>
        /// Mirrors Create but returns the class without constructing it. Keep its cases in step
        /// with Create, since a value handled in one but not the other fails on only that path.
        /// </summary>
        public static System.Type GetImplementationTypeFor(SinkTypes sinkType)
        {
            switch (sinkType)
            {
                case SinkTypes.MQTT:
                    return typeof(MqttSinkConfig);
                case SinkTypes.RabbitMQ:
                    return typeof(RabbitSinkConfig);
                case SinkTypes.Redis:
                    return typeof(RedisSinkConfig);
                case SinkTypes.Database:
                    return typeof(DatabaseSinkConfig);
                case SinkTypes.DcasEnergy:
                    return typeof(DcasEnergySinkConfig);
                case SinkTypes.WebHook:
                    return typeof(WebHookSinkConfig);
                case SinkTypes.OpcUa:
                    return typeof(OpcUaSinkConfig);
                case SinkTypes.DcasPanel:
                    return typeof(DcasPanelSinkConfig);
                case SinkTypes.Influx2:
                    return typeof(InfluxSinkConfig);
                case SinkTypes.EasyThingsData:
                    return typeof(EasyThingsDataSinkConfig);
                case SinkTypes.ReThinkDb:
                    return typeof(ReThinkDbSinkConfig);
                case SinkTypes.Kafka:
                    return typeof(KafkaSinkConfig);
                case SinkTypes.MongoDb:
                    return typeof(MongoDbSinkConfig);
                case SinkTypes.TimeStreamDb:
                    return typeof(TimeStreamDbSinkConfig);
                case SinkTypes.AzureServiceBus:
                    return typeof(AzureServiceBusSinkConfig);
                default:
                    // Throws the same NotSupportedException as Create, so callers never receive a
                    // null type.
                    throw new System.NotSupportedException($"Specified sink '{sinkType}' type is not supported");
            }
        }
    }
}
