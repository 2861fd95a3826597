/*
 * Defines an alert on one named reading: a target value, an optional percent margin, chart options
 * and a unit filter. Category and display-name attributes group these settings in a property
 * editor, and ConditionText describes the condition in a sentence.
 */
using System.ComponentModel;

namespace Lorvilio.NightWatch.Models.Alerts
{
    #region snippet_ReadingAlert
    public class ReadingAlert : AlertBase
    {
        private int? _chartDataPointCount;

        #region lifecycle

        public ReadingAlert()
        {
        }

        #endregion lifecycle

        #region public props

        public override string type => "alert";

        [Category("Reading")]
        [DisplayName("Name")]
        public string ReadingDefinitionName { get; set; }

        [Category("Reading")]
        [DisplayName("Value")]
        public double Value { get; set; }

        [Category("Alert Threshold")]
        [DisplayName("Threshold Percent")]
        public double? ThresholdPercent { get; set; }

        [Category("Alert Threshold")]
        [DisplayName("Effective Threshold")]
        public double EffectiveThreshold
        {
            get
            {
                if (ThresholdPercent.HasValue)
                {
                    // The percent is taken of Value itself. For example, Value 50 with 10 percent
                    // gives 50 + 5 = 55, and with -10 percent gives 45. With no percent, the
                    // threshold is Value.
                    return Value + (Value * (ThresholdPercent.Value/100));
                }

                return Value;
            }
        }

        [Category("Charts")]
        [DisplayName("Data Point Count")]
        public int? ChartDataPointCount
        {
            get => _chartDataPointCount;
            // Zero, negative and null all store null, so only a positive count is kept.
            set => _chartDataPointCount = value > 0 ? value : null;
        }

        [Category("Charts")]
        [DisplayName("Generate Line Chart")]
        public bool AttachLatestValuesAsChart { get; set; }

        [Category("Alert")]
        [DisplayName("Unit Filter")]
        public List<Guid> UnitUidsFilter { get; set; } = new();

        public override string ConditionText
        {
            get
            {
                var evalIntervalText = EvalIntervalInSeconds == null
                    ? $"Evaluate immediately"
                    : $"Evaluate every {EvalIntervalInSeconds} seconds";

                var trackDurationText = TrackDurationInSeconds == null
                    ? ""
                    : $" for {TrackDurationInSeconds} seconds";

                var thresholdValue = EffectiveThreshold;

                var condition = TriggerWhen switch
                {
                    AlertTriggerTypes.ValueAbove => "above",
                    AlertTriggerTypes.ValueBelow => "below",
                    AlertTriggerTypes.NoValue => "no value",
                    AlertTriggerTypes.NoChange => "no changes",
                    _ => ""
                };

                // Value triggers end with the effective threshold; the others end with "has" and
                // the condition. Example: every 30 seconds, ValueAbove, name Temp, Value 50 with
                // 10 percent gives "Evaluate every 30 seconds and alert when 'Temp' is above 55".
                var alertText = TriggerWhen is AlertTriggerTypes.NoValue or AlertTriggerTypes.NoChange
                    ? $" and alert when '{ReadingDefinitionName}' has " + condition
                    : $" and alert when '{ReadingDefinitionName}' is {condition} {thresholdValue}";

                return evalIntervalText + trackDurationText + alertText;
            }
        }

        /// <summary>
        /// Hidden from property editors; a null filter counts as zero.
        /// </summary>
        [Browsable(false)]
        public int UnitUidsFilterCount => UnitUidsFilter?.Count ?? 0;
        #endregion public props
    }

    #endregion snippet_ReadingAlert
}
