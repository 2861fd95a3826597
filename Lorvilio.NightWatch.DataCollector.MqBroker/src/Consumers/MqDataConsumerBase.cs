/*
 * Turns JSON message bodies into device data payloads and raises each one through the DataReceived
 * event, leaving start, stop and queue binding to subclasses. ProcessPayload, callable only from
 * subclasses, checks whether the JSON root is an array and routes the body to the array or
 * single-item path. Both paths share one deserializer, resolved on first use and then reused.
 * Every payload reads _device and _tenantId, so these fields must be set before ProcessPayload
 * runs.
 */
using Newtonsoft.Json.Linq;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.MqBrokerMessages;
using Lorvilio.NightWatch.Scripting;

namespace Lorvilio.NightWatch.DataCollector.MqBroker.Consumers {
    public abstract class MqDataConsumerBase : IDisposable {

        /// <summary>
        /// One-slot semaphores: each lets only one holder in at a time.
        /// </summary>
        protected readonly SemaphoreSlim _startSem = new SemaphoreSlim(1,1);
        protected readonly SemaphoreSlim _stopSem = new SemaphoreSlim(1, 1);

        protected Device _device;
        protected Guid _tenantId;
        protected INightWatchLogger _log;
        private MqMessageDeserializerBase _deseralizer;
        private readonly MqBrokerDeserializerEvaluator _codeEvaluator;

        public event MqDataConsumerDataReceivedDelegate DataReceived;

        public MqDataConsumerBase() {
            _codeEvaluator = new MqBrokerDeserializerEvaluator(null);
        }

        public abstract Task<bool> StartAsync();
        public abstract Task StopAsync();
        protected abstract Task UnbindFromQueueAsync();
        protected abstract Task<bool> BindToQueueAsync();
	    
        /// <summary>
        /// With disposing false it returns at once, so the evaluator is released only through the
        /// public Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing == false) return;
            _codeEvaluator?.Dispose();
        }

        protected virtual void OnDataReceived(object sender, MqDataPayload payload) {
            this.DataReceived?.Invoke(sender, payload);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Text that fails to parse is logged and reported as not an array, so it falls through to
        /// the single-item path.
        /// </summary>
        private bool IsPayloadArray(string json) {
            try {
                return JToken.Parse(json).Type == JTokenType.Array;
            }
            catch (Exception ex) {
                _log.Error(ex, "Can not parse json to JToken");
                return false;
            }
        }

        private MqMessageDeserializerBase GetDeserializer(MqDataCollectorConfigBase config) {
            // The first non-null deserializer is kept for the object's lifetime, so a later config
            // with a different type is ignored. A null result is not cached, so resolution is
            // tried again on the next message.
            if (_deseralizer != null) return _deseralizer;

            var t = config.MessageDeserializerType;
            // The Class type is built by the code evaluator from the config; every other type
            // comes from the registry.
            _deseralizer = t != MqMessageDeserializerTypes.Class
                                ? MqMessageDeserializerRegistry.GetDeseralizer(config.MessageDeserializerType)
                                : _codeEvaluator.GetInstance(config);

            return _deseralizer;
        }

        private void ProcessArrayPayload(string json, MqDataCollectorConfigBase config) {
            var deseralizer = GetDeserializer(config);
            if (deseralizer == null) {
                _log.Error($"Can not resolve deserialize. Discard message. Device={_device}, MessageDeserializerType={config.MessageDeserializerType}");
                return;
            }

            var items = deseralizer.DeserializeArray(json, config);
            // A null or empty result is logged at debug level and dropped.
            if(items is not { Count: > 0}) {
                _log.Debug($"Message payload does not contain any items. Discard message. Device={_device}");
                return;
            }

            // Each deserialized item becomes one payload with its null entries removed; an item
            // with three entries, one of them null, is sent with two.
            items.ForEach(x => {
                var data = new MqDataPayload {
                    DeviceUid = _device.Uid,
                    TenantId = _tenantId,
                    Data = x.Where(d => d != null).ToArray()
                };

                OnDataReceived(this, data);
            });
        }

        private void ProcessSinglePayload(string json, MqDataCollectorConfigBase config) {
            var deseralizer = GetDeserializer(config);
            if (deseralizer == null) {
                _log.Error($"Can not resolve deserializer. Discard message. Device={_device}, MessageDeserializerType={config.MessageDeserializerType}");
                return;
            }

            var items = deseralizer.Deserialize(json, config);
            if (items is not { Count: > 0 }) {
                _log.Debug($"Message payload does not contain any items. Discard message. Device={_device}");
                return;
            }

            // Each item is wrapped in a one-element array, so three items raise DataReceived three
            // times.
            items.ForEach(x => {
                var data = new MqDataPayload {
                    DeviceUid = _device.Uid,
                    TenantId = _tenantId,
                    Data = new [] { x }
                };

                OnDataReceived(this, data);
            });
        }

        protected void ProcessPayload(string json, MqDataCollectorConfigBase config) {
            if (IsPayloadArray(json)) {
                ProcessArrayPayload(json, config);
                return;
            }

            ProcessSinglePayload(json, config);
        }
    }
}
