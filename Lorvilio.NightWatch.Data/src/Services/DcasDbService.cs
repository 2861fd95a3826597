/*
 * Turns pairs of energy readings into DcasEnergy rows and writes them in one batch through a
 * DcasDbContext opened from the sink config's connection string. Unit and device ids are parsed
 * into workstation and company numbers, and pairs whose ids are not numeric are logged at debug
 * level and skipped. When a reading has no previous value, the quantity is the difference from the
 * most recent stored total for the same company and workstation.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Lorvilio.NightWatch.Data.DcasEntities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Data.Services;

public class DcasDbService
{
    private readonly DcasEnergySinkConfig _sinkConfig;
    private readonly ILogger _log;

    public DcasDbService(ILogger log, DcasEnergySinkConfig sinkConfig)
    {
        _sinkConfig = sinkConfig;
        _log = log;
    }

    public async Task<bool> SaveEnergyValue(List<DcasEnergyValuePair> values)
    {
        // The context lives only for this call. All added rows are written by the single
        // SaveChangesAsync at the end.
        using var db = new DcasDbContext(_sinkConfig.ConnectionString);

        foreach (var pair in values)
        {
            var current = pair.Current;
            var prev = pair.Prev;
            var keyP = current.Key;

            if (!short.TryParse(keyP.UnitExternalId, out var workstationId))
            {
                _log?.LogDebug(
                    $"Can not save dcas energy value. UnitExternalId (maps to PWORKSTATIONID)" +
                    $"is not an integer value. Reading Key={keyP}");
                continue;
            }

            if (!int.TryParse(keyP.DeviceExternalId, out var companyId))
            {
                _log?.LogDebug(
                    $"Can not save dcas energy value. DeviceExternalId (maps to COMPANYID) " +
                    $"is not an integer value. Reading Key={keyP}");
                continue;
            }

            double? dcasEnergyQty = null;

            // With no previous reading, the stored total is subtracted from the current one. For
            // example, 1250 minus a stored 1200 gives 50.
            if (prev == null)
            {
                var lastValue = await GetLatestTotalEnergyFor(db, current);
                var v = current.EnergyValue;
                var p = lastValue;

                dcasEnergyQty = v - p;
            }
            else
            {
                var energyDiff = pair.EnergyDiffValue;
                dcasEnergyQty = energyDiff == null ? null : energyDiff.Value;
            }

            // A negative quantity is stored as null, so 1100 after a stored 1200 records no
            // quantity. Energy mode 0 stays 0, any other value becomes 1, and null stays null.
            var energyEntry = new DcasEnergy
            {
                INSERTDATE = DateTime.Now,
                ENERGYREADON = current.ReceivedOnLocal.DateTime,
                PWORKSTATIONID = workstationId,
                COMPANYID = companyId,
                ENERGYQTY_TOTAL = current.EnergyValue,
                ENERGYQTY = dcasEnergyQty < 0 ? null : dcasEnergyQty,
                ENERGYMODE = current.EnergyModeValue == null ? null : (byte?)(current.EnergyModeValue == 0 ? 0 : 1)
            };

            db.EnergyEntries.Add(energyEntry);
        }

        // Returns false when nothing was written, including for an empty list or when every pair
        // was skipped.
        var count = await db.SaveChangesAsync();
        return count > 0;
    }

    /// <summary>
    /// Returns null if the value is null or either id is not numeric.
    /// </summary>
    private async Task<double?> GetLatestTotalEnergyFor(DcasDbContext _db, DcasEnergyValue value)
    {
        if (value == null)
        {
            return null;
        }

        var k = value.Key;

        short workstationId;
        if (!short.TryParse(k.UnitExternalId, out workstationId))
        {
            return null;
        }

        int companyId;
        if (!int.TryParse(k.DeviceExternalId, out companyId))
        {
            return null;
        }

        // The row with the highest TransactionID counts as the latest. The query reads the
        // database, so rows added but not yet saved in this batch are not seen.
        var lastValue = await _db.EnergyEntries
            .OrderByDescending(x => x.TransactionID)
            .Where(x => x.COMPANYID == companyId &&
                        x.PWORKSTATIONID == workstationId)
            .Select(x => x.ENERGYQTY_TOTAL)
            .FirstOrDefaultAsync();

        return lastValue;
    }
}
