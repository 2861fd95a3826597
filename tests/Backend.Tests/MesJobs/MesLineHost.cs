using System.Text;
using System.Text.Json;
using Akka.Actor;
using Backend.Tests.Sinks;
using Lorvilio.Mes.Data;
using Lorvilio.NightWatch.Host;
using Lorvilio.NightWatch.Models.Sinks;
using MQTTnet;

namespace Backend.Tests.MesJobs;

/// <summary>
/// One of the host's shipped MES runs (nightwatchsettings.&lt;Run&gt;.json, messettings.&lt;Run&gt;.json and
/// config/, as DOTNET_ENVIRONMENT=&lt;Run&gt; picks them; the MES line is the run Mes) in a settings folder of
/// its own, with its own tenant, device (the collector's MQTT client id), topic and SQLite files, started
/// through NightWatchHost.Build with command-line overrides (database files, stand-in addresses, ports); the
/// MES line's counter-slice cron runs every second. Readings are published to mosquitto as a user would
/// ({"name","value"}).
/// </summary>
internal sealed class MesLineHost : IAsyncDisposable
{
    private const string ShippedTenant = "5e1f0c3a-0000-4000-8000-0000000000aa", ShippedDevice = "5e1f0c3a-0000-4000-8000-000000000d09";
    public static readonly Guid Instance = Guid.Parse("5e1f0c3a-0000-4000-8000-000000000001");
    public static readonly Guid Unit = Guid.Parse("5e1f0c3a-0000-4000-8000-000000000e09");
    public static readonly Guid Count = Guid.Parse("5e1f0c3a-0000-4000-8000-000000000f01");

    public Guid Tenant { get; }
    public Guid Device { get; } = Guid.NewGuid();
    public string Folder { get; } = Directory.CreateTempSubdirectory("mes-line-").FullName;
    public ActorSystem System { get; private set; }
    private readonly IMqttClient _mqtt = new MqttClientFactory().CreateMqttClient();

    /// <param name="tenant">the tenant of another run this one is to work with; a new one if not given</param>
    public MesLineHost(string run = "Mes", Guid? tenant = null)
    {
        Tenant = tenant ?? Guid.NewGuid();
        var shipped = AppContext.BaseDirectory;
        string Own(string text) => text.Replace(ShippedTenant, Tenant.ToString()).Replace(ShippedDevice, Device.ToString())
            .Replace("nightwatch-demo/mes", $"nightwatch-test/{Tenant}").Replace("\"0/10 * * * * *\"", "\"* * * * * *\"")
            .Replace("/tmp/nightwatch-mes.db", Path.Combine(Folder, "mes.db")).Replace("/tmp/nightwatch-data.db", Path.Combine(Folder, "data.db"));
        File.Copy(Path.Combine(shipped, "akka.conf"), Path.Combine(Folder, "akka.conf"));
        File.Copy(Path.Combine(shipped, $"nightwatchsettings.{run}.json"), Path.Combine(Folder, "nightwatchsettings.json"));
        File.WriteAllText(Path.Combine(Folder, "messettings.json"), Own(File.ReadAllText(Path.Combine(shipped, $"messettings.{run}.json"))));
        Directory.CreateDirectory(Path.Combine(Folder, "config"));
        foreach (var file in Directory.GetFiles(Path.Combine(shipped, "config")))
            File.WriteAllText(Path.Combine(Folder, "config", Path.GetFileName(file)), Own(File.ReadAllText(file)));
    }

    public Guid ReadingDef(string name) => Guid.Parse(JsonDocument.Parse(File.ReadAllText(Path.Combine(Folder, "config", "mes.json"))).RootElement
        .GetProperty("DeviceGroups")[0].GetProperty("Devices")[0].GetProperty("UnitGroups")[0].GetProperty("Units")[0].GetProperty("ReadingDefinitions")
        .EnumerateArray().Single(r => r.GetProperty("Name").GetString() == name).GetProperty("Uid").GetString()!);

    public async Task StartAsync(params string[] args)
    {
        if (!_mqtt.IsConnected) await _mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        System = NightWatchHost.Build(Folder, args);
    }

    public async Task StopAsync()
    {
        await System.Terminate();
        System = null;
    }

    public Task Publish(string name, object value) => PublishTo($"nightwatch-test/{Tenant}", JsonSerializer.Serialize(new { name, value }));

    public Task PublishTo(string topic, string payload) =>
        _mqtt.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(Encoding.UTF8.GetBytes(payload)).Build());

    public string Db(string name) => $"Data Source={Path.Combine(Folder, name)};Pooling=false";

    public MesDbContext Db() => new(SupportedDatabases.Sqlite, Db("mes.db"));

    /// <summary>Repeats the step (a publish; the first ones may come before the collector subscribed) until the check (on the MES tables) holds.</summary>
    public Task Until(Func<MesDbContext, bool> check, Func<Task> step = null) => SinkTestHost.Until(() => { using var db = Db(); return check(db); }, step);

    public async ValueTask DisposeAsync()
    {
        if (System != null) await System.Terminate();
        _mqtt.Dispose();
        Directory.Delete(Folder, true);
    }
}
