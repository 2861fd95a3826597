/*
 * Drives the MES state services (counter slices, counter status, stoppages, alerts, work orders,
 * test production and system status) with readings, then checks the rows they leave in SQLite
 * through a new context from Db(). Each test instance builds its own service provider from
 * SqliteConfig, which also hands back the connection string, so the services and the direct reads
 * use the same database. The private constructor lets the counter-slice theory build a second
 * instance with either counter-slice state service, while the public one always picks the cached
 * service. Readings are placed at T0 plus minute or second offsets, and Dispose releases the
 * provider.
 */
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Backend.Tests.Mes.MesTestHost;

namespace Backend.Tests.Mes
{
    // MES state services writing and reading through the database stores on SQLite, built by
    // ConfigureCoreMes as the host builds them.
    public class MesDbStateServiceTests : IDisposable
    {
        /// <summary>
        /// Filled through SqliteConfig's out parameter, so that Db() opens contexts on the database
        /// the services write to.
        /// </summary>
        private readonly string _connectionString;
        private readonly ServiceProvider _sp;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test writes under a unit id of its
        /// own.
        /// </summary>
        private readonly Guid _unit = Guid.NewGuid();

        /// <summary>
        /// xUnit calls this parameterless constructor, which fixes the cached counter-slice service
        /// on.
        /// </summary>
        public MesDbStateServiceTests() : this(true) { }

        /// <summary>
        /// Called directly only by the counter-slice theory, which also needs the uncached path.
        /// </summary>
        private MesDbStateServiceTests(bool cachedCounterSlices)
        {
            var config = SqliteConfig(out _connectionString);
            // Set before Build so that the provider is composed with the chosen counter-slice
            // state service.
            config.CounterSlice.UseCachedStateService = cachedCounterSlices;
            _sp = Build(config);
        }

        /// <summary>
        /// Releases the provider built in the constructor; the theory's extra instance is disposed
        /// by its own using.
        /// </summary>
        public void Dispose() => _sp.Dispose();

        private T Get<T>() => _sp.GetRequiredService<T>();

        /// <summary>
        /// Each call returns a new context for the caller to dispose; it tracks no entities yet, so
        /// it reads what the services committed.
        /// </summary>
        private MesDbContext Db() => new(SupportedDatabases.Sqlite, _connectionString);

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task Counter_slices_hold_the_increase_since_the_last_slice_and_count_a_drop_as_a_reset(bool cached)
        {
            // This second instance has its own provider and its own _unit, so the readings below
            // use test._unit rather than this object's unit.
            using var test = new MesDbStateServiceTests(cached);
            var service = test.Get<ICounterSliceStateService>();
            var counter = Guid.NewGuid();

            // Readings of 100, 130 and 10 at 0, 5 and 10 minutes each get their own call: the
            // first slice keeps the full 100 with hint FSS, the next holds the increase 30, and
            // the drop to 10 is stored whole with hint WOC.
            foreach (var (value, minutes) in new[] { (100d, 0), (130d, 5), (10d, 10) })
                await service.SaveSlicesAsync(new() { Reading(test._unit, counter, NwSignalTypes.COUNT, value, T0.AddMinutes(minutes)) }, T0.AddMinutes(minutes), null, true);
            // Two readings of one call share the slice time; the second counts against the first.
            await service.SaveSlicesAsync(new() { Reading(test._unit, counter, NwSignalTypes.COUNT, 15d, T0.AddMinutes(15)),
                Reading(test._unit, counter, NwSignalTypes.COUNT, 25d, T0.AddMinutes(16)) }, T0.AddMinutes(16), null, true);

            using var db = test.Db();
            // ReceivedOn breaks the tie between the two readings that share the 16-minute slice
            // time.
            var slices = db.CounterSlices.ToList().OrderBy(x => x.SliceOn).ThenBy(x => x.ReceivedOn).Select(x => (x.Value, x.Hint));
            // The reading of 15 after the stored 10 gives 5, and 25 gives 10 against that 15 from
            // the same call.
            Assert.Equal(new (double, string)[] { (100, "FSS"), (30, null), (10, "WOC"), (5, null), (10, null) }, slices);
        }

