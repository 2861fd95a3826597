// Stand-in of the remote chart generator: an actor system "NightWatchCharts" on loopback with the
// actor /user/chartgenerator, answering GenerateChartPngMessage with a blank 1x1 PNG (base64) for
// every unit in the chart data. Nothing is drawn.
using Akka.Actor;
using Akka.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;

namespace ChartGenerator;

public static class ChartGeneratorStandIn
{
    public const string BlankPngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=";

    /// <summary>Starts the system on 127.0.0.1:port; the actor path is akka.tcp://NightWatchCharts@127.0.0.1:{port}/user/chartgenerator.</summary>
    public static ActorSystem Start(int port)
    {
        var config = ConfigurationFactory.ParseString($$"""
            akka.actor.provider = remote
            akka.remote.dot-netty.tcp { hostname = 127.0.0.1, port = {{port}} }
            """);
        var system = ActorSystem.Create("NightWatchCharts", config);
        system.ActorOf(Props.Create(() => new ChartGeneratorActor()), "chartgenerator");
        return system;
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
