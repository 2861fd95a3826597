namespace Lorvilio.NightWatch.Models.Charts;

/// <summary>
/// One point of a chart series as published to chart data stores.
/// </summary>
public record NwChartValue(DateTimeOffset ReceivedOnUtc, DateTimeOffset ReceivedOnLocal, double Value);