        [Fact]
        public async Task Counter_status_sums_pulses_and_a_reset_moves_the_total_to_the_previous_value()
        {
            var service = Get<CounterStatusStateService>();
            var pulses = Guid.NewGuid();
            // Two pulse readings, 5 and then 3, one second apart; pulse readings add up, so the
            // total is 8 before the reset.
            await service.SaveAllAsync(new() { Reading(_unit, pulses, NwSignalTypes.PULSE_COUNT, 5d, T0) });
            await service.SaveAllAsync(new() { Reading(_unit, pulses, NwSignalTypes.PULSE_COUNT, 3d, T0.AddSeconds(1)) });

            // The reset reading has a new definition id of its own, so only ResetPulseCounterUids
            // in its extra props links it to the pulse counter.
            await service.ResetPulseCounters(new() { Reading(_unit, Guid.NewGuid(), NwSignalTypes.PULSE_COUNT_RESET, 1d, T0.AddSeconds(2), p => p.ResetPulseCounterUids = new() { pulses }) });

            var status = await Get<ICounterStatusDataStore>().GetAsync(new MesCounterStatusGetDto { TenantId = Tenant, InstanceId = Instance, UnitUid = _unit, ReadingDefUid = pulses, IsPulse = true });
            // After the reset the current total is 0, and PrevValue keeps the 8 that was summed
            // before it.
            Assert.Equal((0d, 8d), (status.CurrentValue, status.PrevValue));
            Assert.NotNull(status.ResetOn);
        }

        [Fact]
        public async Task Stoppage_end_closes_the_stoppage_and_its_slice()
        {
            var service = Get<StoppageStateService>();
            var stop = Guid.NewGuid();

            // A STOP reading with value 1 starts the stoppage; the same definition with value 0
            // two minutes later ends it.
            Assert.True(await service.ProcessStoppageStartAsync(Reading(_unit, stop, NwSignalTypes.STOP, 1d, T0)));
            Assert.True(await service.ProcessStoppageEndAsync(Reading(_unit, stop, NwSignalTypes.STOP, 0d, T0.AddMinutes(2))));

            using var db = Db();
            Assert.Equal(T0.AddMinutes(2), db.Stoppages.Single().EndedOnUtc);
            // T0 to T0 plus two minutes gives the single slice 120 000 ms.
            Assert.Equal(120_000, db.StoppageSlices.Single().DurationMilliseconds);
        }

        [Fact]
        public async Task A_unit_status_stoppage_marks_the_unit_off_until_it_ends()
        {
            var service = Get<StoppageStateService>();
            var status = Guid.NewGuid();

            await service.ProcessStoppageStartAsync(Reading(_unit, status, NwSignalTypes.STATUS, 1d, T0));
            await service.ProcessStoppageEndAsync(Reading(_unit, status, NwSignalTypes.STATUS, 0d, T0.AddMinutes(1)));
            // This STOP on another definition starts after the status stoppage has ended, so it is
            // expected with no TriggeredBy and with IsUnitOn true.
            await service.ProcessStoppageStartAsync(Reading(_unit, Guid.NewGuid(), NwSignalTypes.STOP, 1d, T0.AddMinutes(2)));

            using var db = Db();
            var stoppages = db.Stoppages.ToList().OrderBy(x => x.StartedOnUtc).Select(x => (x.TriggeredBy, x.IsUnitOn));
            Assert.Equal(new (string, bool?)[] { ("USS", false), (null, true) }, stoppages);
        }

