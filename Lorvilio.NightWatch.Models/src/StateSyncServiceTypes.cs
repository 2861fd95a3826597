namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Sync service types.
    /// </summary>
    public enum StateSyncServiceTypes
    {
        /// <summary>
        /// Not set.
        /// </summary>
        None = 0,
        /// <summary>
        /// Database.
        /// </summary>
        Database = 10,
        /// <summary>
        /// EasyThings.
        /// </summary>
        EasyThings = 20
    }
}
