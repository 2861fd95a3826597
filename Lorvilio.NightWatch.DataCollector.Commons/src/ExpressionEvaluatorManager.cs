/*
 * Caches one expression evaluator per device under the device's Uid. Each evaluator is built from
 * the shared collector configuration, the device and a logger tagged with this type. Callers fetch
 * evaluators with AddOrGet, release one device with Remove and release everything with RemoveAll.
 * Dispose runs RemoveAll and then nulls the dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.Commons
{
    public class ExpressionEvaluatorManager : IDisposable
    {
        private readonly INightWatchLogger _log;
        /// <summary>
        /// This configuration is passed unchanged to every evaluator this manager creates.
        /// </summary>
        private readonly DataCollectorConfig _config;


        private IDictionary<Guid, Scripting.Expressions.NwExpressionEvaluator> _dict = new ConcurrentDictionary<Guid, Scripting.Expressions.NwExpressionEvaluator>();

        public ExpressionEvaluatorManager(DataCollectorConfig config, INightWatchLogger? logger = default)
        {
            _config = config;
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
        }
        public Scripting.Expressions.NwExpressionEvaluator AddOrGet(Device device)
        {
            var value = _dict.TryGetValue(device.Uid, out var existing) 
                ? existing 
                : new Scripting.Expressions.NwExpressionEvaluator(_config, device, _log);

            if (existing == null)
            {
                // The new evaluator is stored only when no non-null entry was found, so repeated
                // calls for the same Uid return the cached instance.
                _dict[device.Uid] = value;
            }

            return _dict[device.Uid];
        }

        public Scripting.Expressions.NwExpressionEvaluator? Remove(Device device)
        {
            if (_dict?.Count is null or <= 0)
            {
                return default;
            }

            if (_dict.TryGetValue(device.Uid, out var existing))
            {
                _dict.Remove(device.Uid);
            }

            // The evaluator is disposed after removal, so the returned instance is already
            // disposed; the result is null when the Uid was absent.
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
                // Null values are skipped, and the dictionary is cleared only after every stored
                // evaluator has been disposed.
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