        [Fact]
        public async Task A_planned_stoppage_longer_than_planned_is_split_into_a_planned_and_an_unplanned_slice()
        {
            var service = Get<StoppageStateService>();
            var stop = Guid.NewGuid();
            // Planned category with a 60 000 ms allowance; start and end both get it, so both
            // readings carry the same definition props.
            Action<ReadingDefinitionExtraProps> planned = p => { p.SignalCategory = "PLANNED"; p.StoppagePlannedDurationMilliseconds = 60_000; };

            await service.ProcessStoppageStartAsync(Reading(_unit, stop, NwSignalTypes.STOP, 1d, T0, planned));
            await service.ProcessStoppageEndAsync(Reading(_unit, stop, NwSignalTypes.STOP, 0d, T0.AddMinutes(3), planned));

            using var db = Db();
            var slices = db.StoppageSlices.ToList().OrderBy(x => x.StartedOnUtc).Select(x => (x.IsPlanned, x.DurationMilliseconds));
            // A three-minute stop against one planned minute: 60 000 ms planned, and the remaining
            // 120 000 ms unplanned.
            Assert.Equal(new (bool, double?)[] { (true, 60_000), (false, 120_000) }, slices);
        }

        [Fact]
        public async Task A_planned_stoppage_keeps_the_planned_time_it_used_before_a_higher_priority_stoppage()
        {
            var service = Get<StoppageStateService>();
            var (planned, urgent) = (Guid.NewGuid(), Guid.NewGuid());

            await service.ProcessStoppageStartAsync(Reading(_unit, planned, NwSignalTypes.STOP, 1d, T0,
                p => { p.SignalCategory = "PLANNED"; p.StoppagePlannedDurationMilliseconds = 60_000; p.SignalPriority = 1; }));
            // Priority 2 starts 30 s into the planned minute, so the first stoppage should record
            // 30 000 ms of its 60 000 ms as used.
            await service.ProcessStoppageStartAsync(Reading(_unit, urgent, NwSignalTypes.STOP, 1d, T0.AddSeconds(30),
                p => { p.SignalCategory = "PLANNED"; p.SignalPriority = 2; }));

            using var db = Db();
            Assert.Equal(30_000, db.Stoppages.Single(x => x.ReadingDefUid == planned).UsedPlannedDurationMilliseconds);
        }

        [Fact]
        public async Task A_stoppage_that_gets_its_slice_back_keeps_its_own_oee_exclusion()
        {
            var service = Get<StoppageStateService>();
            var (excluded, urgent) = (Guid.NewGuid(), Guid.NewGuid());

            // The priority-1 stoppage is excluded from OEE; a priority-2 stoppage takes over at
            // one minute and ends at two, and the first one then gets an open slice again.
            await service.ProcessStoppageStartAsync(Reading(_unit, excluded, NwSignalTypes.STOP, 1d, T0, p => { p.ExcludeFromOee = true; p.SignalPriority = 1; }));
            await service.ProcessStoppageStartAsync(Reading(_unit, urgent, NwSignalTypes.STOP, 1d, T0.AddMinutes(1), p => p.SignalPriority = 2));
            await service.ProcessStoppageEndAsync(Reading(_unit, urgent, NwSignalTypes.STOP, 0d, T0.AddMinutes(2), p => p.SignalPriority = 2));

            using var db = Db();
            // EndedOnUtc null picks the slice reopened after the urgent stoppage ended, and that
            // slice must carry the exclusion again.
            Assert.True(db.StoppageSlices.Single(x => x.ReadingDefUid == excluded && x.EndedOnUtc == null).ExcludeFromOee);
        }

