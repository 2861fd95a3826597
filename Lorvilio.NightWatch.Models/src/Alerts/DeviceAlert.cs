/*
 * Describes a device-level alert. Its only behaviour here is building a readable condition
 * sentence from the evaluation interval, the tracking duration and the trigger type.
 */
namespace Lorvilio.NightWatch.Models.Alerts
{
    #region snippet_DeviceAlert

    public class DeviceAlert : AlertBase
    {
        #region lifecycle

        public DeviceAlert()
        {
        }

        #endregion lifecycle

        #region public props

        public override string type => "device-alert";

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

                // Only no-data and no-change triggers name a condition; any other trigger leaves
                // it empty. Example: no interval, a 60-second duration and NoValue give "Evaluate
                // immediately for 60 seconds and alert when device has no data".
                var condition = TriggerWhen switch
                {
                    AlertTriggerTypes.NoValue => "no data",
                    AlertTriggerTypes.NoChange => "no changes",
                    _ => ""
                };

                var alertText = $" and alert when device has " + condition;

                return evalIntervalText + trackDurationText + alertText;
            }
        }

        #endregion public props
    }
    #endregion snippet_DeviceAlert
}
