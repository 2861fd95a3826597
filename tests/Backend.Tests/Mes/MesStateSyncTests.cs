using HttpStandIn;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Sync.EasyMes;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Backend.Tests.Mes.MesTestHost;

namespace Backend.Tests.Mes
{
    // The state sync service ConfigureCoreMes registers for a local SQLite store: to the EasyMes
    // API (stand-in on loopback) or to a second database.
    public class MesStateSyncTests
    {
        [Fact]
        public async Task Sync_to_the_easymes_api_creates_then_updates_the_remote_record_and_deletes_it()
        {
            var (app, url) = await StartStandInAsync();
            await using var standIn = app;
            var config = SqliteConfig(out _);
            config.StateSyncServiceType = StateSyncServiceTypes.EasyThings;
            config.EasyThingsSync = new() { BaseUrl = url, TenantId = Tenant, IdentityClient = new() { TokenEndpoint = url + "/connect/token", ClientId = "sync", PlainTextClientSecret = "secret" } };
            await using var sp = Build(config);
            var sync = sp.GetRequiredService<IMesStateSyncService>();
            var alert = new MesAlertSyncStateDto { Id = Guid.NewGuid(), TenantId = Tenant, InstanceId = Instance, UnitUid = Guid.NewGuid(), StartedOnUtc = T0, Value = "1" };

            var remoteId = await sync.SyncAsync(alert);
            alert.RemoteId = remoteId;
            alert.EndedOnUtc = T0.AddMinutes(1);

            Assert.Equal(remoteId, await sync.SyncAsync(alert));
            Assert.True(await sync.DeleteAsync<MesAlertSyncStateDto>(remoteId));
            Assert.False(await sync.DeleteAsync<MesAlertSyncStateDto>(remoteId));
            var puts = app.Services.GetRequiredService<Recorder>().For("/api/app/core-mes-sync/alert").Where(r => r.Method == "PUT").ToList();
            Assert.Equal(2, puts.Count);
            Assert.Contains(alert.EndedOnUtc.Value.ToString("yyyy-MM-ddTHH:mm:ss"), puts[1].Body);
        }

        [Fact]
        public async Task Sync_to_a_database_writes_the_record_once_and_then_updates_it()
        {
            var config = SqliteConfig(out _);
            SqliteConfig(out var target);
            config.StateSyncServiceType = StateSyncServiceTypes.Database;
            config.DbSync = new SyncDbConfig { Provider = SupportedDatabases.Sqlite, PlainTextConnectionString = target };
            await using var sp = Build(config);
            var sync = sp.GetRequiredService<IMesStateSyncService>();
            var status = new MesCounterStatusSyncStateDto { Id = Guid.NewGuid(), TenantId = Tenant, InstanceId = Instance, UnitUid = Guid.NewGuid(), ReadingDefUid = Guid.NewGuid(), CurrentValue = 5 };

            status.RemoteId = await sync.SyncAsync(status);
            status.CurrentValue = 9;
            await sync.SyncAsync(status);

            using var db = new MesDbContext(SupportedDatabases.Sqlite, target);
            var row = db.CounterStatuses.Single();
            Assert.Equal((status.RemoteId, 9d), ((Guid?)row.Id, row.CurrentValue));
        }

        [Fact]
        public void The_sync_service_is_registered_for_a_local_sqlite_store_only()
        {
            var sqlite = SqliteConfig(out _);
            var postgres = SqliteConfig(out _);
            postgres.DbDataStore.Databases[0].Provider = SupportedDatabases.Postgres;
            foreach (var config in new[] { sqlite, postgres })
            {
                config.StateSyncServiceType = StateSyncServiceTypes.EasyThings;
                config.EasyThingsSync.IdentityClient.TokenEndpoint = "http://127.0.0.1:9/connect/token";
            }

            using var withSqlite = Build(sqlite);
            using var withPostgres = Build(postgres);

            Assert.IsType<EasyThingsMesStateSyncService>(withSqlite.GetService<IMesStateSyncService>());
            Assert.Null(withPostgres.GetService<IMesStateSyncService>());
        }
    }
}
