using System.Collections.Concurrent;
using Serilog.Core;
using Serilog.Events;

namespace Lorvilio.NightWatch.ActorModel
{
    internal static partial class Extensions
    {
        /// <summary>
        /// Adds the property to every later Serilog event, on every thread, until the returned bookmark is
        /// disposed (which restores the previous value). Needs <see cref="GlobalLogContextEnricher"/> on the logger.
        /// </summary>
        public static IDisposable PushToGlobalLogContext(string name, object value)
            => GlobalLogContextEnricher.Push(name, value);
    }

    /// <summary>
    /// Serilog enricher of the process-wide properties pushed with Extensions.PushToGlobalLogContext.
    /// </summary>
    public class GlobalLogContextEnricher : ILogEventEnricher
    {
        private static readonly ConcurrentDictionary<string, object> Properties = new();

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            foreach (var p in Properties)
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(p.Key, p.Value));
        }

        internal static IDisposable Push(string name, object value)
        {
            var had = Properties.TryGetValue(name, out var previous);
            Properties[name] = value;
            return new Bookmark(() =>
            {
                if (had) Properties[name] = previous;
                else Properties.TryRemove(name, out _);
            });
        }

        private sealed class Bookmark(Action restore) : IDisposable
        {
            public void Dispose() => restore();
        }
    }
}
