/*
 * Tracks one alert's trigger state for one unit across successive readings. IsAlertOn picks an
 * evaluator by trigger type. Each evaluator compares the reading with the effective threshold or
 * with the previous reading. When a tracking duration is set, FirstTriggerOn marks the start of
 * the current triggered run and is cleared when the condition stops or the window elapses.
 * LastEvaluatedValue and FirstTriggerOn persist between calls, so each result depends on earlier
 * calls to this instance.
 */
using Shouldly;
using Lorvilio.NightWatch.Models.Configuration;
using static Lorvilio.NightWatch.Models.Alerts.AlertTriggerTypes;

namespace Lorvilio.NightWatch.Models.Alerts;

public class AlertStatus
{
    private readonly ReadingAlert _alert;
    public Guid UnitUid { get; private set; }
    public double? LastEvaluatedValue { get; private set; }
    public DateTime? FirstTriggerOn { get; private set; }
    public Unit Unit { get; set; }
    public bool IsOn { get; set; }

    /// <summary>
    /// The Shouldly assertions throw on a null alert or an empty unit id, so every instance has
    /// both.
    /// </summary>
    public AlertStatus(ReadingAlert alert, Guid unitUid)
    {
        alert.ShouldNotBeNull();
        unitUid.ShouldNotBe(Guid.Empty);
        _alert = alert;
        UnitUid = unitUid;
    }

    /// <summary>
    /// The three value-based triggers assert a non-null reading, and only NoValue accepts null. An
    /// unknown trigger type returns (false, false) and leaves state untouched.
    /// </summary>
    public (bool isOn, bool isPastTheSpikeTime) IsAlertOn(double? value)
    {
        switch (_alert.TriggerWhen)
        {
            case ValueAbove:
                value.ShouldNotBeNull();
                return Evaluate_ValueAbove(value.Value);
            case ValueBelow:
                value.ShouldNotBeNull();
                return Evaluate_ValueBelow(value.Value);
            case NoChange:
                value.ShouldNotBeNull();
                return Evaluate_NoChange(value.Value);
            case NoValue:
                return Evaluate_ValueNoValue(value);
            default:
                return (false, false);
        }
    }

    /// <summary>
    /// Without a duration this is a plain comparison. With one, the first high reading stamps
    /// FirstTriggerOn, and the second element is true until the duration has passed. Example: with
    /// a duration of 60, a high reading at t gives (true, true). A high reading at t+60s gives
    /// (true, false) and clears the stamp, so the next high reading opens a new window.
    /// </summary>
    public (bool isOn, bool isPastTheSpikeTime) Evaluate_ValueAbove(double value)
    {
        LastEvaluatedValue = value;
        if (_alert.TrackDurationInSeconds == null)
        {
            var isOn = value > _alert.EffectiveThreshold;
            return (isOn, false);
        }

        // A reading at or below the threshold ends the run.
        if (value <= _alert.EffectiveThreshold)
        {
            FirstTriggerOn = null;
            return (false,false);
        }

        var now = DateTime.Now;
        var firstTriggerOn = FirstTriggerOn ??= now;
        var pastTheSpikeTime = firstTriggerOn.AddSeconds(_alert.TrackDurationInSeconds.Value);
        var isPastTheSPikeTime = now >= pastTheSpikeTime;
        if (isPastTheSPikeTime)
            FirstTriggerOn = null;      // stop tracking last spike where the value was above
        return (value > _alert.EffectiveThreshold, !isPastTheSPikeTime);
    }

    /// <summary>
    /// Mirrors the above-threshold evaluator with the comparison reversed. A reading equal to the
    /// threshold counts as not triggered.
    /// </summary>
    public (bool isOn, bool isPastTheSpikeTime) Evaluate_ValueBelow(double value)
    {
        LastEvaluatedValue = value;
        if (_alert.TrackDurationInSeconds == null)
        {
            var isOn = value < _alert.EffectiveThreshold;
            return (isOn, false);
        }

        if (value >= _alert.EffectiveThreshold)
        {
            FirstTriggerOn = null;
            return (false, false);
        }

        var now = DateTime.Now;
        var firstTriggerOn = FirstTriggerOn ??= now;
        var pastTheSpikeTime = firstTriggerOn.AddSeconds(_alert.TrackDurationInSeconds.Value);
        var isPastTheSPikeTime = now >= pastTheSpikeTime;
        if (isPastTheSPikeTime)
            FirstTriggerOn = null;      // stop tracking last spike where the value was below
        return (value < _alert.EffectiveThreshold, !isPastTheSPikeTime);
    }

    public (bool isOn, bool isPastTheSpikeTime) Evaluate_NoChange(double value)
    {
        // The previous reading is captured before it is overwritten. On the first call it is null,
        // so the comparison is false.
        var lastEvaluateValue = LastEvaluatedValue;
        LastEvaluatedValue = value;
        if (_alert.TrackDurationInSeconds == null)
        {
            var isOn = lastEvaluateValue == value;
            return (isOn, false);
        }

        if (lastEvaluateValue != value)
        {
            FirstTriggerOn = null;
            return (false, false);
        }

        var now = DateTime.Now;
        var firstTriggerOn = FirstTriggerOn ??= now;
        var pastTheSpikeTime = firstTriggerOn.AddSeconds(_alert.TrackDurationInSeconds.Value);
        var isPastTheSPikeTime = now >= pastTheSpikeTime;
        if (isPastTheSPikeTime)
            FirstTriggerOn = null;      // stop tracking last spike where the value did not change
        return (lastEvaluateValue == value, !isPastTheSPikeTime);
    }

    public (bool isOn, bool isPastTheSpikeTime) Evaluate_ValueNoValue(double? value)
    {
        // NoValue throws here unless a tracking duration is configured.
        _alert.TrackDurationInSeconds.ShouldNotBeNull();

        if (value != null)
        {
            FirstTriggerOn = null;
            // Null readings are never stored, so LastEvaluatedValue keeps the last real reading.
            LastEvaluatedValue = value;
            return (false, false);
        }

        var now = DateTime.Now;           // when no reading occurs value is null
        var firstTriggerOn = FirstTriggerOn ??= now;
        var pastTheSpikeTime = firstTriggerOn.AddSeconds(_alert.TrackDurationInSeconds!.Value);
        var isPastTheSPikeTime = now >= pastTheSpikeTime;
        if (isPastTheSPikeTime)
            FirstTriggerOn = null;

        return (value == null, !isPastTheSPikeTime);
    }
}
