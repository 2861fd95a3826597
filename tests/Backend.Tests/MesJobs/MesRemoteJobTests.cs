using System.Net;
using System.Net.Sockets;
using Backend.Tests.Sinks;
using Lorvilio.Mes.Data;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Backend.Tests.MesJobs;

// Two programs on loopback, each started by NightWatchHost.Build with its own settings: the run
// MesServer (MES only, remoting on the fixed port of its settings) and the run MesRemote (the MES line's
// collector with DeploymentType Remote); readings published to the collector's line reach the server's
// MES tables. The collector resolves the remote MES once, within 1 s, as it starts, so this runs apart
// from the other tests (a loaded machine may take longer to associate).
[CollectionDefinition(nameof(MesRemoteJobTests), DisableParallelization = true)]
[Collection(nameof(MesRemoteJobTests))]
public class MesRemoteJobTests
{
    [Fact]
    public async Task Readings_collected_in_one_program_reach_the_mes_of_another_over_akka_remote()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        await using var server = new MesLineHost("MesServer");
        await using var collector = new MesLineHost("MesRemote", server.Tenant);

        await server.StartAsync($"--Akka:Port={port}", $"--Mes:DbDataStore:Databases:0:PlainTextConnectionString={server.Db("mes.db")}");
        var path = $"akka.tcp://NightWatch@127.0.0.1:{port}/user/nightwatch_coordinator/mes_coordinator";
        await SinkTestHost.Until(() => server.System.ActorSelection(path).ResolveOne(TimeSpan.FromSeconds(1)).Wait(TimeSpan.FromSeconds(2)));
        await collector.StartAsync($"--Mes:MesRemoteActorPath={path}");

        using var db = new MesDbContext(SupportedDatabases.Sqlite, server.Db("mes.db"));
        await SinkTestHost.Until(() => db.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == MesLineHost.Count && c.CurrentValue == 5),
            () => collector.Publish("Count", 5));
    }
}
