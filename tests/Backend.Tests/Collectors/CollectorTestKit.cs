using System.Collections.Concurrent;
using System.Text.Json;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Xunit;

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

    /// <summary>Waits up to 20 s for a matching result, calling <paramref name="poke"/> (e.g. a publish) every half second.</summary>
    public async Task<DataReadingResult> WaitFor(Func<DataReadingResult, bool> match, Func<Task> poke = null)
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (DateTime.UtcNow < deadline)
        {
            var found = Results.FirstOrDefault(match);
            if (found != null) return found;
            if (poke != null) await poke();
            await Task.Delay(500);
        }

        Assert.Fail($"no matching result; errors: {string.Join(" | ", Errors.Select(e => e.Exception?.InnerException?.Message ?? e.Message))}");
        return null;
    }

    public static DataReading Reading(DataReadingResult result, string name) => result.Readings.Single(r => r.ReadingDefinitionName == name);
}
