// Stand-in for the HTTP servers the program talks to that cannot be had here (configuration
// provider, OAuth token endpoint, cloud APIs, webhook receivers). Listens on loopback only and
// records every request it receives, so a run or a test can read back what arrived.
// Start: dotnet run --project stubs/HttpStandIn -- --urls http://127.0.0.1:5080 [--data DIR]
namespace HttpStandIn;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var app = StandIn.Build(args);
        await app.RunAsync();
    }
}
