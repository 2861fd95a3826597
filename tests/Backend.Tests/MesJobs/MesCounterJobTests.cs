using Xunit;

namespace Backend.Tests.MesJobs;

// Counter slices on the cron, long-cycle counters, counter status; pulse counters and their reset.
public class MesCounterJobTests
{
    [Fact]
    public async Task Counters_get_their_status_cron_and_long_cycle_slices_and_pulses_add_up_until_reset()
    {
        await using var line = new MesLineHost();
        Guid count = line.ReadingDef("Count"), longCount = line.ReadingDef("LongCount"), pulse = line.ReadingDef("Pulse");
        await line.StartAsync();

        await line.Until(db => db.CounterStatuses.Any(s => s.ReadingDefUid == count && s.CurrentValue == 5), () => line.Publish("Count", 5));
        await line.Publish("LongCount", 3);
        await line.Publish("Pulse", 2);
        await line.Until(db => db.CounterStatuses.Any(s => s.ReadingDefUid == pulse && s.CurrentValue == 2));
        await line.Publish("Pulse", 3);

        await line.Until(db => db.CounterStatuses.Any(s => s.ReadingDefUid == pulse && s.CurrentValue == 5 && s.IsPulse));
        await line.Until(db => db.CounterSlices.Any(s => s.ReadingDefUid == longCount && s.TriggeredBy == "LCC" && s.Value == 3));
        // the cron's slice (no trigger) holds the count since the last one; the pulse slices hold the pulses between crons
        await line.Until(db => db.CounterSlices.Any(s => s.ReadingDefUid == count && s.TriggeredBy == null && s.CurrentValue == 5));
        await line.Until(db => db.CounterSlices.Where(s => s.ReadingDefUid == pulse).AsEnumerable().Sum(s => s.Value) == 5);

        await line.Publish("PulseReset", 1);
        await line.Until(db => db.CounterStatuses.Any(s => s.ReadingDefUid == pulse && s.CurrentValue == 0 && s.PrevValue == 5 && s.ResetOn != null));
    }
}
