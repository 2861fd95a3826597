using InfluxDB.Client;
using InfluxDB.Client.Core;
using InfluxDB.Client.Writes;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Influx;

/// <summary>
/// Writes to an InfluxDB 2 server: each Write opens a client and a write API, runs the action and
/// disposes both, which flushes the points written.
/// </summary>
public class InfluxDbService
{
    private readonly InfluxDBClientOptions _options;

    public InfluxDbService(InfluxDBClientOptions options)
    {
        _options = options;
    }

    public void Write(Action<WriteApi> action)
    {
        using var client = new InfluxDBClient(_options);
        using var writeApi = client.GetWriteApi();
        action(writeApi);
    }
}

public static class InfluxExtensions
{
    /// <summary>
    /// Client options of an Influx sink: token or user name/password by AuthScheme.
    /// </summary>
    public static InfluxDBClientOptions ToInfluxDbClientOptions(this InfluxSinkConfig c)
    {
        var options = new InfluxDBClientOptions(c.Url)
        {
            Org = c.Org,
            Bucket = c.Bucket,
            Timeout = c.Timeout,
            AllowHttpRedirects = c.AllowHttpRedirects,
            VerifySsl = c.VerifySsl,
            LogLevel = (LogLevel)c.LogLevel,
        };
        if (c.AuthScheme == NwInfluxAuthenticationScheme.Token)
            options.Token = c.Token;
        else if (c.AuthScheme == NwInfluxAuthenticationScheme.Session)
        {
            options.Username = c.Username;
            options.Password = c.Password;
        }
        return options;
    }

    public static PointData TagIf(this PointData p, Func<bool> when, string name, string value)
        => when() ? p.Tag(name, value) : p;

    public static PointData FieldIf(this PointData p, Func<bool> when, string name, object value)
        => when() ? p.Field(name, value) : p;
}
