using System.Globalization;

namespace Lorvilio.NightWatch.Commons;

public static class DateTimeOffsetUtils
{
    /// <summary>Calendar day of <paramref name="utc"/> at the local <paramref name="offset"/>.</summary>
    public static DateOnly ToLocalDay(this DateTimeOffset utc, TimeSpan offset) => DateOnly.FromDateTime(utc.ToOffset(offset).DateTime);

    /// <summary>"yyyy-MM-dd" of <see cref="ToLocalDay"/>.</summary>
    public static string ToLocalDayString(this DateTimeOffset utc, TimeSpan offset)
        => utc.ToLocalDay(offset).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>Epoch milliseconds as text (Timestream MILLISECONDS).</summary>
    public static string ToAWSString(this DateTimeOffset value) => value.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);

    /// <summary>Epoch milliseconds as text; a DateTime of unspecified kind is taken as UTC.</summary>
    public static string ToAWSString(this DateTime value)
        => new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc)).ToAWSString();
}
