namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// Posts alerts as JSON to an HTTP endpoint, with optional basic authentication.
    /// </summary>
    public class WebHookChannel : NwChannelBase
    {
        public override ChannelTypes SinkType => ChannelTypes.WebHook;

        [Category("Destination")]
        public string TargetEndpoint { get; set; }

        [Category("Authentication")]
        public string BasicAuthUsername { get; set; }

        /// <summary>
        /// Only BasicAuthPasswordEnc reaches JSON.
        /// </summary>
        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string BasicAuthPassword
        {
            get => EncryiptionUtils.DecryptString(BasicAuthPasswordEnc);
            set => BasicAuthPasswordEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public string BasicAuthPasswordEnc { get; set; }
    }
}
