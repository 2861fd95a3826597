namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// Publishes alerts as events to an Azure Event Grid topic.
    /// </summary>
    public class EventGridChannel : NwChannelBase
    {
        public override ChannelTypes SinkType => ChannelTypes.EventGrid;

        [Category("Destination")]
        public string TopicEndpoint { get; set; }

        /// <summary>
        /// Topic access key; only AccessKeyEnc reaches JSON.
        /// </summary>
        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string AccessKey
        {
            get => EncryiptionUtils.DecryptString(AccessKeyEnc);
            set => AccessKeyEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public string AccessKeyEnc { get; set; }
    }
}
