// Stand-in of the remote chart generator: an actor system "NightWatchCharts" bound to 127.0.0.1 and
// addressed as localhost (the configuration's default paths akka.tcp://NightWatchCharts@localhost:8888/...)
// with two actors: /user/chartgenerator answers GenerateChartPngMessage with a blank 1x1 PNG (base64)
// for every unit in the chart data (nothing is drawn); /user/chartgeneratorconfig takes the
// ConfigLoadedEvent the program pushes on each configuration load and only logs it (tenant, instance,
// alert count), configuring nothing. The program's JSON sends OpcUaCertificate and ChartScreens values
// as their display text (their TypeConverter), which cannot be read back, so they are read as null.
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Configuration;
using Akka.Event;
using Akka.Serialization;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.OpcUa;
using Newtonsoft.Json;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;

namespace ChartGenerator;

public static class ChartGeneratorStandIn
{
    public const string BlankPngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=";

    /// <summary>Starts the system on 127.0.0.1:port; the actor paths are akka.tcp://NightWatchCharts@localhost:{port}/user/chartgenerator and /user/chartgeneratorconfig.</summary>
    public static ActorSystem Start(int port)
    {
        var config = ConfigurationFactory.ParseString($$"""
            akka.actor.provider = remote
            akka.remote.dot-netty.tcp { hostname = 127.0.0.1, public-hostname = localhost, port = {{port}} }
            """);
        var json = NewtonSoftJsonSerializerSetup.Create(settings => settings.Converters.Add(new DisplayTextConverter()));
        var system = ActorSystem.Create("NightWatchCharts", BootstrapSetup.Create().WithConfig(config).And(json));
        system.ActorOf(Props.Create(() => new ChartGeneratorActor()), "chartgenerator");
        system.ActorOf(Props.Create(() => new ChartGeneratorConfigActor()), "chartgeneratorconfig");
        return system;
    }
}

public class ChartGeneratorConfigActor : ReceiveActor
{
    public ChartGeneratorConfigActor()
    {
        Receive<ConfigLoadedEvent>(e => Context.GetLogger().Info("Configuration received: tenant {0}, instance {1}, {2} alert(s)",
            e.Config?.TenantId, e.Config?.InstanceId, e.Config?.Alerts?.Count ?? 0));
    }
}

public class ChartGeneratorActor : ReceiveActor
{
    public ChartGeneratorActor()
    {
        Receive<GenerateChartPngMessage>(message => Sender.Tell(new ChartPngGeneratedMessage
        {
            UnitCharts = message.ChartData.DataPoints.Keys.Select(k => k.UnitUid).Distinct()
                .ToDictionary(uid => uid, _ => ChartGeneratorStandIn.BlankPngBase64)
        }));
    }
}

/// <summary>Reads the display text the program sends for an OpcUaCertificate or ChartScreens as null.</summary>
public class DisplayTextConverter : JsonConverter
{
    public override bool CanWrite => false;
    public override bool CanConvert(Type objectType) => objectType == typeof(OpcUaCertificate) || objectType == typeof(ChartScreens);
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer) => null;
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => throw new NotSupportedException();
}
