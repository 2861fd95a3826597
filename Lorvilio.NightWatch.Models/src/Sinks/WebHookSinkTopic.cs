/*
 * Describes one webhook endpoint: its Path, how readings, alerts and device alerts are published,
 * MES filtering, an enabled flag and optional client credentials. The publish-type properties are
 * nullable on the surface but backed by non-nullable fields, and the client secret is stored only
 * in encrypted form.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class WebHookSinkTopic
    {
        /// <summary>
        /// Assigning null to the nullable publish-type properties is ignored and keeps the current
        /// value, so reading them never returns null. publishType has no initializer, so it starts
        /// at the enum's zero value.
        /// </summary>
        protected ReadingPublishTypes publishType;
        protected AlertPublishTypes alertPublishType = AlertPublishTypes.PerAlertMessage;

        /// <summary>
        /// Reading Publish Type
        /// </summary>
        [Category("Publish")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual ReadingPublishTypes? PublishType { get => publishType;  set { if(value.HasValue) publishType = value.Value;  } }

        /// <summary>
        /// Alert Publish Type, default value = PerAlertMessage
        /// </summary>
        [Category("Publish")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual AlertPublishTypes? AlertPublishType { get => alertPublishType; set { if (value.HasValue) alertPublishType = value.Value; } }


        public string Path { get; set; }
        
        /// <summary>
        /// This field follows the same pattern: a null assignment to DeviceAlertPublishType is
        /// dropped.
        /// </summary>
        protected DeviceAlertPublishTypes  deviceAlertPublishType = DeviceAlertPublishTypes.PerAlertMessage;
        /// <summary>
        /// Device Alert Publish Type, default value = PerAlertMessage
        /// </summary>
        [Category("Publish")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual DeviceAlertPublishTypes? DeviceAlertPublishType { get => deviceAlertPublishType;  set { if (value.HasValue) deviceAlertPublishType = value.Value; } }
        
        public  bool Enabled { get; set; } = true;
        
        /// <summary>
        /// True when either ClientId or ClientSecret has non-blank text; reading it decrypts
        /// ClientSecret. It is excluded from JSON and from the property grid.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore] // UI formatting issue
        public virtual bool HasCredentials => !String.IsNullOrWhiteSpace(ClientId) || !String.IsNullOrWhiteSpace(ClientSecret);

        public string ClientId { get; set; }
        /// <summary>
        /// Serialized only through ClientSecretEnc: the getter decrypts it on each read, and the
        /// setter stores the encrypted form.
        /// </summary>
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string ClientSecret
        {
            get => EncryiptionUtils.DecryptString(ClientSecretEnc);
            set => ClientSecretEnc = EncryiptionUtils.EncryptString(value);
        }
        [Browsable(false)]
        public string ClientSecretEnc { get; set; }

        /// <summary>
        /// None publishes every signal, Signal publishes only MES signals, and
        /// NonSignal leaves MES signals out.
        /// </summary>
        [Category("MES")]
        [DisplayName("MES Mode")]
        [Description("If None all signals will be published, if Signal only MES signals will be published, if NonSignal MES signals will not be published")]
        public TopicMesMode MesMode { get; set; }

    }
}
