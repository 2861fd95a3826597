/*
 * Holds the settings for the Influx2 sink. The Category attributes group them in a property grid,
 * and the object is serialized with System.Text.Json. Token and Password are JSON-ignored views:
 * writing one encrypts the value into TokenEnc or PasswordEnc through EncryiptionUtils, and every
 * read decrypts it again. Only the encrypted forms are persisted.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class InfluxSinkConfig : NwSinkBase
    {
        /// <summary>
        /// Fixed discriminator string for this sink; it has no setter, so JSON input cannot change
        /// it.
        /// </summary>
        public override string type => "influx_sink";

        [Browsable(false)]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.Influx2;

        [Category("Connection")]
        public string Url { get; set; }

        [Category("Connection")]
        public bool AllowHttpRedirects { get; set; }

        [Category("Connection")]
        public bool VerifySsl { get; set; } = true;

        /// <summary>
        /// Defaults to 30 seconds when the configuration leaves it out.
        /// </summary>
        [Category("Connection")]
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        [Category("Data")]
        public string Org { get; set; }

        [Category("Data")]
        public string Measurement { get; set; } = "nw-reading";

        [Category("Data")]
        public string Bucket { get; set; }

        /// <summary>
        /// TagConfig and FieldConfig start as fresh objects, so a newly constructed config can be
        /// expanded in the grid without null checks.
        /// </summary>
        [Category("Data")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Tags")]
        public InfluxSinkTagConfig TagConfig { get; set; } = new InfluxSinkTagConfig();

        [Category("Data")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Fields")]
        public InfluxSinkFieldConfig FieldConfig { get; set; } = new InfluxSinkFieldConfig();

        [PasswordPropertyText(true)]
        [JsonIgnore]
        [Category("Authentication")]
        public string Token
        {
            // Decrypts TokenEnc on every read, and [JsonIgnore] keeps this plain value out of the
            // saved JSON.
            get => EncryiptionUtils.DecryptString(TokenEnc);
            set
            {
                var str = EncryiptionUtils.EncryptString(value);
                TokenEnc = str;
            }
        }

        /// <summary>
        /// Persisted encrypted form of Token, hidden from the grid so that users edit Token
        /// instead.
        /// </summary>
        [Browsable(false)]
        public string TokenEnc { get; set; }

        /// <summary>
        /// Defaults to token authentication; Username and Password are kept alongside for the other
        /// schemes.
        /// </summary>
        [Category("Authentication")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public NwInfluxAuthenticationScheme AuthScheme { get; set; } = NwInfluxAuthenticationScheme.Token;

        [Category("Authentication")]
        public string Username { get; set; }

        [PasswordPropertyText(true)]
        [JsonIgnore]
        [Category("Authentication")]
        public string Password
        {

            // Uses the same encrypt-on-set and decrypt-on-get pair as Token, backed by
            // PasswordEnc.
            get => EncryiptionUtils.DecryptString(PasswordEnc);
            set
            {
                string str = EncryiptionUtils.EncryptString(value);
                PasswordEnc = str;
            }
        }
        [Browsable(false)]
        public string PasswordEnc { get; set; }

        [Category("Logging")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public NwInfluxLogLevel LogLevel { get; set; }
    }
}
