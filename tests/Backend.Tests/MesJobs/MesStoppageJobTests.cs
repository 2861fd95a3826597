using Lorvilio.NightWatch.Models;
using Xunit;

namespace Backend.Tests.MesJobs;

// Stoppages and their slices, undefined stoppages after the cycle time, force-end at start.
public class MesStoppageJobTests
{
    [Fact]
    public async Task Stop_signals_and_a_silent_counter_give_stoppages_and_the_next_start_ends_the_open_one()
    {
        await using var line = new MesLineHost();
        var stop = line.ReadingDef("Stop");
        var undefined = SignalConsts.UndefinedStoppageReadingDefId;
        await line.StartAsync();

        await line.Until(db => db.StoppageSlices.Any(s => s.ReadingDefUid == stop && s.EndedOnUtc == null), () => line.Publish("Stop", 1));
        await line.Publish("Stop", 0);
        await line.Until(db => db.Stoppages.Any(s => s.ReadingDefUid == stop && s.EndedOnUtc != null)
                               && db.StoppageSlices.Any(s => s.ReadingDefUid == stop && s.EndedOnUtc != null && s.DurationMilliseconds > 0));

        // a 2 s cycle and a count that stops changing: an undefined stoppage, ended by the next count
        await line.Publish("Cycle", 2);
        await line.Publish("Count", 1);
        await line.Until(db => db.Stoppages.Any(s => s.ReadingDefUid == undefined));
        await line.Publish("Count", 2);
        await line.Until(db => db.Stoppages.Any(s => s.ReadingDefUid == undefined && s.EndedOnUtc != null));

        await line.Publish("Stop", 1);
        await line.Until(db => db.Stoppages.Count(s => s.ReadingDefUid == stop) == 2);
        await line.StopAsync();
        await line.StartAsync();

        await line.Until(db => db.Stoppages.All(s => s.EndedOnUtc != null));
    }
}
