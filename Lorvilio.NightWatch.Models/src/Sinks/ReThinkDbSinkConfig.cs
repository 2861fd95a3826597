/*
 * Configures a ReThinkDb sink. It holds connection settings, a password kept only in encrypted
 * form, flags for discarding default-like values before publishing, and work-order subscribers
 * over MQTT, Redis and Rabbit. SinkKind defaults to Integration. The three subscriber lists are
 * edited separately and read together through WorkOrderSubscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;
using static Lorvilio.NightWatch.Commons.UtilityExtensions;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class ReThinkDbSinkConfig : NwSinkBase
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.ReThinkDb;
        
        [Category("Connection")]
        public string Host { get; set; }
        [Category("Connection")]
        public int Port { get; set; }
        [Category("Connection")]
        public string Database { get; set; }
        [Category("Connection")]
        public string UserName { get; set; }


        /// <summary>
        /// This is the only persisted form of the password, and it is hidden from the property
        /// grid.
        /// </summary>
        [Browsable(false)]
        public string PasswordEnc { get; set; }
        /// <summary>
        /// The password is never stored in clear: the getter decrypts PasswordEnc on each read, and
        /// the setter replaces PasswordEnc with the encrypted value. JsonIgnore keeps the plain
        /// text out of JSON, so serialization round-trips through PasswordEnc.
        /// </summary>
        [PasswordPropertyText(true)]
        [JsonIgnore]
        [Category("Connection")]
        public string Password
        {
            get => EncryiptionUtils.DecryptString(PasswordEnc);
            set
            {
                var enc = EncryiptionUtils.EncryptString(value);
                PasswordEnc = enc;
            }
        }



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

        /// <summary>
        /// MqttWorkOrderSubscribers, RedisWorkOrderSubscribers, RabbitWorkOrderSubscribers to list of MqConfigBase
        /// </summary>
        public List<MqConfigBase> WorkOrderSubscribers
        {
            get
            {
                // Builds a new list on each read, in MQTT, Redis, Rabbit order; adding to or
                // removing from it does not change the three source lists.
                var items = new List<MqConfigBase>();

                items.SafeAddRange(MqttWorkOrderSubscribers);
                items.SafeAddRange(RedisWorkOrderSubscribers);
                items.SafeAddRange(RabbitWorkOrderSubscribers);

                return items;
            }
        }


        #region SinkKind default value = Integration
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind { get; set; } = SinkKinds.Integration;
        #endregion

        #region Mqtt
        [DisplayName("MQTT Subscribers")]
        [Category("Work Order MQ Subscriptions")]
        public List<MqttSubscriberConfig> MqttWorkOrderSubscribers { get; set; } = new List<MqttSubscriberConfig>();
        #endregion

        #region Redis
        [DisplayName("Redis Subscribers")]
        [Category("Work Order MQ Subscriptions")]
        public List<RedisSubscriberConfig> RedisWorkOrderSubscribers { get; set; } = new List<RedisSubscriberConfig>();
        #endregion

        #region Rabbit
        [DisplayName("Rabbit Subscribers")]
        [Category("Work Order MQ Subscriptions")]
        public List<RabbitSubscriberConfig> RabbitWorkOrderSubscribers { get; set; } = new List<RabbitSubscriberConfig>();
        #endregion
        
        /// <summary>
        /// Gives a short summary for logs and lists that leaves out the password.
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name} Name:{Name} Enabled:{Enabled} Host:{Host}";
        }
    }
}