        [Fact]
        public async Task A_configuration_with_two_units_stores_the_undefined_stoppage_definition_once_per_unit()
        {
            // Indexing with [0] needs the default config to hold a device group, device, unit
            // group and unit; the count check below shows one unit, and a second is added here.
            var config = new DataCollectorConfig { TenantId = Tenant, InstanceId = Instance };
            config.DeviceGroups[0].Devices![0].UnitGroups![0].Units.Add(new Unit { Name = "Second" });

            // Only the first save is asserted; the second save of the same config checks that
            // saving again adds no further undefined-stoppage rows.
            Assert.True(await Get<IDefinitionsDataStore>().SaveAsync(config));
            await Get<IDefinitionsDataStore>().SaveAsync(config);

            using var db = Db();
            // The undefined-stoppage definition rows must list exactly the stored unit uids, one
            // row for each unit and none twice.
            Assert.Equal(db.Units.Select(u => u.Uid).OrderBy(x => x).ToList(),
                db.ReadingDefinitions.Where(r => r.Uid == SignalConsts.UndefinedStoppageReadingDefId).Select(r => r.UnitUid).OrderBy(x => x).ToList());
            Assert.Equal(2, db.Units.Count());
        }

        [Fact]
        public async Task Start_up_force_ends_open_stoppages_at_the_last_heartbeat_and_records_the_offline_gap()
        {
            var systemStatus = Get<MesSystemStatusStateService>();
            await systemStatus.PerformStartAsync(Tenant, Instance);
            // HeartbeatAsync takes no time argument, so the stoppage start uses the current clock
            // rather than T0 to fall before the heartbeat.
            var now = DateTimeOffset.UtcNow;
            await Get<StoppageStateService>().ProcessStoppageStartAsync(Reading(_unit, Guid.NewGuid(), NwSignalTypes.STOP, 1d, now));
            await systemStatus.HeartbeatAsync(Tenant, Instance);
            // Kept to check that the second start does not move the heartbeat.
            var lastBeat = Db().SystemStatuses.Single().HeartbeatOnUtc;

            // The next start (as the coordinator's PreStart does it) records the offline gap from
            // the last heartbeat, then ends what was left open at that heartbeat.
            await systemStatus.PerformStartAsync(Tenant, Instance);
            // Called with null for the end time; the assertions below expect the stoppage to end
            // at the last heartbeat.
            await Get<StoppageStateService>().ForceEndAsync(Tenant, Instance, null);

            var heartbeat = await systemStatus.GetLastHeartbeatAsync(Tenant, Instance);
            // The second PerformStartAsync must leave the stored heartbeat as it was.
            Assert.Equal(lastBeat, heartbeat);

            using var db = Db();
            // Duration() drops the sign, so the end may differ from the heartbeat by up to 1 ms
            // either way.
            Assert.InRange((db.Stoppages.Single().EndedOnUtc - heartbeat).Value.Duration().TotalMilliseconds, 0, 1);
            Assert.NotNull(db.StoppageSlices.Single().EndedOnUtc);
            // Exactly one system status row records the offline gap.
            Assert.Single(db.SystemStatuses.Where(x => !x.IsOnline));
        }

        [Fact]
        public async Task Alert_signal_end_closes_the_alert_and_an_alert_array_value_is_recorded()
        {
            var service = Get<AlertStateService>();
            var signal = Guid.NewGuid();

            Assert.True(await service.ProcessAlertSignalStart(Reading(_unit, signal, NwSignalTypes.ALERT_SIGNAL, 1d, T0), true));
            Assert.True(await service.ProcessAlertSignalEnd(Reading(_unit, signal, NwSignalTypes.ALERT_SIGNAL, 0d, T0.AddSeconds(30)), true));
            // An ALERT_ARRAY reading carries a string value and records one alert with no
            // duration.
            Assert.True(await service.ProcessAlert(Reading(_unit, Guid.NewGuid(), NwSignalTypes.ALERT_ARRAY, "E42", T0), true));

            using var db = Db();
            var alerts = db.Alerts.ToList().OrderBy(x => x.IsArray).Select(x => (x.IsArray, x.DurationMilliseconds, x.Value));
            // Ordering by IsArray puts the signal alert first: it lasted 30 s and stores its end
            // value 0 as text.
            Assert.Equal(new (bool, double?, string)[] { (false, 30_000, "0"), (true, null, "E42") }, alerts);
        }

