namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Same members and values as InfluxDBClientOptions.AuthenticationScheme.
    /// </summary>
    public enum NwInfluxAuthenticationScheme
    {
        Anonymous = 0,
        Session = 1,
        Token = 2,
    }
}
