/*
 * Base for per-topic publish settings: an enabled flag, publish modes for readings, reading alerts
 * and device alerts, an MES mode, and helpers that build topic or queue names. The publish-mode
 * properties are nullable but backed by non-nullable fields, so assigning null keeps the previous
 * value and reads never return null. The name builders start with a fixed "nw" root and join the
 * tenant, instance and descriptor parts with a separator the caller supplies.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public abstract class MqPubTopicBase
    {
        public virtual bool Enabled { get; set; } = true;

        /// <summary>
        /// Has no initializer, so readings use the enum's default value until a non-null
        /// PublishType is assigned.
        /// </summary>
        protected ReadingPublishTypes publishType;

        [Category("Publish")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual ReadingPublishTypes? PublishType
        {
            get => publishType;
            set
            {
                // Null is ignored rather than stored, so a null in JSON or a cleared grid field
                // leaves the current mode in place.
                if (value != null) { this.publishType = value.Value; }
            }
        }

        /// <summary>
        /// Both alert publish types default to PerAlertMessage.
        /// </summary>
        protected AlertPublishTypes alertPublishType = AlertPublishTypes.PerAlertMessage;

        [Category("Publish")]
        [DisplayName("Reading Alert Publish Type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual AlertPublishTypes? AlertPublishType
        {
            get => alertPublishType;
            set
            {
                if (value != null) { this.alertPublishType = value.Value; }
            }
        }

        protected DeviceAlertPublishTypes deviceAlertPublishType = DeviceAlertPublishTypes.PerAlertMessage;

        [Category("Publish")]
        [DisplayName("Device Alert Publish Type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual DeviceAlertPublishTypes? DeviceAlertPublishType
        {
            get => deviceAlertPublishType;
            set
            {
                if (value != null) { this.deviceAlertPublishType = value.Value; }
            }
        }

        #region Metadata

        public String ReadingTopicOrQueue(Guid tenantId, Guid instanceId, NwSinkPayloadDescriptor descriptor, String pathSeperator)
        {

            // With separator "/", device D and descriptor "temp" give
            // "nw/{tenant}/{instance}/D/temp"; a non-null unit U appends "/U" after the
            // descriptor.
            String topic = $"nw{pathSeperator}{tenantId}{pathSeperator}{instanceId}{pathSeperator}{descriptor.DeviceUid}{pathSeperator}{descriptor.Descriptor}";

            if (descriptor.UnitUid != null)
            {
                topic += $"{pathSeperator}{descriptor.UnitUid}";
            }
            return topic;
        }

        public String AlertTopicOrQueue(Guid tenantId, Guid instanceId, NwSinkReadingAlertPayloadDescriptor descriptor, String pathSeperator)
        {

            // Here the unit comes before the descriptor, unlike in ReadingTopicOrQueue. A non-null
            // AlertUid A adds a final segment, as in "nw/{tenant}/{instance}/D/U/temp/A".
            String topic = $"nw{pathSeperator}{tenantId}{pathSeperator}{instanceId}{pathSeperator}{descriptor.DeviceUid}{pathSeperator}{descriptor.UnitUid}{pathSeperator}{descriptor.Descriptor}";

            if (descriptor.AlertUid != null)
            {
                topic += $"{pathSeperator}{descriptor.AlertUid}";
            }
            return topic;
        }

        public String AlertTopicOrQueue(Guid tenantId, Guid instanceId, NwSinkDeviceAlertPayloadDescriptor descriptor, String pathSeperator)
        {

            // The doubled separator leaves an empty segment where the unit would be, so
            // device-alert names have the same segment count as reading-alert names, as in
            // "nw/{tenant}/{instance}/D//temp".
            String topic = $"nw{pathSeperator}{tenantId}{pathSeperator}{instanceId}{pathSeperator}{descriptor.DeviceUid}{pathSeperator}{pathSeperator}{descriptor.Descriptor}";

            if (descriptor.AlertUid != null)
            {
                topic += $"{pathSeperator}{descriptor.AlertUid}";
            }
            return topic;
        }

        #endregion Metadata

        public override string ToString()
        {
            // Prints the backing field, which is the same value PublishType returns.
            return $"{this.GetType().Name} Enabled:{this.Enabled} PublishType: {this.publishType}";
        }

        /// <summary>
        /// Has no initializer, so it takes the enum's default value until set.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        [Category("MES")]
        [DisplayName("MES Mode")]
        [Description("If None all signals will be published, if Signal only MES signals will be published, if NonSignal MES signals will not be published")]
        public TopicMesMode MesMode { get; set; }
    }
}
