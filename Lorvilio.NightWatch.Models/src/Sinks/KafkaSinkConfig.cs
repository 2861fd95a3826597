/*
 * Configures the Kafka sink and its three nested security blocks: TLS keystore, OIDC client
 * credentials and OAuth claim keys. The property grid shows each block as an expandable object.
 * Each block has a JSON-ignored IsValid computed from its own fields. The keystore password and
 * the OIDC client secret work the same way: a hidden plain-text property, when non-blank, wins
 * over the decrypted Enc property. Writes through the visible property change only the Enc
 * property.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public sealed class KafkaSinkConfig : NwSinkBase
    {
        /// <summary>
        /// Discriminator string written with the config; it is getter-only.
        /// </summary>
        public override string type => "kafka_sink";

        [Category("Connection")]
        public string BootsrapServers { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        [DisplayName("Sink Type")]
        public override SinkTypes SinkType => SinkTypes.Kafka;

        [Category("Connection")]
        [DisplayName("JSON Schema Registry Url")]
        public string JsonSchemaRegistryUrl { get; set; }

        [Category("Topics")]
        [DisplayName("Allow Auto Create Topics")]
        [Description("The broker must also be configured with `auto.create.topics.enable=true`")]
        public bool AllowAutoCreateTopics { get; set; } = true;

        [Category("Topics")]
        [DisplayName("Topic Name")]
        public string TopicName { get; set; } = null;

        [Category("Data")]
        [DisplayName("Message Keys Enabled")]
        public bool EnableMessageKeys { get; set; } = true;

        [Category("Data")]
        [DisplayName("Send Readings As Array")]
        public bool SendAsArray { get; set; } = false;

        /// <summary>
        /// Nullable, defaulting to 5000 ms and 3 retries. An omitted JSON value keeps the
        /// initializer, so a null here means the value was explicitly cleared.
        /// </summary>
        [Category("Data")]
        [DisplayName("Message Timeout Milliseconds")]
        public Int32? MessageTimeoutInMilliseconds { get; set; } = 5000;

        [Category("Data")]
        [DisplayName("Message Send Max Retries")]
        public Int32? MessageSendMaxRetries { get; set; } = 3;


        /// <summary>
        /// The "00." to "03." prefixes on the Security display names make the property grid's
        /// alphabetical sort list them in this order. SecurityProtocol is null until one is chosen.
        /// </summary>
        [Category("Security")]
        [DisplayName("00. Security Protocol")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public KafkaSecurityProtocols? SecurityProtocol { get; set; } = null;


        [Category("Security")]
        [DisplayName("01. SSL Authentication")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public KafkaTlsAuth SslAuth { get; set; } = new KafkaTlsAuth();

        [Category("Security")]
        [DisplayName("02. OIDC Authentication")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public KafkaOidcAuth OidcAuth { get; set; } = new KafkaOidcAuth();


        [Category("Security")]
        [DisplayName("03. OAuth")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public KafkaOAuth OAuth { get; set; } = new KafkaOAuth();

    }

    /// <summary>
    /// TLS settings block; IsValid depends only on the CA location, not on the keystore fields.
    /// </summary>
    public class KafkaTlsAuth
    {
        [Category("SSL")]
        [DisplayName("SSL CA Location")]
        public string SslCaLocation { get; set; }

        [Category("SSL")]
        [DisplayName("SSL Keystore Location")]
        public string SslKeystoreLocation { get; set; }

        [Browsable(false)]
        public string SslKeystorePasswordEnc { get; set; }

        /// <summary>
        /// Hidden plain-text alternative to the encrypted keystore password; it is null by default
        /// and serialized as is when set.
        /// </summary>
        [Browsable(false)]
        public string PlainSslKeystorePassword { get; set; } = null;

        [Category("SSL")]
        [DisplayName("SSL Keystore Password")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string SslKeystorePassword
        {
            // Returns PlainSslKeystorePassword when it holds non-whitespace text, and otherwise
            // decrypts SslKeystorePasswordEnc. For example, a plain value of "abc" returns "abc"
            // without touching the Enc value, while a plain value of "  " falls through to
            // decryption.
            get
            {
                var value = PlainSslKeystorePassword;
                if (String.IsNullOrWhiteSpace(value))
                {
                    return EncryiptionUtils.DecryptString(SslKeystorePasswordEnc);
                }
                else
                {
                    return value;
                }
            }
            // Writes only the encrypted field, so while PlainSslKeystorePassword is non-blank, a
            // value set here is stored but not returned by the getter.
            set => SslKeystorePasswordEnc = EncryiptionUtils.EncryptString(value);
        }
        [Browsable(false)]
        [JsonIgnore]
        public bool IsValid => !String.IsNullOrWhiteSpace(SslCaLocation);
    }

    public class KafkaOidcAuth
    {
        [Category("OIDC")]
        [DisplayName("OAuth Bearer Client Id")]
        public string OAuthBearerClientId { get; set; }

        [Category("OIDC")]
        [DisplayName("OAuth Bearer Token Endpoin URL")]
        public string OAuthBearerTokenEndpointURL { get; set; }


        [Category("OIDC")]
        [DisplayName("OAuth Bearer Scope")]
        public string OAuthBearerScope{ get; set; }

        [Category("OIDC")]
        [DisplayName("OAuth Bearer Client Secret")]
        [JsonIgnore]
        [PasswordPropertyText(true)]
        public string OAuthBearerClientSecret
        {

            // Same precedence as SslKeystorePassword: a non-blank PlainOAuthBearerClientSecret is
            // returned directly, and otherwise OAuthBearerClientSecretEnc is decrypted.
            get
            {
                var value = PlainOAuthBearerClientSecret;
                if (String.IsNullOrWhiteSpace(value))
                {
                    return EncryiptionUtils.DecryptString(OAuthBearerClientSecretEnc);
                }
                else
                {
                    return value;
                }
            }
            set => OAuthBearerClientSecretEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public string OAuthBearerClientSecretEnc { get; set; }

        [Browsable(false)]
        public string PlainOAuthBearerClientSecret { get; set; }

        /// <summary>
        /// True when any one of the four OIDC fields is non-blank. Evaluating it reads
        /// OAuthBearerClientSecret, which decrypts when the plain secret is blank.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public bool IsValid => !String.IsNullOrWhiteSpace(OAuthBearerClientId) || !String.IsNullOrWhiteSpace(OAuthBearerTokenEndpointURL) || !String.IsNullOrWhiteSpace(OAuthBearerScope) || !String.IsNullOrWhiteSpace(OAuthBearerClientSecret);
    }

    public class KafkaOAuth
    {
        /// <summary>
        /// The three key names start filled with "principalClaimName", "principal" and "scope".
        /// </summary>
        [Category("OAuth")]
        [DisplayName("Principal Claim Name Key ")]
        public string PrincipalClaimNameKey { get; set; } = "principalClaimName";

        [Category("OAuth")]
        [DisplayName("Principal Key")]
        public string PrincipalKey { get; set; } = "principal";

        [Category("OAuth")]
        [DisplayName("Scope Key")]
        public string ScopeKey { get; set; } = "scope";

        [Category("OAuth")]
        [DisplayName("Configuration")]
        [Description("1 or more name=value pairs with optional ignored whitespace")]
        public string OauthConf { get; set; }

        /// <summary>
        /// True when any of the three keys or OauthConf is non-blank. With the default keys in
        /// place, it stays true until all three keys are cleared and OauthConf is blank.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public bool IsValid =>
            !string.IsNullOrWhiteSpace(PrincipalClaimNameKey) ||
            !string.IsNullOrWhiteSpace(PrincipalKey) ||
            !string.IsNullOrWhiteSpace(ScopeKey) ||
            !string.IsNullOrWhiteSpace(this.OauthConf);


    }

}
