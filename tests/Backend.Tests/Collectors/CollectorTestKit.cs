using System.Collections.Concurrent;
using System.Text.Json;
using Backend.Tests.Sinks;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;

namespace Backend.Tests.Collectors;

/// <summary>Records what a collector raises and waits for a result that matches.</summary>
internal sealed class CollectorTestKit
{
    public ConcurrentQueue<DataReadingResult> Results { get; } = new();
    public ConcurrentQueue<DataCollectorError> Errors { get; } = new();

    public CollectorTestKit(IDataCollector collector)
    {
        collector.OnBackgroundDataReceive += (_, r) => Results.Enqueue(r);
        collector.OnError += (_, e) => Errors.Enqueue(e);
    }

    public static DataCollectorConfig Load(string json) => JsonSerializer.Deserialize<DataCollectorConfig>(json, JsonConstants.Default());

    /// <summary>Waits up to 30 s for a matching result, calling <paramref name="poke"/> (e.g. a publish) every half second.</summary>
    public async Task<DataReadingResult> WaitFor(Func<DataReadingResult, bool> match, Func<Task> poke = null)
    {
        DataReadingResult found = null;
        await SinkTestHost.Until(() => (found = Results.FirstOrDefault(match)) != null, poke);
        return found;
    }

    public static DataReading Reading(DataReadingResult result, string name) => result.Readings.Single(r => r.ReadingDefinitionName == name);
}
