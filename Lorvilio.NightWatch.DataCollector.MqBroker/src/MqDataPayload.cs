/*
 * Groups an array of raw broker data items with the device and tenant IDs it belongs to.
 */
using System;
using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.DataCollector.MqBroker
{
    public class MqDataPayload
    {
        public Guid DeviceUid { get; set; }
        public Guid TenantId { get; set; }
        public MqRawData[] Data { get; set; }
    }
}
