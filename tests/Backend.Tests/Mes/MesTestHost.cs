using HttpStandIn;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Backend.Tests.Mes
{
    // Builds the MES services the way the host does (AddLogging + ConfigureCoreMes) over a fresh
    // SQLite file, or over the EasyMes stand-in, and makes readings for them.
    internal static class MesTestHost
    {
        /// <summary>
        /// Fixed ids let test queries filter by the same tenant and instance that every Reading
        /// carries.
        /// </summary>
        public static readonly Guid Tenant = Guid.Parse("6f1c1a52-0000-4000-8000-000000000001");
        public static readonly Guid Instance = Guid.Parse("6f1c1a52-0000-4000-8000-000000000002");
        /// <summary>
        /// A fixed UTC start, so durations in the tests are exact offsets from it.
        /// </summary>
        public static readonly DateTimeOffset T0 = new(2025, 3, 1, 8, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Each call makes its own temp folder and database file and creates the schema with
        /// EnsureCreated, which is why ExecuteMigrations is false. The key is used both for the
        /// database entry and for DatabaseKey, so the two always match.
        /// </summary>
        public static MesConfig SqliteConfig(out string connectionString, string key = "Default")
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("mes-store-").FullName, "mes.db");
            connectionString = $"Data Source={file};Pooling=false";
            using (var db = new MesDbContext(SupportedDatabases.Sqlite, connectionString))
                db.Database.EnsureCreated();
            return new MesConfig
            {
                TenantId = Tenant, InstanceId = Instance, DeploymentType = MesDeploymentTypes.Local, DataStoreType = StateStoreTypes.MesDb,
                DbDataStore = new DbMesDataStoreConfig
                {
                    DatabaseKey = key,
                    Databases = { new MesDbConfig { Key = key, Provider = SupportedDatabases.Sqlite, PlainTextConnectionString = connectionString, ExecuteMigrations = false } },
                },
            };
        }

        public static MesConfig EasyMesConfig(string baseUrl) => new()
        {
            TenantId = Tenant, InstanceId = Instance, DeploymentType = MesDeploymentTypes.Local, DataStoreType = StateStoreTypes.EasyMesApi,
            EasyThingsDataStore = new()
            {
                BaseUrl = baseUrl, TenantId = Tenant, PingEnabled = true,
                IdentityClient = new() { TokenEndpoint = baseUrl + "/connect/token", ClientId = "mes", PlainTextClientSecret = "secret" },
            },
        };

        /// <summary>
        /// Registers the same MES services the host does, with logging added.
        /// </summary>
        public static ServiceProvider Build(MesConfig config)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.ConfigureCoreMes<MesConfig>(config);
            return services.BuildServiceProvider();
        }

        public static async Task<(WebApplication App, string Url)> StartStandInAsync()
        {
            // Port 0 lets the OS pick a port, and the actual URL is read from Urls after
            // StartAsync.
            var app = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
            await app.StartAsync();
            return (app, app.Urls.First());
        }

        public static ReadingPayload Reading(Guid unit, Guid def, NwSignalTypes type, object value, DateTimeOffset at,
            Action<ReadingDefinitionExtraProps> extra = null)
        {
            // StopStartValue 1 and StopEndValue 0 are why tests send 1 to start a signal and 0 to
            // end it. The extra callback can override these.
            var props = new ReadingDefinitionExtraProps { SignalTypeEnum = type, StopStartValue = "1", StopEndValue = "0" };
            extra?.Invoke(props);
            // Received time and system time are set from the same argument, so a test controls
            // both.
            return new ReadingPayload(null)
            {
                TenantId = Tenant, InstanceId = Instance, UnitUid = unit, ReadingDefUid = def, ReadingDefExtraProps = props,
                Value = value, ValueType = "double", MeasurementUnit = "pcs", ReceivedOnUtc = at, ReceivedOnSystemTimeUtc = at,
            };
        }
    }
}
