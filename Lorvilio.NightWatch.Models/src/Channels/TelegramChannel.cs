namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// Delivery through a Telegram bot.
    /// </summary>
    public class TelegramChannel : NwChannelBase
    {
        public override ChannelTypes SinkType => ChannelTypes.Telegram;

        /// <summary>
        /// Bot token; only AccessTokenEnc reaches JSON.
        /// </summary>
        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string AccessToken
        {
            get => EncryiptionUtils.DecryptString(AccessTokenEnc);
            set => AccessTokenEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public string AccessTokenEnc { get; set; }

        /// <summary>
        /// Bot API server, e.g. a local Bot API server or a loopback stand-in; blank uses the
        /// public one (https://api.telegram.org).
        /// </summary>
        [Category("Connection")]
        public string BotApiBaseUrl { get; set; }
    }
}
