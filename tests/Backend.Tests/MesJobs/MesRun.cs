using System.Text;
using Akka.Actor;
using Lorvilio.NightWatch.Host;
using MQTTnet;

namespace Backend.Tests.MesJobs;

/// <summary>
/// One of the host's shipped MES runs (nightwatchsettings.&lt;Run&gt;.json, messettings.&lt;Run&gt;.json, as
/// DOTNET_ENVIRONMENT=&lt;Run&gt; picks them) in a settings folder of its own, started through
/// NightWatchHost.Build with command-line overrides (database files, stand-in addresses, ports).
/// </summary>
internal sealed class MesRun : IAsyncDisposable
{
    public static readonly Guid Instance = Guid.Parse("5e1f0c3a-0000-4000-8000-000000000001");
    public static readonly Guid Unit = Guid.Parse("5e1f0c3a-0000-4000-8000-000000000e09");
    public static readonly Guid Count = Guid.Parse("5e1f0c3a-0000-4000-8000-000000000f01");

    public string Folder { get; } = Directory.CreateTempSubdirectory("mes-run-").FullName;
    public ActorSystem System { get; private set; }

    public MesRun(string run)
    {
        var shipped = AppContext.BaseDirectory;
        File.Copy(Path.Combine(shipped, "akka.conf"), Path.Combine(Folder, "akka.conf"));
        File.Copy(Path.Combine(shipped, $"nightwatchsettings.{run}.json"), Path.Combine(Folder, "nightwatchsettings.json"));
        File.Copy(Path.Combine(shipped, $"messettings.{run}.json"), Path.Combine(Folder, "messettings.json"));
        Directory.CreateDirectory(Path.Combine(Folder, "config"));
        foreach (var file in Directory.GetFiles(Path.Combine(shipped, "config")))
            File.Copy(file, Path.Combine(Folder, "config", Path.GetFileName(file)));
    }

    public string Db(string name) => $"Data Source={Path.Combine(Folder, name)};Pooling=false";

    /// <summary>
    /// The shipped MES line (config/mes.json, MQTT broker collector) on a topic of its own; its device gets
    /// a uid of its own too, since the MQTT client id is the device uid and the broker drops a client whose
    /// id another one takes.
    /// </summary>
    public string MesLine(string topic)
    {
        var path = Path.Combine(Folder, "mes-line.json");
        File.WriteAllText(path, File.ReadAllText(Path.Combine(Folder, "config", "mes.json"))
            .Replace("nightwatch-demo/mes", topic).Replace("5e1f0c3a-0000-4000-8000-000000000d09", Guid.NewGuid().ToString()));
        return path;
    }

    public ActorSystem Start(params string[] args) => System = NightWatchHost.Build(Folder, args);

    public static async Task Publish(string topic, string payload)
    {
        using var mqtt = new MqttClientFactory().CreateMqttClient();
        await mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        await mqtt.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(Encoding.UTF8.GetBytes(payload)).Build());
        await mqtt.DisconnectAsync();
    }

    /// <summary>Repeats the step (a publish) until the check holds; a store not made yet counts as not yet.</summary>
    public static Task Until(Func<bool> done, Func<Task> step) => MesLineHost.Until(done, step);

    public async ValueTask DisposeAsync()
    {
        if (System != null) await System.Terminate();
        Directory.Delete(Folder, true);
    }
}
