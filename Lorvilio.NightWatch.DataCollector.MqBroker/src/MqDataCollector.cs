/*
 * Collects data that brokers push for each device. ConnectPushSourceAsync creates one consumer per
 * device Uid through the factory, or reuses the one it already has, hooks OnPayload to it and
 * starts it. A start that fails throws NightWatchException. OnPayload matches the payload's items
 * to the device's enabled, non-expression readings by name and hands the matches to
 * EnqueueRawData. StopPushSourceAsync and Dispose remove and dispose the consumers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.DataCollector.MqBroker.Consumers;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.DataCollector.MqBroker
{
    /// <summary>
    /// Collects what the devices' brokers (MQTT, RabbitMQ, Redis, per Device.MqBrokerType) deliver.
    /// Each received MqRawData goes to the device's readings of the same name (case-insensitive);
    /// other names are ignored. A consumer that can not start is retried per MqBrokerRetryPolicy,
    /// and checked again on every device interval.
    /// </summary>
    public class MqDataCollector : DataCollectorBase
    {
        /// <summary>
        /// Keyed by Device.Uid, so each device has at most one consumer. Connect, stop and Dispose
        /// all share this dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, MqDataConsumerBase> _consumers = new();

        public MqDataCollector(DataCollectorConfig config, INightWatchLogger logger)
            : base(new MqDataCollectorSettings { Config = config, Logger = logger })
        {
        }

        public override bool SupportOnDemandData => false;

        protected override bool IsPushSource(Device device) => true;

        protected override NwRetryPolicyBase RetryPolicy => _config.MqBrokerRetryPolicy;

        protected override async Task ConnectPushSourceAsync(Device device, CancellationToken ct)
        {
            // A repeated connect for the same device reuses the stored consumer, so its
            // DataReceived handler is attached only once and StartAsync simply runs again.
            if (!_consumers.TryGetValue(device.Uid, out var consumer))
            {
                consumer = MqDataConsumerFactory.Create(_config.TenantId, device, _log);
                // The lambda captures the Device passed on the first connect, and every later
                // payload is matched against that instance's readings.
                consumer.DataReceived += (sender, payload) => OnPayload(device, payload);
                _consumers[device.Uid] = consumer;
            }

            // On a false result the consumer stays in the dictionary, so the next connect for this
            // device calls StartAsync on it again.
            if (!await consumer.StartAsync())
            {
                throw new NightWatchException($"Can not start {device.MqBrokerType} consumer. Device={device}");
            }
        }

        protected override Task StopPushSourceAsync(Device device)
        {
            // TryRemove makes a stop for an unknown or already stopped device do nothing.
            if (_consumers.TryRemove(device.Uid, out var consumer))
            {
                consumer.Dispose();
            }

            return Task.CompletedTask;
        }

        private void OnPayload(Device device, MqDataPayload payload)
        {
            // ToList builds the reading list once; without it the query below would run
            // EnabledReadings again for every raw item.
            var readings = EnabledReadings(device).Where(x => !x.ReadingDef.IsExpression).ToList();
            // A null payload or null Data produces no items. A raw name that matches several
            // readings yields one item each. For example, raw "Temp" with readings "temp" in units
            // A and B gives two items.
            var items = (from raw in payload?.Data ?? Array.Empty<MqRawData>()
                         from x in readings
                         where string.Equals(x.ReadingDef.Name, raw.Name, StringComparison.OrdinalIgnoreCase)
                         select new RawDataItem
                         {
                             // ToClr converts the JToken value. A default TimestampUtc makes
                             // ReceivedOnUtc null.
                             Unit = x.Unit,
                             ReadingDef = x.ReadingDef,
                             Value = ToClr(raw.Value),
                             Index = raw.Index,
                             ReceivedOnUtc = raw.TimestampUtc == default ? null : raw.TimestampUtc,
                             ExtraTags = raw.ExtraTags
                         }).ToList();

            // This runs even when no name matched, passing an empty list.
            EnqueueRawData(device, items);
        }

        /// <summary>
        /// Newtonsoft leaves JSON values as JTokens: arrays become object[], other objects their JSON text.
        /// </summary>
        private static object ToClr(object value) => value switch
        {
            JArray a => a.Select(t => ToClr(t)).ToArray(),
            JValue v => v.Value,
            JToken t => t.ToString(Formatting.None),
            _ => value
        };

        public override void Dispose()
        {
            base.Dispose();
            // The base is disposed before the consumers. Clear leaves no consumer behind for a
            // later stop.
            foreach (var consumer in _consumers.Values) consumer.Dispose();
            _consumers.Clear();
        }
    }
}
