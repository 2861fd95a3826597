/*
 * Configures MesDbContext for one of four database engines. The public UseMesDbContext overloads,
 * for plain or typed options builders, take either an IConfiguration or a ready connection string.
 * The configuration path first picks the connection string named after the provider, then falls
 * through to the string path. That path registers the EF Core provider, points migrations at the
 * provider's own assembly and records them in a dedicated history table. MesDbContextFactory is
 * the entry point for the EF design-time tools and builds its configuration from the migrator
 * project's appsettings.json.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.Configuration;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities.Entities;
using Lorvilio.Mes.Entities.TypeConfigs;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;

//Sample commands to generate new migrations:
//Add-Migration -Project Lorvilio.Mes.Entities -StartupProject Lorvilio.Mes.Entities -Context MesDbContext -Verbose InitialCreate
//Update-Database -Project Lorvilio.Mes.Entities -StartupProject Lorvilio.Mes.Entities -Context MesDbContext -Verbose
namespace Lorvilio.Mes.Entities;

public static class MesDbContextExtensions
{
    private static void _UseMesDbContext(DbContextOptionsBuilder builder, SupportedDatabases provider, IConfiguration configuration)
    {
        var connectionString = string.Empty;
        switch (provider)
        {
            case SupportedDatabases.Postgres:
                // Reads the ConnectionStrings entry whose name is the text of the provider's
                // Provider value; the branches differ only in which MesDatabaseProvider member
                // they use.
                connectionString = configuration.GetConnectionString(MesDatabaseProvider.Postgres.Provider.ToString());
                break;
            case SupportedDatabases.SqlServer:
                connectionString = configuration.GetConnectionString(MesDatabaseProvider.SqlServer.Provider.ToString());
                break;
            case SupportedDatabases.Sqlite:
                connectionString = configuration.GetConnectionString(MesDatabaseProvider.Sqlite.Provider.ToString());
                break;
            case SupportedDatabases.MySql:
                connectionString = configuration.GetConnectionString(MesDatabaseProvider.MySql.Provider.ToString());
                break;
            default:
                throw new ArgumentOutOfRangeException($"'{provider}' is not a supported database type");
        }
        _UseMesDbContext(builder, provider, connectionString);
    }

    private static void _UseMesDbContext(DbContextOptionsBuilder builder, SupportedDatabases provider, string connectionString)
    {
        switch (provider)
        {
            case SupportedDatabases.Postgres:
                builder.UseNpgsql(connectionString, x =>
                {
                    x.MigrationsAssembly(MesDatabaseProvider.Postgres.Assembly);
                    // Every provider uses this same table name, which keeps this context's applied
                    // migrations apart from the default __EFMigrationsHistory table of any other
                    // context sharing the database.
                    x.MigrationsHistoryTable("__EFMigrationsHistory_CoreMes");
                });
                break;
            case SupportedDatabases.SqlServer:
                builder.UseSqlServer(connectionString, x =>
                {
                    x.MigrationsAssembly(MesDatabaseProvider.SqlServer.Assembly);
                    x.MigrationsHistoryTable("__EFMigrationsHistory_CoreMes");
                });
                break;
            case SupportedDatabases.Sqlite:
                builder.UseSqlite(connectionString, x =>
                {
                    x.MigrationsAssembly(MesDatabaseProvider.Sqlite.Assembly);
                    x.MigrationsHistoryTable("__EFMigrationsHistory_CoreMes");
                });
                break;
            case SupportedDatabases.MySql:
                // The server version is fixed to the library's latest supported MySQL version
                // rather than detected, so configuring the builder does not contact the server.
                var serverVersion = MySqlServerVersion.LatestSupportedServerVersion;
                builder.UseMySql(connectionString, serverVersion, x =>
                {
                    x.MigrationsAssembly(MesDatabaseProvider.MySql.Assembly);
                    x.MigrationsHistoryTable("__EFMigrationsHistory_CoreMes");
                });
                break;
            default:
                throw new ArgumentOutOfRangeException($"'{provider}' is not a supported database type");
        }
    }

    public static void UseMesDbContext(this DbContextOptionsBuilder builder, SupportedDatabases provider, IConfiguration configuration)
    {
        _UseMesDbContext(builder, provider, configuration);
    }

    /// <summary>
    /// The typed builder derives from the plain one, so this overload passes it to the same helper
    /// and yields identical settings.
    /// </summary>
    public static void UseMesDbContext(this DbContextOptionsBuilder<MesDbContext> builder, SupportedDatabases provider, IConfiguration configuration)
    {
        _UseMesDbContext(builder, provider, configuration);
    }

    public static void UseMesDbContext(this DbContextOptionsBuilder builder, SupportedDatabases provider, string connectionString)
    {
        _UseMesDbContext(builder, provider, connectionString);
    }

    public static void UseMesDbContext(this DbContextOptionsBuilder<MesDbContext> builder, SupportedDatabases provider, string connectionString)
    {
        _UseMesDbContext(builder, provider, connectionString);
    }
}

public class MesDbContextFactory : IDesignTimeDbContextFactory<MesDbContext>
{
    // args[1] -- name of a SupportedDatabases value
    public MesDbContext CreateDbContext(string[] args)
    {
        var config = BuildConfiguration();
        var builder = new DbContextOptionsBuilder<MesDbContext>();
        // Enum.Parse is case-sensitive. Passing Sqlite selects SupportedDatabases.Sqlite, while
        // sqlite or an unknown name throws ArgumentException. With fewer than two arguments,
        // args[1] throws IndexOutOfRangeException.
        var databaseProvider = Enum.Parse<SupportedDatabases>(args[1]);
        return CreateDbContext(builder, databaseProvider, config);
    }

    private static IConfigurationRoot BuildConfiguration()
    {
        // The base path is resolved from the current working directory, so the tools must run from
        // a folder that sits beside Migrations. The JSON file is mandatory, and Build throws if it
        // is absent.
        return new ConfigurationBuilder()
            .SetBasePath(Path.Combine(Directory.GetCurrentDirectory(), "../Migrations/Lorvilio.Mes.DbMigrator/"))
            .AddJsonFile("appsettings.json", false)
            .Build();
    }

    private MesDbContext CreateDbContext(DbContextOptionsBuilder<MesDbContext> builder, SupportedDatabases provider, IConfiguration configuration)
    {
        builder.UseMesDbContext(provider, configuration);
        return new MesDbContext(builder.Options);
    }
}
