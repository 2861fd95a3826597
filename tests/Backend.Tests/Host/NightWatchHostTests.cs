/*
 * Starts the whole host from a temporary settings folder and checks, by listening on the local
 * MQTT broker, that simulated readings come out of the sink. Each test writes its settings into
 * the folder before calling NightWatchHost.Build, because Build is given only the folder path. The
 * subscriber connects in InitializeAsync, before the host exists, so early messages are not lost.
 * Arrivals are found by scanning the shared _received queue, which the client's receive handler
 * fills on its own thread.
 */
using System.Collections.Concurrent;
using System.Text;
using Akka.Actor;
using Backend.Tests.Sinks;
using HttpStandIn;
using Lorvilio.Mes.Data;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Host;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using Xunit;

namespace Backend.Tests.Host;

// The program's own start (NightWatchHost.Build) with settings written to a folder; a simulated
// configuration whose readings go to an MQTT sink on mosquitto.
public class NightWatchHostTests : IAsyncLifetime
{
    /// <summary>
    /// Fresh ids for each test instance. The tenant scopes the subscribed topic, the instance ties
    /// the settings to the configuration, and the counter uid lets the MES test find its own
    /// counter row.
    /// </summary>
    private readonly Guid _tenant = Guid.NewGuid(), _instance = Guid.NewGuid(), _counter = Guid.NewGuid();
    /// <summary>
    /// Each test gets its own folder, which DisposeAsync deletes recursively. The configuration,
    /// the settings and, in the MES test, the SQLite file all live in it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("nw-host-").FullName;
    /// <summary>
    /// The queue is concurrent because the MQTT receive handler enqueues while Arrives scans it
    /// from the test thread.
    /// </summary>
    private readonly ConcurrentQueue<string> _received = new();
    private IMqttClient _mqtt;
    /// <summary>
    /// Stays null if a test fails before Build, which is why DisposeAsync checks it.
    /// </summary>
    private ActorSystem _system;

    private string ConfigFile => Path.Combine(_folder, "collector.json");

    /// <summary>
    /// Writes a one-device configuration whose counter reading gets the given name, so a rewrite
    /// with another name can be told apart on the sink. The counter starts at 1 and rises by 1 on
    /// each one-second tick. The second reading has no simulation of its own and is evaluated by
    /// the method Twice on variable c, so a counter at 3 gives 6.
    /// </summary>
    private void WriteConfig(string reading) => File.WriteAllText(ConfigFile, $$"""
        { "Uid": "{{_instance}}", "Type": "OpcUA", "TenantId": "{{_tenant}}", "InstanceId": "{{_instance}}", "SimulationDataGenerationIntervalInSeconds": 1,
          "DeviceGroups": [ { "Name": "Line", "Devices": [ { "Name": "Press", "UseMethods": true, "AdvancedMethods": [ { "Name": "Twice", "DataType": "Int32", "Code": "return c * 2;" } ],
            "UnitGroups": [ { "Name": "Units", "Units": [ { "Name": "Unit",
            "ReadingDefinitions": [ { "Uid": "{{_counter}}", "Name": "{{reading}}", "DataType": "Int32", "VariableName": "c", "ExtraProps": { "SignalType": "COUNT" }, "Simulation": { "NumberGeneration": { "StartValue": 1, "IncrementBy": 1 } } },
              { "Name": "Twice", "DataType": "Int32", "AdvancedEvaluatorMethodName": "Twice" } ] } ] } ] } ] } ],
          "MqttSinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "mqtt", "Server": "127.0.0.1", "Port": 1883, "Topics": [ { "PublishType": "Device_Flat" } ] } ] }
        """);

    /// <summary>
    /// Splices the given JSON members into the NightWatch object after Simulation and a comma, so
    /// the fragment must be one or more valid members with no leading comma.
    /// </summary>
    private void WriteSettings(string nightWatch) => File.WriteAllText(Path.Combine(_folder, "nightwatchsettings.json"),
        $$"""{ "NightWatch": { "InstanceId": "{{_instance}}", "Simulation": true, {{nightWatch}} } }""");

    public async Task InitializeAsync()
    {
        // MES is off by default. The MES test overwrites this file before Build.
        File.WriteAllText(Path.Combine(_folder, "messettings.json"), """{ "Mes": { "DeploymentType": "None" } }""");
        WriteConfig("Counter");
        _mqtt = new MqttClientFactory().CreateMqttClient();
        // Payloads are decoded as UTF-8 text so that Arrives can search the JSON for a reading
        // name.
        _mqtt.ApplicationMessageReceivedAsync += e =>
        {
            _received.Enqueue(Encoding.UTF8.GetString(e.ApplicationMessage.Payload));
            return Task.CompletedTask;
        };
        await _mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        // The # wildcard takes every topic under the tenant, so the test does not fix the sink's
        // exact topic layout.
        await _mqtt.SubscribeAsync($"nw/{_tenant}/#");
    }

