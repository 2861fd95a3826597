/*
 * Checks that two InfluxDB sinks, one for readings and one for alerts, write points to a local
 * HTTP server whose Recorder keeps each request. InfluxWrite.Points parses the points back from
 * those recorded writes, either all of them or those for one bucket.
 */
using HttpStandIn;
using Lorvilio.NightWatch.Commons;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.Sinks;

public class InfluxSinkTests
{
    /// <summary>Readings become points with the reading's tags; a reading alert becomes an alert point.</summary>
    [Fact]
    public async Task ReadingsAndAlerts_AreWrittenAsPoints()
    {
        await using var http = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
        await http.StartAsync();
        var recorder = http.Services.GetRequiredService<Recorder>();
        var alertSink = Guid.NewGuid();
        // Both sinks share this URL, org and encrypted token, and the alert sink adds its own
        // bucket and measurement name.
        var influx = $"\"Url\": \"{http.Urls.First()}\", \"Org\": \"nw\", \"TokenEnc\": \"{EncryiptionUtils.EncryptString("secret")}\"";
        using var host = new SinkTestHost($$"""
            "InfluxDbSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", {{influx}}, "Bucket": "readings" },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", {{influx}}, "Bucket": "alerts", "Measurement": "nw-alert" } ]
            """);

        host.PublishReadings(("energy", 42.5));
        host.PublishReadingAlert(alertSink);
        // At least two points are needed: one reading point and one alert point, across both
        // buckets.
        await SinkTestHost.Until(() => InfluxWrite.Points(recorder).Count >= 2);

        var reading = Assert.Single(InfluxWrite.Points(recorder, "readings"));
        // The data sink sets no measurement, so its point is expected under nw-reading, with
        // device, unit and tenant tags.
        Assert.Equal(("nw-reading", 42.5, "press", "kWh", host.TenantId.ToString()),
            (reading.Measurement, reading.Fields["value"], reading.Tags["device"], reading.Tags["measurementunit"], reading.Tags["tenantuid"]));
        var alert = Assert.Single(InfluxWrite.Points(recorder, "alerts"));
        Assert.Equal(("nw-alert", "hot", 99d), (alert.Measurement, alert.Tags["alert"], alert.Fields["value"]));
    }
}