        [Fact]
        public async Task A_new_order_number_finishes_the_open_order_and_starts_the_next()
        {
            var service = Get<WorkOrderStateService>();
            var orderNo = Guid.NewGuid();
            var (started, finished) = (new List<string>(), new List<string>());
            service.Started += (_, o) => started.Add(o.OrderNo);
            service.Finished += (_, o) => finished.Add(o.OrderNo);

            // Repeating WO-1 at one minute raises no second Started; WO-2 at five minutes finishes
            // WO-1 after 300 000 ms and starts WO-2.
            await service.ProcessOrderSignal(Reading(_unit, orderNo, NwSignalTypes.WORK_ORDER_NO, "WO-1", T0), true, null);
            await service.ProcessOrderSignal(Reading(_unit, orderNo, NwSignalTypes.WORK_ORDER_NO, "WO-1", T0.AddMinutes(1)), true, null);
            await service.ProcessOrderSignal(Reading(_unit, orderNo, NwSignalTypes.WORK_ORDER_NO, "WO-2", T0.AddMinutes(5)), true, null);

            Assert.Equal(new[] { "WO-1", "WO-2" }, started);
            Assert.Equal(new[] { "WO-1" }, finished);
            using var db = Db();
            Assert.Equal(300_000, db.WorkOrders.Single(x => x.OrderNo == "WO-1").DurationMilliseconds);
        }

        [Fact]
        public async Task A_stock_order_takes_its_cycle_from_the_cycle_signal()
        {
            var service = Get<WorkOrderStateService>();
            var stockNo = Guid.NewGuid();
            // Links the cycle definition to the stock-number definition and sets a duration cycle
            // counted in seconds.
            Action<ReadingDefinitionExtraProps> cycle = p => { p.CycleStockReadingDefUid = stockNo; p.StockCycleType = NwCycleTypes.Duration; p.StockCycleDurationType = NwCycleDurationTypes.Seconds; };

            // The stock number arrives with a cycle reading of 30, and the later cycle reading of
            // 45 is expected to replace it.
            await service.ProcessOrderSignal(Reading(_unit, stockNo, NwSignalTypes.STOCK_NO, "ST-7", T0), true,
                Reading(_unit, Guid.NewGuid(), NwSignalTypes.STOCK_CYCLE, 30d, T0, cycle));
            await service.ProcessStockCycle(Reading(_unit, Guid.NewGuid(), NwSignalTypes.STOCK_CYCLE, 45d, T0.AddMinutes(1), cycle));

            var order = await Get<IWorkOrderDataStore>().GetAsync(new MesWorkOrderGetDto { TenantId = Tenant, InstanceId = Instance, UnitUid = _unit, ReadingDefUid = stockNo, OrderNo = "ST-7", IsStock = true });
            // The stored order has the cycle 45, is marked as stock and has the duration cycle
            // type stored as D.
            Assert.Equal((45d, "D", true), (order.StockCycle, order.StockCycleType, order.IsStock));
        }

        [Fact]
        public async Task Test_production_start_stores_the_numeric_signal_as_on_and_the_end_closes_the_period()
        {
            var service = Get<TestProductionStateService>();

            // Start and end both use the fixed test-production definition id, and the numeric
            // start value 1 is stored as true.
            await service.ProcessSignalStart(Reading(_unit, SignalConsts.TestProductionReadingDefId, NwSignalTypes.TEST_PROD, 1d, T0));
            await service.ProcessSignalEnd(Reading(_unit, SignalConsts.TestProductionReadingDefId, NwSignalTypes.TEST_PROD, 0d, T0.AddMinutes(4)));

            using var db = Db();
            var period = db.TestProductions.Single();
            // Four minutes from start to end gives 240 000 ms.
            Assert.Equal((true, 240_000d), (period.Value, period.DurationMilliseconds));
        }
    }
}
