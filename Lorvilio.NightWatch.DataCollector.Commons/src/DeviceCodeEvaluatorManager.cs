/*
 * Keeps one scripting evaluator per device in a concurrent dictionary keyed by the device's Uid.
 * AddOrGet creates and caches an evaluator the first time a device is requested. Remove and
 * RemoveAll dispose evaluators as they drop them. Dispose empties the cache and then drops the
 * dictionary itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.Commons
{
    public class DeviceCodeEvaluatorManager
    {
        private readonly INightWatchLogger _log;

        private IDictionary<Guid, Scripting.DeviceCodeEvaluator> _dict = new ConcurrentDictionary<Guid, Scripting.DeviceCodeEvaluator>();

        public DeviceCodeEvaluatorManager(INightWatchLogger? logger = default)
        {
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
        }
        public Scripting.DeviceCodeEvaluator AddOrGet(Device device)
        {
            // A stored entry is reused, and a new evaluator receives the device and this manager's
            // context logger.
            var value = _dict.TryGetValue(device.Uid, out var existing) 
                ? existing 
                : new Scripting.DeviceCodeEvaluator(device, _log);

            if (existing == null)
            {
                _dict[device.Uid] = value;
            }

            return _dict[device.Uid];
        }

        public Scripting.DeviceCodeEvaluator? Remove(Device device)
        {
            // This check also covers the dictionary having been nulled by Dispose, in which case
            // the method returns null.
            if (_dict?.Count is null or <= 0)
            {
                return default;
            }

            if (_dict.TryGetValue(device.Uid, out var existing))
            {
                _dict.Remove(device.Uid);
            }

            // The evaluator is disposed before it is returned, so the caller receives an
            // already-disposed instance, or null when the Uid was absent.
            existing?.Dispose();

            return existing;
        }

        public void RemoveAll()
        {
            if (_dict?.Count is null or <= 0)
            {
                return;
            }

            foreach (var kvp in _dict)
            {
                kvp.Value?.Dispose();
            }

            _dict.Clear();
        }

        public void Dispose()
        {
            RemoveAll();

            _dict = null!;
        }
    }
}
