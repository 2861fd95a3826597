/*
 * Builds the MES provider from two configurations that differ only in database provider, SQLite
 * and Postgres. Both ask for the EasyThings state sync, and only the SQLite one is expected to
 * resolve IMesStateSyncService.
 */
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Sync.EasyMes;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Backend.Tests.Mes.MesTestHost;

namespace Backend.Tests.Mes
{
    // The state sync service ConfigureCoreMes registers for a local SQLite store only.
    public class MesStateSyncTests
    {
        [Fact]
        public void The_sync_service_is_registered_for_a_local_sqlite_store_only()
        {
            var sqlite = SqliteConfig(out _);
            // Made with SqliteConfig so everything except the provider set below is the same.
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
            // GetService, not GetRequiredService, so a missing registration gives null instead of
            // throwing.
            Assert.Null(withPostgres.GetService<IMesStateSyncService>());
        }
    }
}
