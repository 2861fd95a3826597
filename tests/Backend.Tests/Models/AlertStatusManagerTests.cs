/*
 * Feeds numeric readings for one definition into an AlertStatusManager and checks the
 * notifications returned for each batch. A raise comes when the condition starts and one ended
 * notification when it stops. Nothing comes while the alert stays ended. Both tests run with a
 * track duration of 0 and of null and expect the same results.
 */
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Configuration;
using Xunit;

namespace Backend.Tests.Models;

public class AlertStatusManagerTests
{
    private static readonly Guid TempDef = Guid.NewGuid();

    /// <summary>
    /// Each call builds a new batch holding one "temp" reading of TempDef on the shared test device
    /// and unit.
    /// </summary>
    private static List<ReadingAlertStatusResult> Feed(AlertStatusManager manager, double value)
        => manager.Evaluate(new DataCollectorConfig(), TestReadings.Result(TestReadings.Numeric(TempDef, "temp", value)));

    [Theory, InlineData(0), InlineData(null)]
    public void ValueAbove_RaisesWhileAbove_ThenEndsOnce(int? trackDuration)
    {
        var alert = new ReadingAlert { ReadingDefinitionName = "temp", Value = 80, TriggerWhen = AlertTriggerTypes.ValueAbove, TrackDurationInSeconds = trackDuration, NotifyWhenEnds = true };
        using var manager = new AlertStatusManager(alert);

        // 85 is above the threshold of 80, so one raise carrying 85 as its last value is returned;
        // 70 then ends it once, and a second 70 returns nothing.
        var raised = Assert.Single(Feed(manager, 85));
        Assert.False(raised.IsAlertEndedNotification);
        Assert.Equal(85, raised.LastValue);
        Assert.True(Assert.Single(Feed(manager, 70)).IsAlertEndedNotification);
        Assert.Empty(Feed(manager, 70));

        // With no unit filter, a unit first seen in a later batch is watched too.
        var other = new NumericReading(TestReadings.Device, Guid.NewGuid(), "other", TempDef, "", NwDataTypes.Double, DateTimeOffset.UtcNow) { ReadingDefinitionName = "temp" };
        other.Values.Add(new NumericReadingValue(TempDef, 90));
        // The reading has a new unit uid and the single result carries that uid, so a unit first
        // seen in a later batch raises on its own.
        Assert.Equal(other.UnitUid, Assert.Single(manager.Evaluate(new DataCollectorConfig(), TestReadings.Result(other))).UnitUid);
    }

    [Theory, InlineData(0), InlineData(null)]
    public void NoChange_RaisesOnRepeatedValue_ThenEndsOnChange(int? trackDuration)
    {
        // The alert names "TEMP" while the readings carry "temp", so the name match must ignore
        // case for this test to pass.
        var alert = new ReadingAlert { ReadingDefinitionName = "TEMP", TriggerWhen = AlertTriggerTypes.NoChange, TrackDurationInSeconds = trackDuration, NotifyWhenEnds = true };
        using var manager = new AlertStatusManager(alert);

        // The first value has nothing to compare with; the same value again raises, and a
        // different value ends the alert.
        Assert.Empty(Feed(manager, 5));
        Assert.False(Assert.Single(Feed(manager, 5)).IsAlertEndedNotification);
        Assert.True(Assert.Single(Feed(manager, 6)).IsAlertEndedNotification);
    }
}
