using System.ComponentModel;

namespace Lorvilio.NightWatch.Models.Alerts
{
    /// <summary>
    /// Alert trigger types.
    /// </summary>
    public enum AlertTriggerTypes
    {
        /// <summary>
        /// Above specified value.
        /// </summary>
        [Description("Value Above")]
        ValueAbove = 0,
        /// <summary>
        /// Below specified value.
        /// </summary>
        [Description("Value Below")]
        ValueBelow = 1,
        /// <summary>
        /// No data received.
        /// </summary>
        [Description("No Data")]
        NoValue = 2,
        /// <summary>
        /// Value did not change.
        /// </summary>
        [Description("No Changes")]
        NoChange = 3,
    }
}
