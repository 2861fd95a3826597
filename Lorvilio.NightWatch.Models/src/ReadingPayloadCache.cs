using System.Collections.Concurrent;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// The latest payload of every reading key seen so far; safe to share between actors.
/// </summary>
public class ReadingPayloadCache
{
    private readonly ConcurrentDictionary<ReadingPayloadKey, ReadingPayload> _items = new();

    public void UpdateCache(List<ReadingPayload> readings)
    {
        foreach (var r in readings?.Where(x => x != null) ?? [])
        {
            _items[r.Key()] = r;
        }
    }

    public List<ReadingPayload> GetItems() => _items.Values.ToList();
}
