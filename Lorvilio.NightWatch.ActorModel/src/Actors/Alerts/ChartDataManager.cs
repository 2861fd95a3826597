using System.Collections.ObjectModel;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Charts;

namespace Lorvilio.NightWatch.ActorModel.Actors.Alerts;

/// <summary>
/// Buffers the latest values of an alert's reading per unit (and value index) for its charts,
/// keeping at most maxPointCount points per series, and the series' aggregate.
/// </summary>
public class ChartDataManager
{
    private readonly int _maxPointCount;

    public ChartData ChartData { get; } = new ChartData();

    /// <summary>The logger is not used; the caller passes none.</summary>
    public ChartDataManager(INightWatchLogger? logger, int? maxPointCount)
    {
        _maxPointCount = maxPointCount ?? 0;
    }

    public void Push(Guid unitUid, string valueName, double value, DateTimeOffset receivedOnUtc, int? index)
    {
        var key = new ChartDataKey(unitUid, valueName, index);
        var points = ChartData.DataPoints.GetOrAdd(key, _ => new ObservableCollection<NwDataPoint>());
        points.Add(new NwDataPoint(receivedOnUtc, value));
        // With no positive count nothing is kept but the latest point.
        while (points.Count > Math.Max(_maxPointCount, 1))
            points.RemoveAt(0);

        var values = points.Select(p => p.Value).ToList();
        var mode = values.GroupBy(v => v).Where(g => g.Count() > 1).OrderByDescending(g => g.Count()).Select(g => (double?)g.Key).FirstOrDefault();
        ChartData.Aggregates[key] = new NwAggregateDataPoint
        {
            First = points.First(),
            Last = points.Last(),
            Min = points.MinBy(p => p.Value),
            Max = points.MaxBy(p => p.Value),
            Average = values.Average(),
            Mean = values.Average(),
            Mode = mode
        };
    }
}