    public async Task DisposeAsync()
    {
        // The host runs from the folder, so its actor system is stopped before the folder is
        // deleted.
        if (_system != null) await _system.Terminate();
        _mqtt.Dispose();
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Matches on raw JSON text, so it relies on the sink writing ReadingDefName with no spaces
    /// around the colon.
    /// </summary>
    private Task Arrives(string reading) =>
        SinkTestHost.Until(() => _received.Any(m => m.Contains($"\"ReadingDefName\":\"{reading}\"")));

    [Fact]
    public async Task Starts_from_the_settings_folder_and_the_simulated_readings_reach_the_mqtt_sink()
    {
        WriteSettings("""
            "Provider": { "ConfigurationPath": "collector.json", "CheckPath": "collector.json", "CheckIntervalInSeconds": 1 }
            """);

        // The provider settings point the host at collector.json in the folder and recheck it
        // every second.
        _system = NightWatchHost.Build(_folder);

        await Arrives("Counter");
        await Arrives("Twice");   // the generated class's method on the counter
        // With DeploymentType None no MES coordinator answers at that path, so ResolveOne throws
        // after MesCoordinator's three-second timeout.
        await Assert.ThrowsAsync<ActorNotFoundException>(() => MesCoordinator());   // MES is off (None)
    }

    [Fact]
    public async Task With_mes_local_the_collected_counter_reaches_the_mes_store()
    {
        WriteSettings("""
            "Provider": { "ConfigurationPath": "collector.json", "CheckPath": "collector.json", "CheckIntervalInSeconds": 1 }
            """);
        // Switches MES to a local SQLite store in the test folder, with migrations on so the host
        // creates the schema itself.
        File.WriteAllText(Path.Combine(_folder, "messettings.json"), $$"""
            { "Mes": { "TenantId": "{{_tenant}}", "InstanceId": "{{_instance}}", "DeploymentType": "Local", "DataStoreType": "MesDb",
              "DbDataStore": { "DatabaseKey": "Default", "Databases": [ { "Key": "Default", "Provider": "Sqlite",
                "PlainTextConnectionString": "Data Source={{Path.Combine(_folder, "mes.db")}};Pooling=false", "ExecuteMigrations": true } ] } } }
            """);

        _system = NightWatchHost.Build(_folder);

        await Arrives("Counter");
        using var mes = new MesDbContext(SupportedDatabases.Sqlite, $"Data Source={Path.Combine(_folder, "mes.db")};Pooling=false");
        // CurrentValue above zero is enough, because the simulated counter starts at 1.
        await SinkTestHost.Until(() => mes.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == _counter && c.CurrentValue > 0));
    }

    /// <summary>
    /// Resolves the MES coordinator by its path under the nightwatch coordinator. ResolveOne throws
    /// ActorNotFoundException if nothing answers within three seconds.
    /// </summary>
    private Task<IActorRef> MesCoordinator() =>
        _system.ActorSelection("/user/nightwatch_coordinator/mes_coordinator").ResolveOne(TimeSpan.FromSeconds(3));

    [Fact]
    public async Task Each_edit_of_the_configuration_the_http_provider_serves_restarts_the_collector_with_it()
    {
        // There is no ConfigurationPath here. The host gets the provider's /config URL on the
        // command line instead and checks it every second.
        WriteSettings(""" "Provider": { "CheckIntervalInSeconds": 1 } """);
        await using var provider = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", _folder, "--config-file", ConfigFile });
        await provider.StartAsync();
        _system = NightWatchHost.Build(_folder, new[] { "--config", provider.Urls.First() + "/config" });
        await Arrives("Counter");

        WriteConfig("Pressure");
        await Arrives("Pressure");
        WriteConfig("Speed");   // a second change reloads too
        await Arrives("Speed");

        // Invalid JSON stays in place for more than two check intervals, and the next valid edit
        // must still be picked up.
        File.WriteAllText(ConfigFile, "{ broken");   // a failed load does not stop the checks
        await Task.Delay(2500);
        WriteConfig("Torque");

        await Arrives("Torque");
    }

    [Fact]
    public async Task With_wems_enabled_the_configuration_comes_from_the_wems_api()
    {
        await using var wems = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", _folder, "--wems-config", ConfigFile });
        await wems.StartAsync();
        var url = wems.Urls.First();
        WriteSettings($$"""
            "Wems": { "BaseUrl": "{{url}}", "TokenEndpoint": "{{url}}/connect/token", "ClientId": "nightwatch", "PlainTextClientSecret": "secret",
                      "TenantId": "{{_tenant}}", "ConfigId": "{{_instance}}" }
            """);

        _system = NightWatchHost.Build(_folder);

        await Arrives("Counter");
    }
}
