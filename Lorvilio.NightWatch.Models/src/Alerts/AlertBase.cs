/*
 * Holds the settings that every alert shares. They are edited in a property grid, where Category
 * and DisplayName group and label them and Browsable(false) hides internal members. Each subclass
 * supplies the type string and the condition text.
 */
namespace Lorvilio.NightWatch.Models.Alerts
{
    /// <summary>
    /// Settings shared by reading and device alerts: when to evaluate, how long a condition must
    /// hold, throttling, and where notifications go.
    /// </summary>
    public abstract class AlertBase
    {
        protected AlertBase()
        {
            // Each new alert gets a fresh Uid; setting Uid afterwards, as when stored settings are
            // read back, replaces it.
            Uid = Guid.NewGuid();
        }

        /// <summary>
        /// Each subclass supplies this text; it has no setter here.
        /// </summary>
        [Browsable(false)]
        public abstract string type { get; }

        [Browsable(false)]
        public Guid Uid { get; set; }

        [Category("Alert")]
        public string Name { get; set; }

        [Category("Alert")]
        public bool Enabled { get; set; } = true;

        [Category("Alert")]
        [DisplayName("Evaluate Every (Seconds)")]
        public int? EvalIntervalInSeconds { get; set; }

        [Category("Alert")]
        [DisplayName("Track Duration (Seconds)")]
        public int? TrackDurationInSeconds { get; set; }

        /// <summary>
        /// The converter writes the trigger by member name rather than by number, and reads it back
        /// the same way.
        /// </summary>
        [Category("Alert")]
        [DisplayName("Trigger When")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public AlertTriggerTypes TriggerWhen { get; set; }

        [Category("Alert")]
        [DisplayName("Notify When Ends")]
        public bool NotifyWhenEnds { get; set; }

        [Category("Throttling")]
        [DisplayName("Period (Seconds)")]
        public int? ThrottlePeriodInSeconds { get; set; }

        [Category("Throttling")]
        [DisplayName("Max Notifications In Period")]
        public int? ThrottlePeriodMaxNotificationCount { get; set; }

        /// <summary>
        /// Both notification lists start empty rather than null, so items can be added to a new
        /// alert at once.
        /// </summary>
        [Category("Notifications")]
        [DisplayName("Channels")]
        public List<AlertChannelNotification> ChannelNotifications { get; set; } = new();

        [Category("Notifications")]
        [DisplayName("Sinks")]
        public List<AlertSinkNotification> SinkNotifications { get; set; } = new();

        /// <summary>
        /// Read-only text that AlertStatusResultExtenisons copies into each surrogate as
        /// AlertConditionText.
        /// </summary>
        [Browsable(false)]
        public abstract string ConditionText { get; }
    }

    /// <summary>
    /// Sends an alert to one configured channel, optionally only for some units.
    /// </summary>
    public class AlertChannelNotification
    {
        public Guid ChannelConfigUid { get; set; }

        public bool Enabled { get; set; } = true;

        public string Message { get; set; }

        public List<Guid> UnitUidsFilter { get; set; } = new();

        /// <summary>
        /// Gives 0 when the filter list is null; hidden from the grid.
        /// </summary>
        [Browsable(false)]
        public int UnitUidsFilterCount => UnitUidsFilter?.Count ?? 0;

        public List<string> RecipientsList { get; set; } = new();

        public bool AttachDetails { get; set; }
    }

    /// <summary>
    /// Sends an alert to one configured sink.
    /// </summary>
    public class AlertSinkNotification
    {
        public Guid SinkConfigUid { get; set; }

        public bool Enabled { get; set; } = true;
    }
}
