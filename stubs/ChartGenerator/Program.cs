// Runs the chart generator stand-in until stopped. Start: dotnet run --project stubs/ChartGenerator -- [port, default 8888]
namespace ChartGenerator;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var system = ChartGeneratorStandIn.Start(args.Length > 0 ? int.Parse(args[0]) : 8888);
        await system.WhenTerminated;
    }
}
