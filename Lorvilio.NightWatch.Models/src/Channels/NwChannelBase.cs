namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// Root of all alert channel settings. Alerts name a channel by its Uid.
    /// </summary>
    public abstract class NwChannelBase
    {
        [Browsable(false)]
        public Guid Uid { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public abstract ChannelTypes SinkType { get; }

        /// <summary>
        /// Every new instance gets a fresh Uid; deserialization overwrites it with the stored one.
        /// </summary>
        protected NwChannelBase()
        {
            this.Uid = Guid.NewGuid();
        }

        public override string ToString()
        {
            return $"{this.GetType().Name} - Name:{this.Name} Uid:{this.Uid}";
        }
    }
}
