/*
 * Settings of an e-mail alert channel: server, port, SSL switch, optional login and sender
 * address. The password is stored only encrypted in PasswordEnc and decrypted whenever Password is
 * read.
 */
namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// E-mail delivery through an SMTP server.
    /// </summary>
    public class SmtpChannel : NwChannelBase
    {
        public override ChannelTypes SinkType => ChannelTypes.EMail;

        [Category("Connection")]
        public string HostName { get; set; }

        /// <summary>
        /// Defaults to 25, the standard SMTP port; change it together with EnableSsl when the
        /// server expects another.
        /// </summary>
        [Category("Connection")]
        public int Port { get; set; } = 25;

        [Category("Connection")]
        public bool EnableSsl { get; set; }

        [Category("Authentication")]
        public string Username { get; set; }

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

        /// <summary>
        /// A blank Username with a non-blank password still counts as having credentials.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public bool HasCredentials => !String.IsNullOrWhiteSpace(Username) || !String.IsNullOrWhiteSpace(Password);

        /// <summary>
        /// Sender address; blank uses the actor's fallback address.
        /// </summary>
        public string From { get; set; }
    }
}
