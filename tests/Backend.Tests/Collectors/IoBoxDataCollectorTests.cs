/*
 * Runs IoBoxDataCollector against IoBox cards served by DeviceStandIns on socat pseudo-terminal
 * pairs, and checks the readings and errors it raises through CollectorTestKit. Config builds the
 * collector JSON with one device per card, each polling every 500 ms, and turns serial retries
 * off.
 */
using Lorvilio.NightWatch.DataCollector.SerialCom;
using Lorvilio.NightWatch.Models;
using Xunit;

namespace Backend.Tests.Collectors;

// IoBox cards on a serial port, against stubs/IoBoxCard.
public class IoBoxDataCollectorTests
{
    /// <summary>
    /// In these $$ raw strings single braces are JSON and double braces interpolate; each tuple
    /// becomes a device with its Uid, ComPort and the given reading definitions JSON.
    /// </summary>
    private static string Config(params (string Uid, string ComPort, string Readings)[] devices) => $$"""
        { "Type": "IoBox", "TenantId": "{{Guid.NewGuid()}}", "SerialPortRetryPolicy": { "RetryCount": 0 },
          "DeviceGroups": [ { "Name": "Line 1", "Devices": [ {{string.Join(",", devices.Select(d => $$"""
            { "Uid": "{{d.Uid}}", "Name": "Box", "ComPort": "{{d.ComPort}}", "PollIntervalInMilliseconds": 500,
              "UnitGroups": [ { "Name": "Boxes", "Units": [ { "Name": "Box", "ReadingDefinitions": [ {{d.Readings}} ] } ] } ] }
            """))}} ] } ] }
        """;

    [Fact]
    public async Task Card_states_become_readings_named_like_the_mq_iotbox_path()
    {
        using var devices = new DeviceStandIns();
        // Returns the end of the pair the collector opens; every reading name below is prefixed
        // with it.
        var port = devices.IoBoxCard("""
            { "card": "D1-1", "version": "1.2", "work_mode": "N_FLT", "inputs": [1, 0, 1], "outputs": [0, 1],
              "counters": [10, 20, 30], "hsc": -5 }
            """);
        // CNT takes counters 1 to 2, that is 20 and 30, each multiplied by 2 to give 40 and 60.
        // The last name is lower-cased to show the work mode is still found.
        var config = CollectorTestKit.Load(Config(("00000000-0000-0000-0000-000000000001", port, $$"""
            { "Name": "{{port}}.IN", "DataType": "Boolean" },
            { "Name": "{{port}}.CNT", "DataType": "Double", "ArrayStartIdx": 1, "ArrayEndIdx": 2, "Multiplier": 2 },
            { "Name": "{{port}}.VN", "DataType": "String" },
            { "Name": "{{port}}.HSC", "DataType": "Double" },
            { "Name": "{{port.ToLowerInvariant()}}.wm", "DataType": "String" }
            """)));
        using var collector = new IoBoxDataCollector(config, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        var result = await kit.WaitFor(r => r.Readings.Count > 0);

        // Matches by suffix because each reading name starts with the port path.
        object[] Values(string name) => result.Readings.Single(r => r.ReadingDefinitionName.EndsWith(name)).Values.OrderBy(v => v.Index).Select(v => v.Value).ToArray();
        Assert.True(result.DeviceUsesSubscriptionModel);
        // The card sets three inputs, yet eight values with indexes 0 to 7 are expected, with the
        // missing ones as 0; inputs come back as doubles.
        Assert.Equal(new object[] { 1d, 0d, 1d, 0d, 0d, 0d, 0d, 0d }, Values(".IN"));
        Assert.Equal(new int?[] { 0, 1, 2, 3, 4, 5, 6, 7 }, result.Readings.Single(r => r.ReadingDefinitionName.EndsWith(".IN")).Values.Select(v => v.Index).Order());
        Assert.Equal(new object[] { 40d, 60d }, Values(".CNT"));
        Assert.Equal(new object[] { "1.2" }, Values(".VN"));
        // The version is text, so it arrives as a VariantReading rather than a numeric one.
        Assert.IsType<VariantReading>(result.Readings.Single(r => r.ReadingDefinitionName.EndsWith(".VN")));
        Assert.Equal(new object[] { -5d }, Values(".HSC"));
        Assert.Equal(new object[] { "N_FLT" }, Values(".wm"));
    }

    [Fact]
    public async Task A_card_that_does_not_answer_raises_OnError_and_the_others_are_still_read()
    {
        using var devices = new DeviceStandIns();
        var port = devices.IoBoxCard("""{ "card": "M3-2", "counters": [5], "inputs": [0, 1] }""");
        // No card sits behind this port, so the second device never gets an answer.
        var silentPort = devices.SilentPort();
        var (good, silent) = (Guid.Parse("00000000-0000-0000-0000-000000000001"), Guid.Parse("00000000-0000-0000-0000-000000000002"));
        var config = CollectorTestKit.Load(Config(
            (good.ToString(), port, $$"""{ "Name": "{{port}}.CNT", "DataType": "Double" }"""),
            (silent.ToString(), silentPort, $$"""{ "Name": "{{silentPort}}.CNT", "DataType": "Double" }""")));
        using var collector = new IoBoxDataCollector(config, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        await kit.WaitFor(_ => kit.Errors.Any(e => e.DeviceUid == silent));
        var error = kit.Errors.First(e => e.DeviceUid == silent);

        // Nothing answers on the silent port, so the error wraps a TimeoutException.
        Assert.IsType<TimeoutException>(error.Exception.InnerException);
        // A result for the good device created after the error shows that polling went on after
        // the failure; its single counter, 5, has index 0.
        var result = await kit.WaitFor(r => r.DeviceUid == good && r.CreatedOn > error.OccuredOn);
        Assert.Equal((0, 5d), (result.Readings.Single().Values.Single().Index, result.Readings.Single().Values.Single().Value));
        Assert.DoesNotContain(kit.Errors, e => e.DeviceUid == good);
    }
}
