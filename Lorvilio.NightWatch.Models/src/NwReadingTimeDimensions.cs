using System.ComponentModel;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Reading time dimensions help to group data by time periods. 
    /// </summary>
    public enum NwReadingTimeDimensions
    {
        /// <summary>
        /// None
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Hourly
        /// </summary>
        [Description("Hourly")]
        Hour = 5,

        /// <summary>
        /// Daily
        /// </summary>
        [Description("Daily")]
        Day = 10,

        /// <summary>
        /// Weekly
        /// </summary>
        [Description("Weekly")]
        Week = 20,

        /// <summary>
        /// Monthly
        /// </summary>
        [Description("Monthly")]
        Month = 30,

        /// <summary>
        /// Yearly
        /// </summary>
        [Description("Yearly")]
        Year = 40,
    }
}
