// Stand-in MongoDB server for runs: listens on 127.0.0.1 and keeps the databases in memory and as
// JSON files under the data folder (see MongoServer).
// Start: dotnet run --project stubs/MongoStandIn -- --port 27017 --data DIR [--user nightwatch --password nightwatch]
namespace MongoStandIn;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string Arg(string name, string fallback)
        {
            var i = Array.IndexOf(args, "--" + name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }

        await using var server = MongoServer.Start(int.Parse(Arg("port", "27017")), Arg("data", "mongo-standin-data"),
            Arg("user", MongoServer.DefaultUser), Arg("password", MongoServer.DefaultPassword));
        Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{server.Port}");
        var stop = new TaskCompletionSource();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.TrySetResult();
        await stop.Task;
    }
}
