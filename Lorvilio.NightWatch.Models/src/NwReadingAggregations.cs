using System.ComponentModel;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Reading aggregations help to group data in predefined value sets. 
    /// </summary>
    public enum NwReadingAggregations
    {
        /// <summary>
        /// None
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// First and last values only.
        /// </summary>
        [Description("First/Last Values")]
        FirstLastValues = 10,

        /// <summary>
        /// First ane last differences only.
        /// </summary>
        [Description("First/Last Values Diff")]
        FirstLastValuesDiff = 20,

        /// <summary>
        /// Minimum and Maximum values only.
        /// </summary>
        [Description("Min/Max Values")]
        MinMaxValues = 30,

        /// <summary>
        /// Minimum and Maximum differences only.
        /// </summary>
        [Description("Min/Max Values Diff")]
        MinMaxValuesDiff = 40,

        /// <summary>
        /// Average
        /// </summary>
        [Description("Average")]
        Average = 50
    }
}
