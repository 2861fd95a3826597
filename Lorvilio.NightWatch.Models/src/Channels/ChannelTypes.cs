namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// Channel types.
    /// </summary>
    public enum ChannelTypes
    {
        /// <summary>
        /// Not set.
        /// </summary>
        None = 0,
        /// <summary>
        /// EMail channel.
        /// </summary>
        EMail = 1,
        /// <summary>
        /// Telegram chanel.
        /// </summary>
        Telegram = 2,
        /// <summary>
        /// Web hooks.
        /// </summary>
        WebHook = 3,
        /// <summary>
        /// Azure event grid topic.
        /// </summary>
        EventGrid = 4,
        /// <summary>
        /// Microsoft teams channel.
        /// </summary>
        MSTeams = 5,
    }
}
