/*
 * Chooses the consumer class from the device's MqBrokerType and passes each one the same tenant,
 * device and logger, so every call builds a new consumer.
 */
using System;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.MqBroker.Consumers
{
    internal static class MqDataConsumerFactory
    {
        public static MqDataConsumerBase Create(Guid tenantId, Device device, INightWatchLogger logger)
        {
            switch( device.MqBrokerType)
            {
                case MqBrokerTypes.Mqtt:
                    return new MqttDataConsumer(tenantId, device, logger);
                case MqBrokerTypes.Redis:
                    return new RedisDataConsumer(tenantId, device, logger);
                case MqBrokerTypes.RabbitMQ:
                    return new RabbitDataConsumer(tenantId, device, logger);
                default:
                    // Any broker type without a case throws instead of returning null, so callers
                    // never receive a null consumer.
                    throw new NotImplementedException($"MqBrokerType {device.MqBrokerType} is not implemented");
            }
        }
    }
}
