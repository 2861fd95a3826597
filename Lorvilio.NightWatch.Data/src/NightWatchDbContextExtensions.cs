/*
 * Configures an EF Core options builder for one of four database engines, taking the connection
 * string either directly or from configuration. The four public UseNightWatchDbContext overloads
 * all forward to two private helpers. The configuration helper looks up the connection string,
 * then hands off to the string helper, which calls the engine's own Use... extension. Every engine
 * gets the same migrations history table name and the migrations assembly that
 * NightwatchDatabaseProvider lists for it. Any enum value outside the four cases throws
 * ArgumentOutOfRangeException in both helpers.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Data;

public static class NightWatchDbContextExtensions
{
    /// <summary>
    /// Resolves the connection string from the configuration's ConnectionStrings section. The key
    /// for each engine is the text of NightwatchDatabaseProvider's Provider value for that engine.
    /// </summary>
    static void _UseNightWatchDbContext(
        DbContextOptionsBuilder builder,
        SupportedDatabases provider,
        IConfiguration configuration
        )
    {
        // Every case that does not throw overwrites this. GetConnectionString returns null when
        // the key is absent, and that null is passed on unchanged.
        var connectionString = string.Empty;

        switch (provider)
        {
            case SupportedDatabases.Postgres:
                connectionString = configuration.GetConnectionString(NightwatchDatabaseProvider.Postgres.Provider.ToString());
                break;

            case SupportedDatabases.SqlServer:
                connectionString = configuration.GetConnectionString(NightwatchDatabaseProvider.SqlServer.Provider.ToString());
                break;

            case SupportedDatabases.Sqlite:
                connectionString = configuration.GetConnectionString(NightwatchDatabaseProvider.Sqlite.Provider.ToString());
                break;

            case SupportedDatabases.MySql:
                connectionString = configuration.GetConnectionString(NightwatchDatabaseProvider.MySql.Provider.ToString());
                break;

            default:
                throw new ArgumentOutOfRangeException($"'{provider}' is not a supported database type");
        }

        // The engine is chosen in one place, the string overload, so a new engine needs a case
        // there as well as here.
        _UseNightWatchDbContext(builder, provider, connectionString);
    }

    /// <summary>
    /// Chooses the EF Core provider extension that matches the enum value and registers it on the
    /// builder.
    /// </summary>
    static void _UseNightWatchDbContext(
        DbContextOptionsBuilder builder,
        SupportedDatabases provider,
        string connectionString
        )
    {
        switch (provider)
        {
            case SupportedDatabases.Postgres:
                // A history table name other than the default __EFMigrationsHistory keeps this
                // context's applied migrations apart from other contexts in the same database.
                // Changing it makes existing databases look unmigrated.
                builder.UseNpgsql(
                    connectionString,
                    x => x
                        .MigrationsAssembly(NightwatchDatabaseProvider.Postgres.Assembly)
                        .MigrationsHistoryTable("__EFMigrationsHistory_NightWatch")
                    );
                break;

            case SupportedDatabases.SqlServer:
                builder.UseSqlServer(
                    connectionString,
                    x => x
                        .MigrationsAssembly(NightwatchDatabaseProvider.SqlServer.Assembly)
                        .MigrationsHistoryTable("__EFMigrationsHistory_NightWatch")
                    );
                break;

            case SupportedDatabases.Sqlite:
                builder.UseSqlite(
                    connectionString,
                    x => x
                        .MigrationsAssembly(NightwatchDatabaseProvider.Sqlite.Assembly)
                        .MigrationsHistoryTable("__EFMigrationsHistory_NightWatch")
                    );
                break;


            case SupportedDatabases.MySql:
                // Uses a fixed server version, so configuring the builder needs no connection to
                // the server. The SQL that is generated targets that version.
                var serverVersion = MySqlServerVersion.LatestSupportedServerVersion;
                builder.UseMySql(
                    connectionString,
                    serverVersion,
                    x => x
                        .MigrationsAssembly(NightwatchDatabaseProvider.MySql.Assembly)
                        .MigrationsHistoryTable("__EFMigrationsHistory_NightWatch")
                    );
                break;


            default:
                throw new ArgumentOutOfRangeException($"'{provider}' is not a supported database type");

        }
    }

    public static void UseNightWatchDbContext(
        this DbContextOptionsBuilder builder, SupportedDatabases provider,
        IConfiguration configuration
        )
    {
        _UseNightWatchDbContext(
            builder: builder,
            provider: provider,
            configuration: configuration
        );
    }

    public static void UseNightWatchDbContext(
       this DbContextOptionsBuilder builder,
       SupportedDatabases provider,
       string connectionString
       )
    {
        _UseNightWatchDbContext(
            builder: builder,
            provider: provider,
            connectionString: connectionString
        );
    }

    /// <summary>
    /// DbContextOptionsBuilder&lt;NwDataDbContext&gt; derives from the non-generic builder. These
    /// typed overloads are the better match for it, and they take the same path.
    /// </summary>
    public static void UseNightWatchDbContext(
        this DbContextOptionsBuilder<NwDataDbContext> builder, SupportedDatabases provider,
        IConfiguration configuration
        )
    {
        _UseNightWatchDbContext(builder, provider, configuration);
    }

    public static void UseNightWatchDbContext(
        this DbContextOptionsBuilder<NwDataDbContext> builder, SupportedDatabases provider,
        string connectionString)
    {
        _UseNightWatchDbContext(builder, provider, connectionString);
    }
}
