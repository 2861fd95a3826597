/*
 * Runs the database sink against SQLite, PostgreSQL and MySQL through SinkTestHost and reads its
 * rows back with NwDataDbContext on the same connection string. The test first waits for the
 * definitions stored on the config push, then for numeric, string and date-time values. Last comes
 * a work order published over MQTT, which must be stored and must also reach the event stream as a
 * CycleUpdateMessage. Each run uses its own database name and drops that database in the finally
 * block.
 */
using Akka.Actor;
using Akka.Event;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Messages;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using Xunit;

namespace Backend.Tests.Sinks;

public class DatabaseSinkTests
{
    /// <summary>
    /// Links the event stream to the test: the first CycleUpdateMessage completes the shared
    /// TaskCompletionSource, and TrySetResult ignores any later ones instead of throwing.
    /// </summary>
    private class CycleUpdateProbe : ReceiveActor
    {
        public CycleUpdateProbe(TaskCompletionSource<CycleUpdateMessage> received) => Receive<CycleUpdateMessage>(m => received.TrySetResult(m));
    }

    /// <summary>
    /// On the config push the sink creates the schema and stores devices, units and each reading
    /// definition once; then it stores reading values; a work order from its MQTT subscriber is stored
    /// and announced as a CycleUpdateMessage.
    /// </summary>
    [Theory]
    [InlineData(SupportedDatabases.Sqlite)]
    [InlineData(SupportedDatabases.Postgres)]
    [InlineData(SupportedDatabases.MySql)]
    public async Task DefinitionsValuesAndWorkOrders_AreStored(SupportedDatabases dbType)
    {
        // A new name for each run keeps this database apart from those of other runs. For SQLite
        // the name becomes a file in the temp folder.
        var name = $"nw_sinks_{Guid.NewGuid():N}";
        var cs = dbType switch
        {
            SupportedDatabases.Sqlite => $"Data Source={Path.Combine(Path.GetTempPath(), name + ".db")}",
            SupportedDatabases.Postgres => $"Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database={name}",
            _ => $"Server=127.0.0.1;Port=3306;User=backend;Password=backend;Database={name}",
        };
        // The second raw string starts with a comma, so it is spliced into the host's device list
        // as the further device "oven", with one definition "heat" at address 5.
        using var host = new SinkTestHost($$"""
            "ModbusDataDbSinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "db", "DbType": "{{dbType}}", "PlainTextConnectionString": "{{cs}}",
              "MqttWorkOrderSubscribers": [ { "Uid": "{{Guid.NewGuid()}}", "Server": "127.0.0.1", "Port": 1883 } ] } ]
            """, $$"""
            , { "Uid": "{{Guid.NewGuid()}}", "Name": "oven", "IpAddress": "127.0.0.1", "PortNo": 502, "UnitGroups": [ { "Name": "ug", "Units": [ {
                "Uid": "{{Guid.NewGuid()}}", "Name": "zone", "ReadingDefinitions": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "heat", "Address": 5, "DataType": "Double" } ] } ] } ] }
            """);
        // RunContinuationsAsynchronously keeps the awaiting test code from running on the probe
        // actor's thread inside TrySetResult.
        var cycleUpdate = new TaskCompletionSource<CycleUpdateMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        host.System.EventStream.Subscribe<CycleUpdateMessage>(host.System.ActorOf(Props.Create(() => new CycleUpdateProbe(cycleUpdate))));
        await using var db = new NwDataDbContext(dbType, cs);
        try
        {
            // Two devices in one group: each of the group's three definitions is stored once.
            await SinkTestHost.Until(() => db.ReadingDefinitions.Any());
            Assert.Equal(3, await db.ReadingDefinitions.CountAsync());
            Assert.Contains(host.DeviceUid, await db.Devices.Select(d => d.DeviceUid).ToListAsync());
            Assert.Contains(host.UnitUid, await db.Units.Select(u => u.UnitUid).ToListAsync());

            // The second delegate publishes energy = 42.5 while Until waits. The first stored row
            // must then carry the energy definition's uid and that value.
            await SinkTestHost.Until(() => db.Data.Any(), () => { host.PublishReadings(("energy", 42.5)); return Task.CompletedTask; });
            var value = await db.Data.FirstAsync();
            Assert.Equal((host.EnergyUid, 42.5), (value.ReadingDefinitionUid, value.Value));

            // A local DateTime (as the simulator's) and a string of the same device, saved after it.
            var variants = new object[] { new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Local), "on" }.Select(v =>
            {
                // Both readings point at the energy definition with String as their declared type.
                // The wait below shows that the DateTime lands in DateTimeData and "on" lands in
                // StringData.
                var r = new VariantReading(host.DeviceUid, host.UnitUid, "unit", host.EnergyUid, null, NwDataTypes.String, DateTimeOffset.UtcNow);
                r.Values.Add(new VariantReadingValue(host.EnergyUid, v));
                return (DataReading)r;
            }).ToList();
            // Published straight onto the event stream as a collector result, carrying the host's
            // config version, tenant, instance and device.
            host.System.EventStream.Publish(new CollectorDataReceivedEvent(new DataReadingResult(host.Config.Version) { TenantId = host.TenantId, InstanceId = host.InstanceId, DeviceUid = host.DeviceUid, Readings = variants }));
            await SinkTestHost.Until(() => db.StringData.Any() && db.DateTimeData.Any());
            Assert.Equal("on", (await db.StringData.SingleAsync()).Value);

            using var mqtt = new MqttClientFactory().CreateMqttClient();
            await mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
            var batch = $$"""
                [{ "unit": { "tenantId": "{{host.TenantId}}", "instanceId": "{{host.InstanceId}}", "deviceUid": "{{host.DeviceUid}}", "unitUid": "{{host.UnitUid}}" },
                   "order": { "externalId": "WO-1", "orderNo": "1001", "startedOnUtc": "2024-05-01T10:00:00+02:00" },
                   "stock": { "stockNo": "S-1", "stockExternalId": "ST-1" },
                   "stockCycle": { "duration": 30, "type": "Duration", "durationType": "Seconds" } }]
                """;
            // Publishes the batch to the tenant's work-order topic while waiting until the probe
            // has received the CycleUpdateMessage.
            await SinkTestHost.Until(() => cycleUpdate.Task.IsCompleted,
                () => mqtt.PublishStringAsync($"nightwatch/{host.TenantId}/workorder/transactions", batch));

            Assert.Equal("WO-1", Assert.Single((await cycleUpdate.Task).WorkOrders).Order.ExternalId);
            var order = await db.WorkOrders.SingleAsync();
            Assert.Equal(("1001", "ST-1", 30d), (order.OrderNo, order.StockExternalId, order.StockCycle));
            // startedOnUtc 10:00 at +02:00 is expected to be stored as 08:00 UTC.
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero), order.StartedOnUtc);
        }
        finally
        {
            // Runs even when an assertion fails, so the run's database or SQLite file is removed.
            await db.Database.EnsureDeletedAsync();
        }
    }
}
