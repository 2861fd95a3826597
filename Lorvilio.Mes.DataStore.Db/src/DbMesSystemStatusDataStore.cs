/*
 * Tracks uptime for each tenant and instance as a chain of status rows. A start opens an online
 * row, and heartbeats stamp the newest open online row. The next start closes that row at its last
 * heartbeat and inserts an offline row covering the gap up to now. Each method opens its own
 * context through CreateDb and commits with one SaveChangesAsync, so calls share no state beyond
 * the database. The last-heartbeat query reads back the start of the newest offline row, which is
 * the heartbeat time a start used to close the prior session.
 */
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.DataStore.Db;

public class DbMesSystemStatusDataStore : IMesSystemStatusDataStore
{
    private readonly MesDbConfig _dbConfig;
    private readonly IMapper _mapper;
    private readonly GuidGenerator _guidGen;

    public DbMesSystemStatusDataStore( MesDbConfig dbConfig )
    {
        _dbConfig = dbConfig;
        _mapper = MapperProvider.Instance.Mapper;
        _guidGen = GuidGenerator.CreateGenerator( dbConfig.Provider );
    }

    private TDest Map<TDest>( object source ) => _mapper.Map<TDest>( source );

    private MesDbContext CreateDb() =>
        new( _dbConfig.Provider, _dbConfig.ConnectionString );

    public async Task PerformStartAsync( System.Guid tenantId, System.Guid instanceId )
    {
        var now = NwTimeService.UtcNow;
        await using var db = CreateDb();

        // Close any existing open record for this instance (cross-session offline detection)
        var existing = await db.SystemStatuses
            .Where( x => x.TenantId == tenantId && x.InstanceId == instanceId && x.IsOnline && x.EndedOnUtc == null )
            .OrderByDescending( x => x.StartedOnUtc )
            .FirstOrDefaultAsync();

        // When an earlier online row is still open, the earlier session ended without closing it,
        // and the time between its last heartbeat and now is counted as offline.
        if( existing != null )
        {
            // Close old record and create a new one
            var endedAt = existing.HeartbeatOnUtc;
            // Without a heartbeat there is no end time to use, so the old row stays open; the row
            // added below starts at now and sorts first by StartedOnUtc in later lookups.
            if( endedAt.HasValue )
            {
                existing.EndedOnUtc = existing.HeartbeatOnUtc;
                existing.Sync = true;
                existing.Purge = true;
                existing.Remove = false;
                // Duration is null when the heartbeat lies after now; for example, started 08:00
                // and heartbeat 09:30 give 5,400,000 ms.
                existing.DurationMilliseconds = existing.EndedOnUtc.Value > now
                    ? null
                    : ( existing.EndedOnUtc.Value - existing.StartedOnUtc ).TotalMilliseconds;

                // The offline row spans the silent gap: heartbeat 09:30 and now 10:00 give a row
                // from 09:30 to 10:00 lasting 1,800,000 ms, again null if the heartbeat is later
                // than now.
                var nextOnline = new MesSystemStatusEntity
                {
                    Id = _guidGen.Create(),
                    TenantId = existing.TenantId,
                    InstanceId = existing.InstanceId,
                    StartedOnUtc = existing.HeartbeatOnUtc!.Value,
                    EndedOnUtc = now,
                    DurationMilliseconds = existing.HeartbeatOnUtc.Value > now
                        ? null
                        : ( now - existing.HeartbeatOnUtc.Value ).TotalMilliseconds,
                    IsOnline = false,
                    IsPlanned = false,
                    HeartbeatOnUtc = null,
                    Sync = true,
                    Purge = true,
                };
                db.SystemStatuses.Add( nextOnline );
            }
        }

        var statusEntity = new MesSystemStatusEntity
        {
            Id = _guidGen.Create(),
            TenantId = tenantId,
            InstanceId = instanceId,
            StartedOnUtc = now,
            HeartbeatOnUtc = now,
            IsOnline = true,
            IsPlanned = null,
            Sync = true,
            Purge = false,
        };
        db.SystemStatuses.Add( statusEntity );
        // One save commits the closed row, the offline gap row and the new online row together.
        await db.SaveChangesAsync();
    }

    public async Task HeartbeatAsync( System.Guid tenantId, System.Guid instanceId )
    {
        var now = NwTimeService.UtcNow;
        await using var db = CreateDb();

        var inner = await db.SystemStatuses
            .Where( x => x.TenantId == tenantId && x.InstanceId == instanceId && x.IsOnline && x.EndedOnUtc == null )
            .OrderByDescending( x => x.StartedOnUtc )
            .FirstOrDefaultAsync();

        // If no open online row exists, for example when no start was recorded, the heartbeat
        // opens a new online row itself rather than being lost.
        if( inner != null )
        {
            inner.HeartbeatOnUtc = now;
            inner.IsOnline = true;
            inner.IsPlanned = null;
            inner.Sync = true;
            inner.Purge = false;
        }
        else
        {
            inner = new MesSystemStatusEntity
            {
                Id = _guidGen.Create(),
                TenantId = tenantId,
                InstanceId = instanceId,
                StartedOnUtc = now,
                HeartbeatOnUtc = now,
                IsOnline = true,
                IsPlanned = null,
                Sync = true,
                Purge = false,
            };
            db.SystemStatuses.Add( inner );
        }
        await db.SaveChangesAsync();
    }

    public async Task<System.DateTimeOffset?> GetLastHeartbeatAsync( System.Guid tenantId, System.Guid instanceId )
    {
        await using var db = CreateDb();
        var entity = await db.SystemStatuses
            .Where( x => x.TenantId == tenantId && x.InstanceId == instanceId && !x.IsOnline )
            .OrderByDescending( x => x.StartedOnUtc )
            .FirstOrDefaultAsync();
        // Null when the instance has never been closed by a start, since only PerformStartAsync
        // writes offline rows.
        return entity?.StartedOnUtc;
    }
}
