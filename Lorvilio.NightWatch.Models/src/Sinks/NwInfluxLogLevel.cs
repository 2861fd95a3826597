namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Same members and values as InfluxDB.Client.Core.LogLevel.
    /// </summary>
    public enum NwInfluxLogLevel
    {
        None = 0,
        Basic = 1,
        Headers = 2,
        Body = 3,
    }
}
