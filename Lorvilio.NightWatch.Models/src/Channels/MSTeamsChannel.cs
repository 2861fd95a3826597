namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// Posts alerts as message cards to a Microsoft Teams incoming webhook.
    /// </summary>
    public class MSTeamsChannel : NwChannelBase
    {
        public override ChannelTypes SinkType => ChannelTypes.MSTeams;

        /// <summary>
        /// The incoming webhook URL of the Teams channel.
        /// </summary>
        [Category("Destination")]
        public string IncomingWebhookConnection { get; set; }
    }
}
