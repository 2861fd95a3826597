/*
 * Connection settings in which the password lives only as encrypted text in PasswordEnc; Password
 * decrypts on each read and encrypts on each write.
 */
namespace Lorvilio.NightWatch.Models.Brokers
{
    /// <summary>
    /// Connection settings of a RabbitMQ broker.
    /// </summary>
    public class RabbitConnectionConfig
    {
        [Category("Connection")]
        public string HostName { get; set; }

        /// <summary>
        /// 5672 is the standard AMQP port without TLS.
        /// </summary>
        [Category("Connection")]
        public int Port { get; set; } = 5672;

        [Category("Connection")]
        public string VirtualHost { get; set; } = "/";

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

        /// <summary>
        /// Checks for a host, a positive port and a virtual host; the user name and password are
        /// not checked.
        /// </summary>
        public bool IsValid() => !String.IsNullOrWhiteSpace(HostName) && Port > 0 && !String.IsNullOrWhiteSpace(VirtualHost);

        /// <summary>
        /// Leaves the credentials out of the text.
        /// </summary>
        public override string ToString() => $"{GetType().Name} HostName:{HostName} Port:{Port} VirtualHost:{VirtualHost}";
    }
}
