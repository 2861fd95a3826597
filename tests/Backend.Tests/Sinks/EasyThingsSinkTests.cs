using HttpStandIn;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.Sinks;

public class EasyThingsSinkTests
{
    /// <summary>
    /// The sink takes a client-credentials token, posts the collector config on the config push,
    /// then the reading values, and a work order from its MQTT subscriber; every call carries the
    /// bearer token and the sink's tenant in X-Tenant-Id.
    /// </summary>
    [Fact]
    public async Task DevicesValuesAndWorkOrders_ArePostedWithTokenAndTenant()
    {
        await using var http = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
        await http.StartAsync();
        var recorder = http.Services.GetRequiredService<Recorder>();
        var url = http.Urls.First();
        var tenantId = Guid.NewGuid();
        using var host = new SinkTestHost($$"""
            "EasyThingsDataSinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "et", "BaseUrl": "{{url}}", "TenantId": "{{tenantId}}",
              "IdentityClient": { "TokenEndpoint": "{{url}}/connect/token", "ClientId": "nw", "PlainTextClientSecret": "secret" },
              "MqttWorkOrderSubscribers": [ { "Uid": "{{Guid.NewGuid()}}", "Server": "127.0.0.1", "Port": 1883 } ] } ]
            """);
        List<RecordedRequest> Sent(string route) => recorder.For(EasyThingsSinkApi.Base + route);

        await SinkTestHost.Until(() => Sent("numeric-values").Count > 0, () => { host.PublishReadings(("energy", 42.5)); return Task.CompletedTask; });
        await SinkTestHost.Until(() => Sent("work-orders").Count > 0, host.PublishWorkOrder);

        Assert.Contains(host.DeviceUid.ToString(), Assert.Single(Sent("devices")).Body);
        Assert.Contains("42.5", Sent("numeric-values")[0].Body);
        Assert.Contains("WO-1", Sent("work-orders")[0].Body);
        Assert.NotEmpty(recorder.For("/connect/token"));
        Assert.All(recorder.For(EasyThingsSinkApi.Base), r =>
        {
            Assert.StartsWith("Bearer token-nw-", r.Headers["Authorization"]);
            Assert.Equal(tenantId.ToString(), r.Headers["X-Tenant-Id"]);
        });
    }
}
