using System.Text.Json.Nodes;
using Xunit;

namespace Backend.Tests.Sinks;

/// <summary>
/// The ReThinkDB and Timestream sinks, whose stand-in drivers keep each table as a JSON array in
/// &lt;folder&gt;/&lt;database&gt;/&lt;table&gt;.json (the folder named by Host and by ServiceUrl).
/// </summary>
public class FileStoreSinkTests
{
    private static JsonArray Rows(string folder, string table)
    {
        var file = Path.Combine(folder, "nw", table + ".json");
        return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();
    }

    /// <summary>
    /// The config push creates the tables and stores the collector config; then reading values,
    /// a work order from the MQTT subscriber, and the alert sink's reading and device alerts are stored.
    /// </summary>
    [Fact]
    public async Task ReThinkDb_StoresConfigValuesWorkOrdersAndAlerts()
    {
        var folder = Directory.CreateTempSubdirectory("rethink-").FullName;
        var alertSink = Guid.NewGuid();
        var db = $"\"Host\": \"{folder}\", \"Port\": 28015, \"Database\": \"nw\", \"UserName\": \"admin\"";
        using var host = new SinkTestHost($$"""
            "ReThinkDbSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "data", {{db}}, "MqttWorkOrderSubscribers": [ { "Uid": "{{Guid.NewGuid()}}", "Server": "127.0.0.1", "Port": 1883 } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", {{db}} } ]
            """);

        await SinkTestHost.Until(() => Rows(folder, "NwDataNumeric").Count > 0, () => { host.PublishReadings(("energy", 42.5)); return Task.CompletedTask; });
        await SinkTestHost.Until(() => Rows(folder, "NwWorkOrder").Count > 0, host.PublishWorkOrder);
        host.PublishReadingAlert(alertSink);
        host.PublishDeviceAlert(alertSink);
        await SinkTestHost.Until(() => Rows(folder, "DeviceAlertStatusResult").Count > 0);

        Assert.Equal(host.DeviceUid.ToString(), (string)Rows(folder, "DataCollectorConfig")[0]!["DeviceGroups"]![0]!["Devices"]![0]!["Uid"]);
        var value = Rows(folder, "NwDataNumeric")[0]!;
        Assert.Equal((host.EnergyUid.ToString(), 42.5), ((string)value["ReadingDefinitionUid"], (double)value["Value"]));
        Assert.Equal("WO-1", (string)Rows(folder, "NwWorkOrder")[0]!["ExternalId"]);
        Assert.Equal("hot", (string)Assert.Single(Rows(folder, "ReadingAlertStatusResult"))!["AlertName"]);
        Assert.Equal("No Data", (string)Assert.Single(Rows(folder, "DeviceAlertStatusResult"))!["AlertName"]);
    }

    /// <summary>
    /// At start the sink creates the database and its tables; reading values become DOUBLE records
    /// with their dimensions, and the alert sink's reading alert an alert record.
    /// </summary>
    [Fact]
    public async Task Timestream_WritesValueAndAlertRecords()
    {
        var folder = Directory.CreateTempSubdirectory("timestream-").FullName;
        var alertSink = Guid.NewGuid();
        var db = $"\"ServiceUrl\": \"{folder}\", \"Region\": \"USEast1\", \"Database\": \"nw\", \"AwsAccesKey\": \"key\"";
        using var host = new SinkTestHost($$"""
            "TimeStreamDbSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "data", {{db}} },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", {{db}} } ]
            """);

        host.PublishReadings(("energy", 42.5));
        host.PublishReadingAlert(alertSink);
        await SinkTestHost.Until(() => Rows(folder, "NwDataNumeric").Count > 0 && Rows(folder, "ReadingAlertStatusResult").Count > 0);

        var value = Assert.Single(Rows(folder, "NwDataNumeric"))!;
        Assert.Equal(("energy", "42.5", "DOUBLE"), ((string)value["MeasureName"], (string)value["MeasureValue"], (string)value["MeasureValueType"]));
        Assert.Contains(value["Dimensions"]!.AsArray(), d => (string)d!["Name"] == "ReadingDefinitionUid" && (string)d["Value"] == host.EnergyUid.ToString());
        var alert = Assert.Single(Rows(folder, "ReadingAlertStatusResult"))!;
        Assert.Equal(("hot", "99"), ((string)alert["MeasureName"], (string)alert["MeasureValue"]));
    }
}
