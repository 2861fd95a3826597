/*
 * Pairs each supported database with the name of the assembly holding its migrations, with one
 * ready-made instance each for SQL Server, Postgres and Sqlite.
 */
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.Model;
public record CoreMesDatabaseProvider
(
    SupportedDatabases Provider,
    string Assembly)
{
    /// <summary>
    /// As a record, a provider built separately with the same pair compares equal to these
    /// instances.
    /// </summary>
    public static readonly CoreMesDatabaseProvider SqlServer =
        new CoreMesDatabaseProvider(SupportedDatabases.SqlServer,
            "Lorvilio.Mes.DbMigrations.SqlServer");
    public static readonly CoreMesDatabaseProvider Postgres =
        new CoreMesDatabaseProvider(SupportedDatabases.Postgres,
            "Lorvilio.Mes.DbMigrations.Postgres");
    public static readonly CoreMesDatabaseProvider Sqlite =
        new CoreMesDatabaseProvider(SupportedDatabases.Sqlite,
            "Lorvilio.Mes.DbMigrations.Sqlite");
}
