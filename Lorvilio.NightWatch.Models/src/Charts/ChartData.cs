/*
 * Holds chart series and their aggregates in two thread-safe dictionaries keyed by ChartDataKey:
 * one maps each key to an observable point collection, the other to a single aggregate.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace Lorvilio.NightWatch.Models.Charts;

public class ChartData
{
    public ConcurrentDictionary<ChartDataKey, ObservableCollection<NwDataPoint>> DataPoints { get; private set; } = new ConcurrentDictionary<ChartDataKey, ObservableCollection<NwDataPoint>>();
    
    public ConcurrentDictionary<ChartDataKey, NwAggregateDataPoint> Aggregates { get; private set; } = new ConcurrentDictionary<ChartDataKey, NwAggregateDataPoint>();
}
