namespace Lorvilio.NightWatch.Models;

/// <summary>
/// One value of a chart series and the time it was received.
/// </summary>
public record NwDataPoint(DateTimeOffset ReceivedOnUtc, double Value);
