/*
 * Loads a config file holding every sink type, sink kind and channel type and validates it. It
 * then serializes and deserializes the config to check that the JSON is stable and writes enums by
 * name.
 */
using System.Text.Json;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Configuration.Services;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;
using Xunit;

namespace Backend.Tests.Models;

public class DataCollectorConfigJsonTests
{
    private static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "Models", "DataCollectorConfig.AllKinds.json");

    [Fact]
    public async Task ConfigWithEveryKind_LoadsValidatesAndRoundTripsWithEnumNames()
    {
        var config = (await new NwConfigLoader<DataCollectorConfig>().Load(ConfigPath)).Configuration;

        Assert.Empty(config.Validate());
        // Order() makes the check independent of the file's order; each sink type must appear
        // exactly once.
        Assert.Equal(Enum.GetValues<SinkTypes>(), config.Sinks.Select(s => s.SinkType).Order());
        Assert.Equal(Enum.GetValues<SinkKinds>(), config.Sinks.Select(s => s.SinkKind).Distinct().Order());
        // Skip(1) drops the first ChannelTypes value, which has no channel in the file.
        Assert.Equal(Enum.GetValues<ChannelTypes>().Skip(1), config.Channels.Select(c => c.SinkType).Order());
        var device = config.DeviceGroups[0].Devices[0];
        Assert.Equal(new[] { AlertTriggerTypes.ValueAbove, AlertTriggerTypes.NoValue, AlertTriggerTypes.NoChange },
            new[] { config.Alerts[0].TriggerWhen, device.NoDataAlert.TriggerWhen, device.NoChangeAlert.TriggerWhen });
        // The alert's notification points to the SMTP channel by uid, and the link must survive
        // loading.
        Assert.Equal(config.SmtpChannels[0].Uid, config.Alerts[0].ChannelNotifications[0].ChannelConfigUid);

        var json = config.SerializeAsJson();
        var again = JsonSerializer.Deserialize<DataCollectorConfig>(json, JsonConstants.Default());

        // Serializing the reloaded config must give identical text, so no property is lost or
        // changed by a round trip.
        Assert.Equal(json, again.SerializeAsJson());
        Assert.Contains("\"SinkKind\":\"Alert\"", json);
        Assert.Contains("\"TriggerWhen\":\"NoChange\"", json);
        // Fails if any of these enum properties is written as a number.
        Assert.DoesNotMatch("\"(SinkKind|SinkType|TriggerWhen|Type)\":\\d", json);
    }
}
