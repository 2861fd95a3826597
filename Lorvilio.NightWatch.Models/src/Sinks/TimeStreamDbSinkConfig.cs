/*
 * Configures the TimeStreamDb sink. It holds a local-stack switch, service URL, region and
 * database, an AWS access key and an encrypted secret key, retention periods, and flags for
 * discarding default-like values before publishing. SinkKind defaults to Integration.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class TimeStreamDbSinkConfig : NwSinkBase
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.TimeStreamDb;
        
        [Category("Connection")]
        public bool UsingLocalStack { get; set; }
        
        [Category("Connection")]
        public string ServiceUrl { get; set; }
        
        [Category("Connection")]
        public string Region { get; set; }
        
        [Category("Connection")]
        public string Database { get; set; }
        
        [Category("Connection")]
        public string AwsAccesKey { get; set; }
        
        [Browsable(false)]
        public string AwsSecretKeyEnc { get; set; }
        
        /// <summary>
        /// AwsSecretKeyEnc is the only form written to JSON. This property decrypts it on every
        /// read, re-encrypts on every write, and is kept out of serialization by JsonIgnore.
        /// </summary>
        [PasswordPropertyText(true)]
        [JsonIgnore]
        [Category("Connection")]
        public string AwsSecretKey
        {
            get =>  EncryiptionUtils.DecryptString(AwsSecretKeyEnc);
            set
            {
                var enc = EncryiptionUtils.EncryptString(value);
                AwsSecretKeyEnc = enc;
            }
        }

        /// <summary>
        /// Range and Required are DataAnnotations metadata: the auto-property accepts any long, and
        /// the 1..73000 bound applies only where a validator checks it. The default is 365 days.
        /// </summary>
        [Category("Data Retention")]
        [DisplayName("Magnetic Store Retention Period (In Days): The duration for which data must be stored in the magnetic store")]
        [Range(1,73000)]
        [Required]
        public long MagneticStoreRetentionPeriodInDays { get; set; } = 365;
        /// <summary>
        /// The same rule applies with a bound of 1..8766 hours (8766 is 365.25 × 24); the default
        /// is 24 hours.
        /// </summary>
        [Category("Data Retention")]
        [DisplayName("Memory Store Retention Period (In Hours): The duration for which data must be stored in the memory store")]
        [Range(1,8766)]
        [Required]
        public long MemoryStoreRetentionPeriodInHours { get; set; } = 24;
        
        [Category("Publish Discards")]
        [DisplayName("Discard Zero (Numeric)")]
        public bool DiscardZeroValues { get; set; } = false;
        
        [Category("Publish Discards")]
        [DisplayName("Discard Empty String")]
        public bool DiscardEmptyString { get; set; } = false;
        
        [Category("Publish Discards")]
        [DisplayName("Discard Empty Guid")]
        public bool DiscardEmptyGuid { get; set; } = false;
        
        [Category("Publish Discards")]
        [DisplayName("Discard Min DateTime Values")]
        public bool DiscardMinDateTime { get; set; } = false;

        #region SinkKind default value ==  Integration
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind { get; set; } = SinkKinds.Integration;
        #endregion

        /// <summary>
        /// Shows ServiceUrl but neither key.
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name} Name:{Name} Enabled:{Enabled} ServiceURL:{ServiceUrl}";
        }
    }
}
