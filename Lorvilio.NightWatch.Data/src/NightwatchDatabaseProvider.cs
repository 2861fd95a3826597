/*
 * Pairs a SupportedDatabases value with an assembly name string, and exposes one shared static
 * instance for each of four database kinds.
 */
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Data;

/// <summary>
/// Being a record, it compares by value, so a new instance with the same enum and string equals the
/// matching static field.
/// </summary>
public record NightwatchDatabaseProvider(SupportedDatabases Provider, string Assembly)
{
    public static readonly NightwatchDatabaseProvider SqlServer = 
        new NightwatchDatabaseProvider(SupportedDatabases.SqlServer, "Lorvilio.NightWatch.DbMigrations.SqlServer");
    
    public static readonly NightwatchDatabaseProvider Postgres = 
        new NightwatchDatabaseProvider(SupportedDatabases.Postgres, "Lorvilio.NightWatch.DbMigrations.Postgres");
    
    public static readonly NightwatchDatabaseProvider Sqlite = 
        new NightwatchDatabaseProvider(SupportedDatabases.Sqlite, "Lorvilio.NightWatch.DbMigrations.Sqlite");
    
    /// <summary>
    /// A further database kind needs its own static field like this one.
    /// </summary>
    public static readonly NightwatchDatabaseProvider MySql = 
        new NightwatchDatabaseProvider(SupportedDatabases.MySql, "Lorvilio.NightWatch.DbMigrations.MySql");
}
