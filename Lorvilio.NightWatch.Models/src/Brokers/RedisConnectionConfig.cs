namespace Lorvilio.NightWatch.Models.Brokers
{
    /// <summary>
    /// Connection settings of a Redis server. Server is a StackExchange.Redis configuration
    /// string, e.g. "localhost:6379".
    /// </summary>
    public class RedisConnectionConfig
    {
        [Category("Connection")]
        public string Server { get; set; }

        [Category("Authentication")]
        public string UserName { get; set; }

        /// <summary>
        /// Only PasswordEnc reaches JSON.
        /// </summary>
        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string Password
        {
            get => EncryiptionUtils.DecryptString(PasswordEnc);
            set => PasswordEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public string PasswordEnc { get; set; }

        public bool IsValid() => !String.IsNullOrWhiteSpace(Server);

        public override string ToString() => $"{GetType().Name} Server:{Server}";
    }
}
