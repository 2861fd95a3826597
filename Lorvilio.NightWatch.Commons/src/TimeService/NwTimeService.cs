namespace Lorvilio.NightWatch.TimeService;

/// <summary>
/// The clock for every "received on system time" stamp.
/// </summary>
public static class NwTimeService
{
    public static Func<DateTimeOffset> Clock { get; set; } = () => DateTimeOffset.UtcNow;

    public static DateTimeOffset UtcNow => Clock();
}
