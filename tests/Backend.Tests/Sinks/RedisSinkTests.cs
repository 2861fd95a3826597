using System.Collections.Concurrent;
using Lorvilio.NightWatch.Models.Charts;
using StackExchange.Redis;
using Xunit;

namespace Backend.Tests.Sinks;

public class RedisSinkTests
{
    [Fact]
    public async Task ReadingsAndAlerts_ArePublishedOnChannels()
    {
        var alertSink = Guid.NewGuid();
        using var host = new SinkTestHost($$"""
            "RedisSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "readings", "Server": "127.0.0.1:6379", "Topics": [ { "PublishType": "Device_Flat" } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", "Server": "127.0.0.1:6379", "Topics": [ { "AlertPublishType": "PerAlertMessage" } ] } ]
            """);
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        var received = new ConcurrentDictionary<string, string>();
        // Pub/sub keeps nothing for late subscribers, so the subscription comes before publishing;
        // each channel keeps only its latest value, so republishing cannot raise the count past
        // the number of distinct channels.
        await redis.GetSubscriber().SubscribeAsync(RedisChannel.Pattern($"nw:{host.TenantId}:*"), (channel, value) => received[channel.ToString()] = value);

        await SinkTestHost.Until(() => received.Count >= 2, () =>
        {
            host.PublishReadings(("energy", 42.5));
            host.PublishReadingAlert(alertSink);
            return Task.CompletedTask;
        });

        Assert.Contains("42.5", received.Single(r => r.Key.StartsWith($"nw:{host.TenantId}:{host.InstanceId}:{host.DeviceUid}:device_flat")).Value);
        // The alert channel is told apart from the readings channel by the unit uid after the
        // device uid; Single fails if more than one channel matches.
        Assert.Contains("hot", received.Single(r => r.Key.StartsWith($"nw:{host.TenantId}:{host.InstanceId}:{host.DeviceUid}:{host.UnitUid}:")).Value);
    }

    [Fact]
    public async Task ChartData_KeepsTheLatestMaxChartDataPointCountValues()
    {
        using var host = new SinkTestHost($$"""
            "Widgets": [ { "ReadingDefinitions": [ { "Enabled": true, "Name": "energy", "MeasurementUnit": "kWh" } ] } ],
            "RedisSinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "charts", "Server": "127.0.0.1:6379", "PublishChartData": true, "MaxChartDataPointCount": 10 } ]
            """);
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        var db = redis.GetDatabase();
        var key = $"nightwatch:{host.TenantId}:chartdata:{host.UnitUid}:{new ChartReadingDefinition { Name = "energy", MeasurementUnit = "kWh" }.KeyHash_Sha1}";

        for (var i = 1; i <= 12; i++) host.PublishReadings(("energy", i));
        // The newest value sits at index 0, so the wait ends once the last published value, 12, is
        // at the head.
        await SinkTestHost.Until(() => ((string)db.ListGetByIndex(key, 0))?.EndsWith(":12}") == true);

        var values = await db.ListRangeAsync(key);
        Assert.Equal(10, values.Length);
        // Twelve values into a cap of 10 drop 1 and 2, so the oldest value kept, at the tail, is
        // 3.
        Assert.EndsWith(":3}", values[^1]);
        Assert.Equal(1, await db.SetLengthAsync($"nightwatch:{host.TenantId}:chartdata:keys"));
        await db.KeyDeleteAsync(new RedisKey[] { key, $"nightwatch:{host.TenantId}:chartdata:keys" });
    }
}
