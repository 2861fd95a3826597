/*
 * Holds one shared, read-only instance per supported database engine, each pairing the engine with
 * its migrations assembly; as a record, two instances with the same engine and assembly name
 * compare equal.
 */
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.Entities;

/// <summary>
/// Pairs a database engine with the name of the assembly holding its MES migrations.
/// </summary>
public record MesDatabaseProvider(SupportedDatabases Provider, string Assembly)
{
    /// <summary>
    /// Assemblies are named by plain strings, so a misspelled or renamed name is not caught at
    /// compile time.
    /// </summary>
    public static readonly MesDatabaseProvider SqlServer =
        new MesDatabaseProvider(SupportedDatabases.SqlServer, "Lorvilio.Mes.DbMigrations.SqlServer");
    public static readonly MesDatabaseProvider Postgres =
        new MesDatabaseProvider(SupportedDatabases.Postgres, "Lorvilio.Mes.DbMigrations.Postgres");
    public static readonly MesDatabaseProvider Sqlite =
        new MesDatabaseProvider(SupportedDatabases.Sqlite, "Lorvilio.Mes.DbMigrations.Sqlite");
    public static readonly MesDatabaseProvider MySql =
        new MesDatabaseProvider(SupportedDatabases.MySql, "Lorvilio.Mes.DbMigrations.MySql");
}
