/*
 * Passes three batches through one DataReadingChangeTracker and checks which values come out.
 * Speed and temp are marked ProcessOnChange and count is not.
 */
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Xunit;

namespace Backend.Tests.Models;

public class DataReadingChangeTrackerTests
{
    private static readonly Guid Speed = Guid.NewGuid(), Temp = Guid.NewGuid(), Count = Guid.NewGuid();

    /// <summary>
    /// Only speed and temp get ProcessOnChange; count gets default extra props.
    /// </summary>
    private static DataReadingResult Input(double speed, double temp, double count)
    {
        var onChange = new ReadingDefinitionExtraProps { ProcessOnChange = true };
        return TestReadings.Result(
            TestReadings.Numeric(Speed, "speed", speed, onChange),
            TestReadings.Numeric(Temp, "temp", temp, onChange),
            TestReadings.Numeric(Count, "count", count));
    }

    private static Dictionary<Guid, object> Values(DataReadingResult r)
        => r.Readings.SelectMany(x => x.Values).ToDictionary(v => v.Key.ReadingDefUid, v => v.Value);

    [Fact]
    public void Process_PassesChangedTrackedValues_AndUntrackedOnes()
    {
        using var tracker = new DataReadingChangeTracker();

        // The first batch passes all three values, as no earlier value is known.
        Assert.Equal(3, Values(tracker.Process(Input(5, 20, 1))).Count);

        // Speed repeats 5 and is dropped, temp changes from 20 to 21 and passes, and count is
        // untracked and passes regardless.
        var second = Values(tracker.Process(Input(5, 21, 1)));
        Assert.Equal(new[] { Temp, Count }.Order(), second.Keys.Order());
        Assert.Equal(21d, second[Temp]);

        // In the third batch speed and temp repeat and count changes from 1 to 2, so only count
        // remains.
        Assert.Equal([Count], Values(tracker.Process(Input(5, 21, 2))).Keys);

        // A reading whose definition has no extra props is passed on as untracked.
        var bare = TestReadings.Numeric(Count, "count", 3);
        bare.ReadingDefExtraProps = null;
        Assert.Equal(3d, Values(tracker.Process(TestReadings.Result(bare)))[Count]);
    }
}
