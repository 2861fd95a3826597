/*
 * Checks a MongoDB data sink and alert sink against a MongoServer started on a free port, reading
 * documents back from the server's Store. The data sink is expected to store the collector config,
 * numeric values in a time-series collection, and work orders from its MQTT subscriber. The alert
 * sink is expected to store reading and device alerts in their own collections.
 */
using Lorvilio.NightWatch.Commons;
using MongoDB.Bson;
using MongoStandIn;
using Xunit;

namespace Backend.Tests.Sinks;

public class MongoDbSinkTests
{
    /// <summary>
    /// The config push stores the collector config; reading values go to a time-series collection,
    /// a work order from the MQTT subscriber to NwWorkOrder, and the alert sink's alerts to their collections.
    /// </summary>
    [Fact]
    public async Task ConfigValuesWorkOrdersAndAlerts_AreStored()
    {
        await using var mongo = MongoServer.Start(0, Directory.CreateTempSubdirectory("mongo-").FullName);
        var alertSink = Guid.NewGuid();
        // The password goes in encrypted through EncryptString, matching the PasswordEnc key, and
        // the user and password are the server's defaults.
        var db = $"\"Host\": \"127.0.0.1\", \"Port\": {mongo.Port}, \"Database\": \"nw\", \"UserName\": \"{MongoServer.DefaultUser}\", \"PasswordEnc\": \"{EncryiptionUtils.EncryptString(MongoServer.DefaultPassword)}\"";
        using var host = new SinkTestHost($$"""
            "MongoDbSinks": [
              { "Uid": "{{Guid.NewGuid()}}", "Name": "data", {{db}}, "MqttWorkOrderSubscribers": [ { "Uid": "{{Guid.NewGuid()}}", "Server": "127.0.0.1", "Port": 1883 } ] },
              { "Uid": "{{alertSink}}", "Name": "alerts", "SinkKind": "Alert", {{db}} } ]
            """);
        List<BsonDocument> Docs(string collection) => mongo.Store.Documents("nw", collection);

        // Values and the work order are each published from inside their Until, so publishing
        // repeats while the test waits.
        await SinkTestHost.Until(() => Docs("NwDataNumeric").Count > 0, () => { host.PublishReadings(("energy", 42.5)); return Task.CompletedTask; });
        await SinkTestHost.Until(() => Docs("NwWorkOrder").Count > 0, host.PublishWorkOrder);
        host.PublishReadingAlert(alertSink);
        host.PublishDeviceAlert(alertSink);
        await SinkTestHost.Until(() => Docs("DeviceAlertStatusResult").Count > 0);

        Assert.Contains(Docs("DataCollectorConfig"), d => d["TenantId"].AsGuid == host.TenantId);
        // NwDataNumeric must be created as a time-series collection whose metaField is MetaData,
        // which also holds the reading definition uid checked below.
        Assert.Equal("MetaData", mongo.Store.CollectionOptions("nw", "NwDataNumeric")["timeseries"]["metaField"].AsString);
        var value = Docs("NwDataNumeric")[0];
        Assert.Equal((host.EnergyUid, 42.5), (value["MetaData"]["ReadingDefinitionUid"].AsGuid, value["Value"].AsDouble));
        Assert.Equal("WO-1", Assert.Single(Docs("NwWorkOrder"))["ExternalId"].AsString);
        Assert.Equal("hot", Assert.Single(Docs("ReadingAlertStatusResult"))["AlertName"].AsString);
        Assert.Equal("No Data", Assert.Single(Docs("DeviceAlertStatusResult"))["AlertName"].AsString);
    }
}
