using System.ComponentModel;

namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Publish modes for device alerts; the Code matches <see cref="AlertPublishTypes"/>.
    /// </summary>
    public enum DeviceAlertPublishTypes
    {
        /// <summary>
        /// None. Device alerts are not published.
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// Each alert is received in separate message.
        /// </summary>
        [Code("alert_permessage")]
        PerAlertMessage = 10,
    }
}
