/*
 * Holds the broker address, session and reconnect options and the login. The password is stored
 * only in encrypted form in PasswordEnc, and Password decrypts it on every read.
 */
namespace Lorvilio.NightWatch.Models.Brokers
{
    /// <summary>
    /// Connection settings of an MQTT broker, shared by the MQTT collectors, consumers and
    /// publishers.
    /// </summary>
    public class MqttConnectionConfig
    {
        [Category("Connection")]
        public string Server { get; set; }

        /// <summary>
        /// Null leaves the client default (1883).
        /// </summary>
        [Category("Connection")]
        public int? Port { get; set; }

        [Category("Connection")]
        public bool CleanSession { get; set; } = true;

        [Category("Connection")]
        public int? AutoReconnectDelayInSeconds { get; set; }

        [Category("Connection")]
        public int? MaxPendingMessages { get; set; }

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
            // Each read decrypts PasswordEnc again, so HasCredentials also runs a decryption
            // whenever it is checked.
            get => EncryiptionUtils.DecryptString(PasswordEnc);
            set => PasswordEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public string PasswordEnc { get; set; }

        /// <summary>
        /// True when either the user name or the password is non-blank, so a password without a
        /// user name still counts.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public bool HasCredentials => !String.IsNullOrWhiteSpace(UserName) || !String.IsNullOrWhiteSpace(Password);

        /// <summary>
        /// Only Server is checked; Port, credentials and the other options may stay unset.
        /// </summary>
        public bool IsValid() => !String.IsNullOrWhiteSpace(Server);

        public override string ToString() => $"{GetType().Name} Server:{Server} Port:{Port}";
    }
}
