using System.Text.Json;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Lorvilio.NightWatch.ActorModel;
using Lorvilio.NightWatch.ActorModel.Actors;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet;
using Xunit;

namespace Backend.Tests.Sinks;

/// <summary>
/// The sinks coordinator in an actor system built as the host builds it (the NightWatch service
/// registration, DependencyResolverSetup), started with a collector configuration written as JSON:
/// one device (ExternalId 7) with one unit (ExternalId 3) reading "energy" (kWh) and "mode", one
/// reading alert, the device's no-data alert, the sinks given ("{EnergyUid}" in them stands
/// for the energy reading definition's uid) and, after the device, any further devices given.
/// </summary>
internal sealed class SinkTestHost : IDisposable
{
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid InstanceId { get; } = Guid.NewGuid();
    public Guid DeviceUid { get; } = Guid.NewGuid();
    public Guid UnitUid { get; } = Guid.NewGuid();
    public Guid EnergyUid { get; } = Guid.NewGuid();
    public DataCollectorConfig Config { get; }
    public ActorSystem System { get; }

    public SinkTestHost(string sinksJson, string moreDevicesJson = "")
    {
        var json = $$"""
        {
          "Name": "sinks", "Type": "ModbusTcp", "TenantId": "{{TenantId}}", "InstanceId": "{{InstanceId}}",
          "DeviceGroups": [ { "Name": "line", "Devices": [ {
            "Uid": "{{DeviceUid}}", "Name": "press", "ExternalId": "7", "IpAddress": "127.0.0.1", "PortNo": 502,
            "NoDataAlert": { "Uid": "{{Guid.NewGuid()}}", "Name": "No Data", "TriggerWhen": "NoValue", "TrackDurationInSeconds": 60 },
            "UnitGroups": [ { "Name": "ug", "Units": [ { "Uid": "{{UnitUid}}", "Name": "unit", "ExternalId": "3", "ReadingDefinitions": [
              { "Uid": "{{EnergyUid}}", "Name": "energy", "Address": 1, "DataType": "Double", "MeasurementUnit": "kWh" },
              { "Uid": "{{Guid.NewGuid()}}", "Name": "mode", "Address": 3, "DataType": "Int16" } ] } ] } ] }{{moreDevicesJson}} ] } ],
          "Alerts": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "hot", "TriggerWhen": "ValueAbove", "ReadingDefinitionName": "energy", "Value": 90 } ],
          {{sinksJson.Replace("{EnergyUid}", EnergyUid.ToString())}}
        }
        """;
        Config = JsonSerializer.Deserialize<DataCollectorConfig>(json, JsonConstants.Default());

        var sp = new ServiceCollection().AddNightWatchServices(new NightWatchAppSettings()).BuildServiceProvider();
        System = ActorSystem.Create("sinks", BootstrapSetup.Create().And(DependencyResolverSetup.Create(sp)));
        // As SystemCoordinatorBase.CreateSinksActor does.
        var sinks = System.ActorOf(SinksActor.CreateProps(System), "sinks_coordinator");
        sinks.Tell(new StartSinksMessages(Config));
        System.EventStream.Subscribe<DeliverReadingAlertMessageToSink>(sinks);
        System.EventStream.Subscribe<DeliverDeviceAlertMessageToSink>(sinks);
        // Answered after the start message, so the sinks exist and listen from here on.
        sinks.Ask<ActorIdentity>(new Identify(null), TimeSpan.FromSeconds(10)).Wait();
    }

    /// <summary>Publishes one collector result with the named readings' values, as the collector does.</summary>
    public void PublishReadings(params (string Name, double Value)[] values)
    {
        var device = Config.DeviceGroups[0].Devices[0];
        var unit = device.UnitGroups[0].Units[0];
        var readings = values.Select(v =>
        {
            var rd = unit.ReadingDefinitions.Single(r => r.Name == v.Name);
            var reading = new NumericReading(device.Uid, unit.Uid, unit.Name, rd.Uid, rd.MeasurementUnit, rd.DataType, DateTimeOffset.UtcNow)
            {
                ReadingDefinitionName = rd.Name,
                ReadingDefExtraProps = rd.ExtraProps,
                DeviceExternalId = device.ExternalId,
                UnitExternalId = unit.ExternalId,
            };
            reading.Values.Add(new NumericReadingValue(rd.Uid, v.Value));
            return (DataReading)reading;
        }).ToList();
        System.EventStream.Publish(new CollectorDataReceivedEvent(new DataReadingResult(Config.Version)
        {
            TenantId = TenantId, InstanceId = InstanceId, ConfigUid = Config.Uid, CreatedOn = DateTimeOffset.UtcNow,
            DeviceUid = device.Uid, DeviceName = device.Name, DeviceExternalId = device.ExternalId, Readings = readings,
        }));
    }

    /// <summary>Publishes the reading alert (value 99) for the sink, as the alert evaluator does.</summary>
    public void PublishReadingAlert(Guid sinkUid) =>
        System.EventStream.Publish(new DeliverReadingAlertMessageToSink(sinkUid.ToString(), new List<ReadingAlertStatusResult>
        {
            new(Config.Alerts[0]) { TenantId = TenantId, InstanceId = InstanceId, DeviceUid = DeviceUid, UnitUid = UnitUid, ParentName = "unit", LastValue = 99, LastValueReceivedOn = DateTimeOffset.UtcNow },
        }));

    /// <summary>Publishes the device's no-data alert for the sink.</summary>
    public void PublishDeviceAlert(Guid sinkUid) =>
        System.EventStream.Publish(new DeliverDeviceAlertMessageToSink(sinkUid.ToString(), new List<DeviceAlertStatusResult>
        {
            new(Config.DeviceGroups[0].Devices[0].NoDataAlert) { TenantId = TenantId, DeviceUid = DeviceUid, ParentName = "press", LastValueReceivedOn = DateTimeOffset.UtcNow },
        }));

    /// <summary>
    /// Publishes one work order (external id WO-1, stock ST-1) for the device's unit on the MQTT topic the sinks'
    /// MQTT work-order subscribers listen on (mosquitto on 1883).
    /// </summary>
    public async Task PublishWorkOrder()
    {
        using var mqtt = new MqttClientFactory().CreateMqttClient();
        await mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        await mqtt.PublishStringAsync($"nightwatch/{TenantId}/workorder/transactions", $$"""
            [{ "unit": { "tenantId": "{{TenantId}}", "instanceId": "{{InstanceId}}", "deviceUid": "{{DeviceUid}}", "unitUid": "{{UnitUid}}" },
               "order": { "externalId": "WO-1", "orderNo": "1001", "startedOnUtc": "2024-05-01T10:00:00Z" },
               "stock": { "stockNo": "S-1", "stockExternalId": "ST-1" } }]
            """);
    }

    /// <summary>
    /// Repeats the step (e.g. a publish) every half second until the check holds, for at most 30 seconds;
    /// a check that throws (e.g. a table not created yet) counts as not yet.
    /// </summary>
    public static async Task Until(Func<bool> check, Func<Task> step = null)
    {
        Exception last = null;
        bool Done() { try { return check(); } catch (Exception e) { last = e; return false; } }
        for (var deadline = DateTime.UtcNow.AddSeconds(30); !Done(); await Task.Delay(500))
        {
            Assert.True(DateTime.UtcNow < deadline, $"not there in 30 seconds. {last?.Message}");
            if (step != null) await step();
        }
    }

    public void Dispose() => System.Terminate().Wait(TimeSpan.FromSeconds(10));
}
