namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Sequential guid generation types for different database systems.
    /// </summary>
    public enum SequentialGuidType
    {
        /// <summary>
        /// PostgreSQL or MySQL
        /// </summary>
        PostgreOrMySql = 0,
        /// <summary>
        /// Oracle RBDMS
        /// </summary>
        Oracle = 1,
        /// <summary>
        /// SqlServer
        /// </summary>
        SqlServer = 2
    }
}
