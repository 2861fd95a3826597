using HttpStandIn;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.Sinks;

public class WebHookSinkTests
{
    [Fact]
    public async Task ReadingsAndAlerts_ArePostedToTheirPaths()
    {
        // Port 0 lets the OS pick a free port, which is read back from http.Urls; the data folder
        // is a fresh temp directory.
        await using var http = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
        await http.StartAsync();
        var recorder = http.Services.GetRequiredService<Recorder>();
        var alertSink = Guid.NewGuid();
        using var host = new SinkTestHost($$"""
            "WebHookSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", "BaseUrl": "{{http.Urls.First()}}/hooks", "Topics": [ { "Path": "readings", "PublishType": "Device_Flat" } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", "BaseUrl": "{{http.Urls.First()}}/hooks", "Topics": [ { "Path": "alerts", "AlertPublishType": "PerAlertMessage" } ] } ]
            """);

        host.PublishReadings(("energy", 42.5));
        host.PublishReadingAlert(alertSink);
        await SinkTestHost.Until(() => recorder.For("/hooks/").Count >= 2);

        // Each item is published only once, so exactly one post per path is expected.
        Assert.Contains("42.5", Assert.Single(recorder.For("/hooks/readings")).Body);
        Assert.Contains("hot", Assert.Single(recorder.For("/hooks/alerts")).Body);
    }
}
