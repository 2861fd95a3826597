/*
 * Checks the MES migrations for each supported provider. On an empty database they must produce
 * the current model with every table readable. A row written under the older column names must
 * keep its values through the renames. The SQL Server set must count, compare and script without a
 * server. CreateContext configures the context through UseMesDbContext, so the migrations it finds
 * for a provider are the ones tested. One MigrationCount serves the SQLite, Postgres, MySQL and
 * SQL Server checks, so a migration added for one provider needs its counterpart in each and a
 * higher constant.
 */
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Xunit;

namespace Backend.Tests.Mes
{
    // 007-010: the per-provider migration assemblies that MesDbContext.Migrate() loads by name.
    public class MigrationTests
    {
        /// <summary>
        /// Expected number of migrations in each provider's set; it must rise with every migration
        /// added.
        /// </summary>
        private const int MigrationCount = 27;

        private static MesDbContext CreateContext(SupportedDatabases provider, string connectionString)
        {
            var builder = new DbContextOptionsBuilder<MesDbContext>();
            builder.UseMesDbContext(provider, connectionString);
            return new MesDbContext(builder.Options);
        }

        [Theory]
        [InlineData(SupportedDatabases.Sqlite)]
        [InlineData(SupportedDatabases.Postgres)]
        [InlineData(SupportedDatabases.MySql)]
        public void Migrate_brings_an_empty_database_to_the_current_model(SupportedDatabases provider)
        {
            // A fresh database per run: Migrate() creates it, EnsureDeleted() drops it.
            var name = $"mes_migration_{Guid.NewGuid():N}";
            // Holds the SQLite file; for the server providers the folder stays empty and is only
            // deleted.
            var folder = Directory.CreateTempSubdirectory("mes-migration-").FullName;
            // Postgres and MySQL need local servers on their default ports, while SQLite works
            // from a file in the temporary folder.
            var connectionString = provider switch
            {
                SupportedDatabases.Sqlite => $"Data Source={Path.Combine(folder, name + ".db")};Pooling=false",
                SupportedDatabases.Postgres => $"Host=127.0.0.1;Port=5432;Database={name};Username=postgres;Password=postgres",
                _ => $"Server=127.0.0.1;Port=3306;Database={name};User=backend;Password=backend",
            };

            using var context = CreateContext(provider, connectionString);
            try
            {
                // EF Core 9 throws on PendingModelChangesWarning here if the snapshot and the model differ.
                context.Database.Migrate();

                // After Migrate nothing may be pending, and the applied count must equal
                // MigrationCount.
                Assert.Empty(context.Database.GetPendingMigrations());
                Assert.Equal(MigrationCount, context.Database.GetAppliedMigrations().Count());
                Assert.False(context.Database.HasPendingModelChanges());
                // Every mapped column exists (workorder.started_on_system; each set reads), and no
                // column left over from an older model blocks an insert (reading_def.address).
                context.ReadingDefinitions.Add(new MesReadingDefEntity { Uid = Guid.NewGuid(), Name = "counter" });
                context.WorkOrders.Add(new MesWorkOrderEntity { StartedOnUtc = DateTimeOffset.UtcNow, StartedOnSystemTimeUtc = DateTimeOffset.UtcNow });
                context.SaveChanges();
                // Take(1).ToList() runs a select naming every mapped column of each set, so a
                // missing column fails even when the table is empty.
                Assert.All(new IQueryable<object>[] { context.Devices, context.Units, context.ReadingDefinitions,
                    context.Stoppages, context.StoppageSlices, context.Alerts, context.WorkOrders, context.CounterSlices,
                    context.CounterStatuses, context.TestProductions, context.SystemStatuses }, set => set.Take(1).ToList());
            }
            finally
            {
                // Runs even when an assertion fails, so the per-run database is dropped.
                context.Database.EnsureDeleted();
                // Removes the temporary folder and, for SQLite, the database file in it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Migrate_keeps_a_stored_reading_definitions_name_and_signal_type_in_their_columns()
        {
            var folder = Directory.CreateTempSubdirectory("mes-migration-").FullName;
            using var context = CreateContext(SupportedDatabases.Sqlite, $"Data Source={Path.Combine(folder, "mes.db")};Pooling=false");
            try
            {
                // A definition stored before the columns were renamed (MesDefinitions_AdditionalCols).
                var migrations = context.Database.GetMigrations().ToList();
                // Migrates only up to the migration before MesDefinitions_AdditionalCols, so the
                // table still has the older column names that the insert below uses.
                context.GetService<IMigrator>().Migrate(migrations[migrations.FindIndex(m => m.EndsWith("_MesDefinitions_AdditionalCols")) - 1]);
                var uid = Guid.NewGuid();
                // ExecuteSql turns the interpolated Guids into parameters; the literal text values
                // must then appear under the renamed properties.
                context.Database.ExecuteSql($"INSERT INTO lorvilio_mes_reading_def (id, unit_uid, readingdef_uid, readingdef_name, readingdef_display_text, external_signal_type, external_signal_category, inserted_on, sync, remove, purge) VALUES ({Guid.NewGuid()}, {Guid.NewGuid()}, {uid}, 'counter', 'Counter', 'COUNT', 'PRODUCTION', 0, 0, 0, 0)");

                // Applies the remaining migrations, including the column renames.
                context.Database.Migrate();

                var stored = context.ReadingDefinitions.Single(r => r.Uid == uid);
                Assert.Equal(("counter", "Counter", "COUNT", "PRODUCTION"), (stored.Name, stored.DisplayText, stored.SignalType, stored.SignalCategory));
            }
            finally
            {
                // There is no EnsureDeleted here; deleting the folder removes the SQLite file.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SqlServer_migrations_match_the_model_and_script_without_a_server()
        {
            // The connection string is never opened: counting migrations, comparing the model and
            // generating the script all run offline.
            using var context = CreateContext(SupportedDatabases.SqlServer, "Server=127.0.0.1;Database=mes;User Id=sa;Password=x");

            Assert.Equal(MigrationCount, context.Database.GetMigrations().Count());
            Assert.False(context.Database.HasPendingModelChanges());
            // The script must contain datetimeoffset, the SQL Server column type.
            Assert.Contains("datetimeoffset", context.GetService<IMigrator>().GenerateScript());
        }
    }
}
