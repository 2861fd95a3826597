// Stand-in Kafka broker for runs and tests: librdkafka's own mock cluster, reachable on a fixed loopback port,
// recording every message it receives to <data>/<topic>.jsonl.
// Start: dotnet run --project stubs/KafkaStandIn -- [--port 9092] [--data DIR]
namespace KafkaStandIn;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string Arg(string name, string fallback)
        {
            var i = Array.IndexOf(args, "--" + name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }

        var port = int.Parse(Arg("port", "9092"));
        var data = Arg("data", Path.Combine(AppContext.BaseDirectory, "standin-data"));
        using var broker = MockBroker.Start(port, data);
        Console.WriteLine($"kafka-standin: bootstrap {broker.BootstrapServers}, recording to {data}");
        var stop = new TaskCompletionSource();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.TrySetResult();
        await stop.Task;
    }
}
