/*
 * Configures the MongoDB sink. It holds connection details with an encrypted password, four
 * boolean flags under "Publish Discards", and three typed lists of message-queue subscribers.
 * WorkOrderSubscribers merges those lists into one MqConfigBase list on demand, so callers can
 * treat MQTT, Redis and RabbitMQ subscribers alike. The class does not override type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class MongoDbSinkConfig : NwSinkBase
    {

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.MongoDb;

        [Category("Connection")]
        public String Host { get; set; }

        /// <summary>
        /// Plain Int32 with no initializer, so it is 0 unless set; no range check is made here.
        /// </summary>
        [Category("Connection")]
        public Int32 Port { get; set; }


        [Category("Connection")]
        public String Database { get; set; }

        [Category("Connection")]
        public String UserName { get; set; }

        [Browsable(false)]
        public string PasswordEnc { get; set; }

        [Category("Connection")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public String Password
        {

            // Decrypts PasswordEnc on every read and encrypts into it on every write; only
            // PasswordEnc is serialized. Unlike the MQ configs, there is no plain-text override.
            get => EncryiptionUtils.DecryptString(PasswordEnc);
            set
            {
                string str = EncryiptionUtils.EncryptString(value);
                PasswordEnc = str;
            }
        }



        public override string ToString()
        {
            // The text includes only the type name, name, enabled flag and host; no credential
            // fields appear.
            return $"{this.GetType().Name} Name:{this.Name} Enabled:{this.Enabled} Host:{this.Host}";
        }

        /// <summary>
        /// All four discard flags default to false, so nothing is discarded unless a flag is turned
        /// on.
        /// </summary>
        [Category("Publish Discards")]
        [DisplayName("Discard Zero (Numeric)")]
        public Boolean DiscardZeroValues { get; set; } = false;

        [Category("Publish Discards")]
        [DisplayName("Discard Empty String")]
        public Boolean DiscardEmptyString { get; set; } = false;

        [Category("Publish Discards")]
        [DisplayName("Discard Empty Guid")]
        public Boolean DiscardEmptyGuid { get; set; } = false;

        [Category("Publish Discards")]
        [DisplayName("Discard Min DateTime Values")]
        public Boolean DiscardMinDateTime { get; set; } = false;


        /// <summary>
        /// The subscriber lists start empty rather than null in a newly constructed config.
        /// </summary>
        [Category("Work Order MQ Subscriptions")]
        [DisplayName("MQTT Subscribers")]
        public List<MqttSubscriberConfig> MqttWorkOrderSubscribers { get; set; } = new List<MqttSubscriberConfig>();

        [Category("Work Order MQ Subscriptions")]
        [DisplayName("Redis Subscribers")]
        public List<RedisSubscriberConfig> RedisWorkOrderSubscribers { get; set; } = new List<RedisSubscriberConfig>();

        [Category("Work Order MQ Subscriptions")]
        [DisplayName("Rabbit Subscribers")]
        public List<RabbitSubscriberConfig> RabbitWorkOrderSubscribers { get; set; } = new List<RabbitSubscriberConfig>();


        /// <summary>
        /// Defaults to Integration and, unlike the subscriber configs, can still be set to another
        /// value.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind { get; set; } = SinkKinds.Integration;


        public List<MqConfigBase> WorkOrderSubscribers
        {
            get
            {
                // Builds a new list on every read, in the order MQTT, Redis, then RabbitMQ. Adding
                // or removing items in the returned list leaves the three source lists unchanged.
                List<MqConfigBase> allSubscribers = new List<MqConfigBase>();
                allSubscribers.SafeAddRange(this.MqttWorkOrderSubscribers);
                allSubscribers.SafeAddRange(this.RedisWorkOrderSubscribers);
                allSubscribers.SafeAddRange(this.RabbitWorkOrderSubscribers);
                return allSubscribers;
            }
        }
    }
}
