using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Data.DcasEntities;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Backend.Tests.Sinks;

public class DcasEnergySinkTests
{
    /// <summary>
    /// Energy totals go to DCAS_ENERGY under the unit's (workstation) and device's (company)
    /// external ids; a later total also stores the consumption since the one before.
    /// </summary>
    [Fact]
    public async Task EnergyTotals_AreStoredWithTheirDelta()
    {
        var cs = $"Data Source={Path.Combine(Path.GetTempPath(), $"dcas_{Guid.NewGuid():N}.db")}";
        await using var db = new DcasDbContext(cs);
        await db.Database.EnsureCreatedAsync(); // the DCAS database belongs to DCAS, not to the sink
        using var host = new SinkTestHost($$"""
            "DcasEnergySinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "energy", "ConnectionStringEnc": "{{EncryiptionUtils.EncryptString(cs)}}",
              "EnergyReadingName": "energy", "EnergyModeReadingName": "mode" } ]
            """);

        host.PublishReadings(("energy", 100), ("mode", 2));
        host.PublishReadings(("energy", 130), ("mode", 0));
        await SinkTestHost.Until(() => db.EnergyEntries.Count() == 2);

        var rows = await db.EnergyEntries.OrderBy(x => x.TransactionID).ToListAsync();
        Assert.Equal(((short)3, 7, 100d, (double?)null, (byte?)1), (rows[0].PWORKSTATIONID, rows[0].COMPANYID, rows[0].ENERGYQTY_TOTAL.Value, rows[0].ENERGYQTY, rows[0].ENERGYMODE));
        Assert.Equal((130d, (double?)30, (byte?)0), (rows[1].ENERGYQTY_TOTAL.Value, rows[1].ENERGYQTY, rows[1].ENERGYMODE));
        await db.Database.EnsureDeletedAsync();
    }
}
