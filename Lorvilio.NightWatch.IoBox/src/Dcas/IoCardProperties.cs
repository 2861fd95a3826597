/*
 * Describes the fixed capabilities of one card subtype: channel counts, module layout and which
 * features it supports. The card type is not stored but looked up from the subtype each time it is
 * read. The feature flags can only be set from inside this assembly.
 */
namespace Lorvilio.NightWatch.IoBox.Dcas
{
    public class IoCardProperties
    {
        public bool HasHsc { get; set; }

        public int Inputs { get; set; }

        public int Outputs { get; set; }

        public int Counters { get; set; }

        public int Modules { get; set; }

        public bool HasModules { get { return this.Modules > 0; } }

        public int CountersPerModule { get; set; }

        public int OutputsPerModule { get; set; }

        public IoCardSubTypes CardSubType { get; set; }

        /// <summary>
        /// Looked up in the predefined subtype table on every read, so a CardSubType with no entry
        /// there throws KeyNotFoundException.
        /// </summary>
        public IoCardTypes CardType { get => PredefinedIoCardProperties.GetCardType(this.CardSubType); }

        public bool SupportsInputFilterTiming { get; internal set; }

        public bool SupportsInputTiming { get; internal set; }

        public bool SupportsInformationSpeed { get; internal set; }

        public bool SupportsCounterFilterMode { get; internal set; }

        public bool SupportsCounterFilterTiming { get; internal set; }

        public bool SupportsCounterStartStop { get; internal set; }

        public bool SupportsQuery { get; internal set; }

        public bool SupportsWorkMode { get; internal set; }
    }
}
