/*
 * Each test starts the program in MesSync mode on a local SQLite MES store and checks the result
 * against a sync target. Two tests publish a count of 5 until Synced sees the local row pushed and
 * the target shows it. The third seeds a row marked for removal and checks that it survives remote
 * calls that fail.
 */
using Backend.Tests.Sinks;
using HttpStandIn;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.MesJobs;

// The run MesSync (local SQLite MES store with state sync) from the program's start: the state
// the published readings make is pushed to the sync database, or to the EasyMes API stand-in.
public class MesSyncJobTests
{
    private static bool Synced(MesLineHost run)
    {
        // A new context on each call lets every poll read the file as it is now.
        using var local = new MesDbContext(SupportedDatabases.Sqlite, run.Db("mes.db"));
        // A row counts as pushed when it holds 5, its Sync flag is cleared and it has a remote id.
        return local.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == MesLineHost.Count && c.CurrentValue == 5 && !c.Sync && c.RemoteId != null);
    }

    [Fact]
    public async Task Counter_status_is_synced_to_the_sync_database()
    {
        await using var run = new MesLineHost("MesSync");
        var target = run.Db("sync.db");
        // The sync database starts without tables: the program gives it the MES schema.

        await run.StartAsync($"--Mes:DbDataStore:Databases:0:PlainTextConnectionString={run.Db("mes.db")}",
            $"--Mes:DbSync:PlainTextConnectionString={target}");

        using var synced = new MesDbContext(SupportedDatabases.Sqlite, target);
        // The program creates the target's tables, so early polls can throw; Until counts a throw
        // as not yet.
        await SinkTestHost.Until(() => Synced(run) && synced.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == MesLineHost.Count && c.CurrentValue == 5), () => run.Publish("Count", 5));
    }

    [Fact]
    public async Task A_row_to_remove_stays_while_the_remote_delete_fails()
    {
        await using var run = new MesLineHost("MesSync");
        var alert = Guid.NewGuid();
        var options = new DbContextOptionsBuilder<MesDbContext>();
        options.UseMesDbContext(SupportedDatabases.Sqlite, run.Db("mes.db"));
        using (var db = new MesDbContext(options.Options))
        {
            // Migrating first lets the alert be seeded before the program starts.
            db.Database.Migrate();
            db.Alerts.Add(new MesAlertEntity { Id = alert, TenantId = run.Tenant, InstanceId = MesLineHost.Instance, UnitUid = MesLineHost.Unit, StartedOnUtc = DateTimeOffset.UtcNow, Remove = true, RemoteId = Guid.NewGuid() });
            db.SaveChanges();
        }

        // No EasyMes API answers on this port, so every remote call fails.
        await run.StartAsync($"--Mes:DbDataStore:Databases:0:PlainTextConnectionString={run.Db("mes.db")}",
            "--Mes:StateSyncServiceType=EasyThings", "--Mes:EasyThingsSync:BaseUrl=http://127.0.0.1:9/", "--Mes:EasyThingsSync:IdentityClient:TokenEndpoint=http://127.0.0.1:9/connect/token");
        // This is a fixed wait, not Until, because the expected result is that nothing changes.
        await Task.Delay(TimeSpan.FromSeconds(6));

        using var after = run.Db();
        Assert.True(after.Alerts.AsNoTracking().Any(a => a.Id == alert));
    }

    [Fact]
    public async Task Counter_status_is_synced_to_the_easymes_api()
    {
        await using var api = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
        await api.StartAsync();
        var url = api.Urls.First();
        await using var run = new MesLineHost("MesSync");

        await run.StartAsync($"--Mes:DbDataStore:Databases:0:PlainTextConnectionString={run.Db("mes.db")}",
            "--Mes:StateSyncServiceType=EasyThings", $"--Mes:EasyThingsSync:BaseUrl={url}", $"--Mes:EasyThingsSync:IdentityClient:TokenEndpoint={url}/connect/token");

        var recorder = api.Services.GetRequiredService<Recorder>();
        // The PUT body must hold the counter's reading definition uid.
        await SinkTestHost.Until(() => Synced(run) && recorder.For("/api/app/core-mes-sync/counterstatus")
            .Any(r => r.Method == "PUT" && r.Body.Contains(MesLineHost.Count.ToString())), () => run.Publish("Count", 5));
    }
}
