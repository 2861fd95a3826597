/*
 * Runs the MesConsumer line through the program's start over a SQLite file, publishes JSON to the
 * tenant's consumer and work-order topics, and polls the MES database for the resulting rows. One
 * test covers a reading batch plus two work orders, one with stock and one without. The other
 * sends a single batch and waits for an undefined stoppage made by the consumer's timer.
 */
using System.Text.Json;
using Backend.Tests.Sinks;
using Lorvilio.Mes.Data;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Backend.Tests.MesJobs;

// The run MesConsumer (MES only, Consumer.Enabled with ConsumerType Mqtt) from the program's
// start: a reading batch and a (stock) work order published to the broker become MES rows.
public class MesConsumerJobTests
{
    [Fact]
    public async Task Readings_and_work_orders_published_to_the_broker_become_mes_rows()
    {
        await using var run = new MesLineHost("MesConsumer");
        var tenant = run.Tenant;   // the consumer's topics are per tenant
        // The command-line override points the store at the file run.Db gives, which the test
        // opens below.
        await run.StartAsync($"--Mes:DbDataStore:Databases:0:PlainTextConnectionString={run.Db("mes.db")}");

        var reading = new ReadingPayload("1.0.0") { TenantId = tenant, InstanceId = MesLineHost.Instance, UnitUid = MesLineHost.Unit, ReadingDefUid = MesLineHost.Count,
            ReadingDefExtraProps = new() { SignalTypeEnum = NwSignalTypes.COUNT }, Value = 7.0, ValueType = "Double", ReceivedOnUtc = DateTimeOffset.UtcNow };
        // With stock attached, the stored order is expected to take the stock number S-7 as its
        // OrderNo and be flagged IsStock.
        var order = new MesExternalWorkOrderPayload { Unit = new() { TenantId = tenant, InstanceId = MesLineHost.Instance, UnitUid = MesLineHost.Unit },
            Order = new() { ExternalId = "WO-1", OrderNo = "1001", StartedOnUtc = DateTimeOffset.UtcNow }, Stock = new() { StockNo = "S-7", StockExternalId = "ST-7" } };
        // Without stock, the order keeps its own OrderNo 1002 and is flagged IsWorkOrder.
        var plainOrder = new MesExternalWorkOrderPayload { Unit = order.Unit, Order = new() { ExternalId = "WO-2", OrderNo = "1002", StartedOnUtc = DateTimeOffset.UtcNow } };
        var json = JsonConstants.Default();

        using var mes = new MesDbContext(SupportedDatabases.Sqlite, run.Db("mes.db"));
        // All three rows are checked together, so the wait ends only once both publishes have been
        // handled.
        await SinkTestHost.Until(() => mes.CounterStatuses.AsNoTracking().Any(c => c.ReadingDefUid == MesLineHost.Count && c.CurrentValue == 7.0)
                                 && mes.WorkOrders.AsNoTracking().Any(w => w.ExternalId == "WO-1" && w.OrderNo == "S-7" && w.IsStock)
                                 && mes.WorkOrders.AsNoTracking().Any(w => w.ExternalId == "WO-2" && w.OrderNo == "1002" && w.IsWorkOrder),
            async () =>
            {
                await run.PublishTo($"trexmes/{tenant}/consumer", JsonSerializer.Serialize(new[] { reading }, json));
                await run.PublishTo($"nightwatch/{tenant}/workorder/transactions", JsonSerializer.Serialize(new[] { order, plainOrder }, json));
            });
    }
    // Undefined stoppages in the consumer deployment: a unit that goes silent after a cycle signal gets an
    // undefined stoppage from the consumer's own timer, with no further batch arriving.
    [Fact]
    public async Task A_silent_unit_gets_an_undefined_stoppage_from_the_consumer_timer()
    {
        await using var run = new MesLineHost("MesConsumer");
        var tenant = run.Tenant;
        // A one-second interval makes the consumer's timer run often enough during the wait.
        await run.StartAsync($"--Mes:DbDataStore:Databases:0:PlainTextConnectionString={run.Db("mes.db")}",
            "--Mes:Consumer:CheckConnectionIntervalInSeconds=1");

        ReadingPayload Reading(Guid def, ReadingDefinitionExtraProps props, double value) => new("1.0.0") { TenantId = tenant, InstanceId = MesLineHost.Instance,
            UnitUid = MesLineHost.Unit, ReadingDefUid = def, ReadingDefExtraProps = props, Value = value, ValueType = "Double", ReceivedOnUtc = DateTimeOffset.UtcNow };
        // A stock cycle of 2 seconds for the unit, sent with one count reading. After that, no
        // further readings arrive.
        var cycle = Reading(Guid.NewGuid(), new() { SignalTypeEnum = NwSignalTypes.STOCK_CYCLE, StockCycleType = NwCycleTypes.Duration,
            StockCycleDurationType = NwCycleDurationTypes.Seconds }, 2);
        var batch = JsonSerializer.Serialize(new[] { cycle, Reading(MesLineHost.Count, new() { SignalTypeEnum = NwSignalTypes.COUNT }, 1) }, JsonConstants.Default());

        using var mes = new MesDbContext(SupportedDatabases.Sqlite, run.Db("mes.db"));
        var published = false;
        // The batch is sent once, and only after a system status row shows the consumer has
        // started. The flag stops later polls from sending it again, because more readings would
        // keep the unit from going silent.
        await SinkTestHost.Until(() => mes.Stoppages.AsNoTracking().Any(x => x.ReadingDefUid == SignalConsts.UndefinedStoppageReadingDefId),
            async () => { if (!published && mes.SystemStatuses.AsNoTracking().Any()) { published = true; await run.PublishTo($"trexmes/{tenant}/consumer", batch); } });
    }
}
