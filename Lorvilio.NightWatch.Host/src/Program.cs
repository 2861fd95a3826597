using Akka.Actor;
using Lorvilio.NightWatch.Host;

// Starts the data collector with the settings next to the program; Ctrl+C shuts the actor system down.
var sys = NightWatchHost.Build(AppContext.BaseDirectory, args);
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    CoordinatedShutdown.Get(sys).Run(CoordinatedShutdown.ClrExitReason.Instance);
};
await sys.WhenTerminated;
Serilog.Log.CloseAndFlush();
