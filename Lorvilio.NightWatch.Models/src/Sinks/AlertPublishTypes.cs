using System.ComponentModel;

namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Members other than None carry a Code attribute whose string identifies the publish mode.
    /// None has only a Description, so a Code lookup on it finds nothing. Keep each Code string
    /// unchanged when renaming a member.
    /// </summary>
    public enum AlertPublishTypes
    {
        /// <summary>
        /// None. Alerts should be received only by pull requests.
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// Each alert is received in separate message.
        /// </summary>
        [Code("alert_permessage")]
        PerAlertMessage = 10,
        /// <summary>
        /// When there are multiple alerts send by unit, they will be received in single message as array.
        /// </summary>
        [Code("alert_grouped_byunit")]
        GroupedByUnitMessages = 20,
    }
}
