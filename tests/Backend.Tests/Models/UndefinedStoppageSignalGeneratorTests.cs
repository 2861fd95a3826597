/*
 * Drives the undefined stoppage generator with a replaced NwTimeService clock. A 30 s stock cycle
 * and a count are cached at the start, and the unchanged count is cached again at 20 s.
 * Evaluations at 29 s and 31 s then check that exactly one stop reading comes once the cycle
 * passes without a count change. The collection attribute keeps tests that swap the shared clock
 * from running in parallel.
 */
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.TimeService;
using Xunit;

namespace Backend.Tests.Models;

[Collection(nameof(NwTimeService))]
public class UndefinedStoppageSignalGeneratorTests
{
    [Fact]
    public void UnitWithoutCountChangeLongerThanCycle_GetsOneStopStartReading()
    {
        var start = DateTimeOffset.UtcNow;
        var clock = NwTimeService.Clock;
        try
        {
            // The clock returns a fixed value, so every time the generator reads is exactly the
            // one set here.
            NwTimeService.Clock = () => start;
            var generator = new UndefinedStoppageSignalGenerator();
            var cycle = new ReadingDefinitionExtraProps { SignalTypeEnum = NwSignalTypes.STOCK_CYCLE, StockCycleType = NwCycleTypes.Duration, StockCycleDurationType = NwCycleDurationTypes.Seconds };
            var counter = new ReadingDefinitionExtraProps { SignalTypeEnum = NwSignalTypes.COUNT };
            var countDef = Guid.NewGuid();
            generator.UpdateCache(TestReadings.Result(
                TestReadings.Numeric(Guid.NewGuid(), "cycle", 30, cycle),
                TestReadings.Numeric(countDef, "count", 1, counter)));

            // An unchanged count is no activity: the 30 s still run from the first reading.
            NwTimeService.Clock = () => start.AddSeconds(20);
            generator.UpdateCache(TestReadings.Result(TestReadings.Numeric(countDef, "count", 1, counter)));

            NwTimeService.Clock = () => start.AddSeconds(29);
            Assert.Empty(generator.EvaluateUndefinedStoppages());

            // 31 s after the last count change exceeds the 30 s cycle, while 29 s did not.
            NwTimeService.Clock = () => start.AddSeconds(31);
            var stop = Assert.Single(generator.EvaluateUndefinedStoppages());
            Assert.Equal(SignalConsts.UndefinedStoppageReadingDefId, stop.ReadingDefUid);
            Assert.Equal(NwSignalTypes.STOP, stop.ReadingDefExtraProps.SignalTypeEnum);
            Assert.Equal(1d, Assert.Single(stop.Values).Value);
            // A second evaluation returns nothing, so the same stoppage is reported only once.
            Assert.Empty(generator.EvaluateUndefinedStoppages());
        }
        finally
        {
            // Restoring the clock in finally keeps a failed assertion from leaving the fixed time
            // in place for other tests.
            NwTimeService.Clock = clock;
        }
    }
}
