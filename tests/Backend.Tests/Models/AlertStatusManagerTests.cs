using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Configuration;
using Xunit;

namespace Backend.Tests.Models;

public class AlertStatusManagerTests
{
    private static readonly Guid TempDef = Guid.NewGuid();

    private static List<ReadingAlertStatusResult> Feed(AlertStatusManager manager, double value)
        => manager.Evaluate(new DataCollectorConfig(), TestReadings.Result(TestReadings.Numeric(TempDef, "temp", value)));

    [Fact]
    public void ValueAbove_RaisesWhileAbove_ThenEndsOnce()
    {
        var alert = new ReadingAlert { ReadingDefinitionName = "temp", Value = 80, TriggerWhen = AlertTriggerTypes.ValueAbove, TrackDurationInSeconds = 0, NotifyWhenEnds = true };
        using var manager = new AlertStatusManager(alert);

        var raised = Assert.Single(Feed(manager, 85));
        Assert.False(raised.IsAlertEndedNotification);
        Assert.Equal(85, raised.LastValue);
        Assert.True(Assert.Single(Feed(manager, 70)).IsAlertEndedNotification);
        Assert.Empty(Feed(manager, 70));
    }

    [Fact]
    public void NoChange_RaisesOnRepeatedValue_ThenEndsOnChange()
    {
        var alert = new ReadingAlert { ReadingDefinitionName = "TEMP", TriggerWhen = AlertTriggerTypes.NoChange, TrackDurationInSeconds = 0, NotifyWhenEnds = true };
        using var manager = new AlertStatusManager(alert);

        Assert.Empty(Feed(manager, 5));
        Assert.False(Assert.Single(Feed(manager, 5)).IsAlertEndedNotification);
        Assert.True(Assert.Single(Feed(manager, 6)).IsAlertEndedNotification);
    }
}
