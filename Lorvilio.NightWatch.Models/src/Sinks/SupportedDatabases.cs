namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Database engines known to the data and MES stores.
    /// </summary>
    public enum SupportedDatabases
    {
        None = 0,
        SqlServer = 10,
        Postgres = 20,
        /// <summary>
        /// PostgreSQL with TimescaleDB hypertables.
        /// </summary>
        PGSQL_HyperTable = 21,
        MySql = 30,
        Sqlite = 40,
        MongoDB = 50,
    }
}
