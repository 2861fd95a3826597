/*
 * Drives one MES line through MQTT readings and checks the MES store after each step. An alert
 * opens on 1 and closes on 0, and a second work order ends the first. A stock reading with a cycle
 * becomes a stock order, and test production opens and then closes. Last, a work-order batch on
 * the database sink's transaction topic arrives as a stock order while test production is open
 * again. Each check polls the SQLite tables through MesLineHost.Until, so the steps are kept in
 * order by waiting on their results.
 */
using Xunit;

namespace Backend.Tests.MesJobs;

// MES alerts; work orders from signals and external work orders; test production.
public class MesOrderJobTests
{
    [Fact]
    public async Task Alert_order_and_test_production_signals_and_an_external_work_order_reach_the_mes_store()
    {
        await using var line = new MesLineHost();
        Guid alert = line.ReadingDef("Alert"), workOrder = line.ReadingDef("WorkOrder");
        await line.StartAsync();

        // The publish is repeated until the open alert appears, because the first messages may
        // arrive before the collector subscribes; every later publish is sent once.
        await line.Until(db => db.Alerts.Any(a => a.ReadingDefUid == alert && a.EndedOnUtc == null), () => line.Publish("Alert", 1));
        await line.Publish("Alert", 0);
        await line.Until(db => db.Alerts.Any(a => a.ReadingDefUid == alert && a.EndedOnUtc != null));

        await line.Publish("WorkOrder", "WO-1");
        await line.Until(db => db.WorkOrders.Any(w => w.OrderNo == "WO-1" && w.IsWorkOrder && w.EndedOnUtc == null));
        // WO-2 follows WO-1 on the same reading definition; the check below expects WO-1 ended,
        // WO-2 open, and the 30 from Cycle stored as the stock cycle of S-1.
        await line.Publish("WorkOrder", "WO-2");
        await line.Publish("Cycle", 30);
        await line.Publish("Stock", "S-1");
        await line.Until(db => db.WorkOrders.Any(w => w.OrderNo == "WO-1" && w.EndedOnUtc != null)
                               && db.WorkOrders.Any(w => w.ReadingDefUid == workOrder && w.OrderNo == "WO-2" && w.EndedOnUtc == null)
                               && db.WorkOrders.Any(w => w.OrderNo == "S-1" && w.IsStock && w.StockCycle == 30));

        await line.Publish("TestProd", 1);
        await line.Until(db => db.TestProductions.Any(t => t.EndedOnUtc == null));
        await line.Publish("TestProd", 0);
        // Both parts are needed: an ended row must exist and none may still be open, so a second
        // row left open fails the check.
        await line.Until(db => db.TestProductions.Any(t => t.EndedOnUtc != null) && !db.TestProductions.Any(t => t.EndedOnUtc == null));

        // an external work order (the database sink's MQTT subscriber), in test production
        var batch = $$"""
            [{ "unit": { "tenantId": "{{line.Tenant}}", "instanceId": "{{MesLineHost.Instance}}", "deviceUid": "{{line.Device}}", "unitUid": "{{MesLineHost.Unit}}" },
               "order": { "externalId": "EXT-1", "orderNo": "9001", "startedOnUtc": "2024-05-01T10:00:00Z" },
               "stock": { "stockNo": "ST-9", "stockExternalId": "STX-9" },
               "stockCycle": { "duration": 30, "type": "Duration", "durationType": "Seconds" }, "isTestProduction": true }]
            """;
        // Test production was closed above, so the batch's isTestProduction flag must open it
        // again; the check expects the stock number, not the order number, as OrderNo.
        await line.Until(db => db.WorkOrders.Any(w => w.ExternalId == "EXT-1" && w.OrderNo == "ST-9" && w.StockCycle == 30)
                               && db.TestProductions.Any(t => t.EndedOnUtc == null),
            () => line.PublishTo($"nightwatch/{line.Tenant}/workorder/transactions", batch));
    }
}
