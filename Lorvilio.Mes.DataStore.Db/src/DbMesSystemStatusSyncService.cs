/*
 * Upserts and deletes rows in the MES database from incoming state-sync DTOs. SyncAsync routes
 * each DTO by its runtime type to a typed Update method. Each Update method looks up a row by the
 * DTO's RemoteId together with scoping columns, adds a new row with a generated Id if none
 * matches, and copies the DTO onto the row with the shared mapper. It then saves and returns the
 * row's Id. Every call opens and disposes its own MesDbContext, so calls share only the
 * configuration, the mapper and the Guid generator.
 */
namespace Lorvilio.Mes.DataStore.Db;

using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Entities.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Dto.Definitions;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.Mes.Model.Dto.SystemStatus;
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.TimeService;

public class DbMesSystemStatusSyncService : IMesStateSyncService
{
    /// <summary>
    /// Supplies the provider and connection string used to open a fresh context in every public
    /// method.
    /// </summary>
    private readonly MesDbConfig _dbConfig;

    private readonly IMapper _mapper;

    /// <summary>
    /// Created for the configured database provider; it supplies the Id of every row this class
    /// inserts.
    /// </summary>
    private readonly GuidGenerator _guidGen;

    public DbMesSystemStatusSyncService(MesDbConfig config)
    {
        _dbConfig = config;
        // Mapping rules come from the shared mapper instance, so what Map copies onto an entity is
        // decided there and not in this class.
        _mapper = MapperProvider.Instance.Mapper;
        _guidGen = GuidGenerator.CreateGenerator(config.Provider);
    }

    /// <summary>
    /// Copies source members onto the existing dest instance and returns it, so a tracked entity is
    /// updated in place rather than replaced.
    /// </summary>
    private TDest Map<TSource, TDest>(TSource source, TDest dest)
    {
        return _mapper.Map(source, dest);
    }

    /// <summary>
    /// Used only by DeleteAsync to turn the DTO type argument into the entity type for FindAsync.
    /// It lists the same eleven DTO types that SyncAsync dispatches on.
    /// </summary>
    private static Dictionary<Type, Type> _dtoEntityTypeMap = new()
    {
        { typeof(MesAlertSyncStateDto), typeof(MesAlertEntity) },
        { typeof(MesCounterSliceSyncStateDto), typeof(MesCounterSliceEntity) },
        { typeof(MesCounterStatusSyncStateDto), typeof(MesCounterStatusEntity) },
        { typeof(MesStoppageSyncStateDto), typeof(MesStoppageEntity) },
        { typeof(MesStoppageSliceSyncStateDto), typeof(MesStoppageSliceEntity) },
        { typeof(MesWorkOrderSyncStateDto), typeof(MesWorkOrderEntity) },
        { typeof(MesTestProductionSyncStateDto), typeof(MesTestProductionEntity) },
        { typeof(MesSystemStatusSyncStateDto), typeof(MesSystemStatusEntity) },
        { typeof(MesDeviceStateSyncDto), typeof(MesDeviceEntity) },
        { typeof(MesUnitStateSyncDto), typeof(MesUnitEntity) },
        { typeof(MesReadingDefStateSyncDto), typeof(MesReadingDefEntity) },
    };

    public async Task<Guid> SyncAsync<TDto>(
        TDto input,
        CancellationToken cancellationToken = default
    )
        where TDto : IStateSyncDtoBase
    {
        // Matches on the runtime type of input rather than on TDto, so a DTO passed through a base
        // or interface type still reaches its Update method. Any other type throws
        // NotImplementedException.
        return input switch
        {
            MesAlertSyncStateDto x => await UpdateAlertAsync(x, cancellationToken),
            MesCounterSliceSyncStateDto x => await UpdateCounterSliceAsync(x, cancellationToken),
            MesCounterStatusSyncStateDto x => await UpdateCounterStatusAsync(x, cancellationToken),
            MesStoppageSyncStateDto x => await UpdateStoppageAsync(x, cancellationToken),
            MesStoppageSliceSyncStateDto x => await UpdateStoppageSliceAsync(x, cancellationToken),
            MesWorkOrderSyncStateDto x => await UpdateWorkOrderAsync(x, cancellationToken),
            MesTestProductionSyncStateDto x => await UpdateTestProductionAsync(x, cancellationToken),
            MesSystemStatusSyncStateDto x => await UpdateSystemStatusAsync(x, cancellationToken),
            MesDeviceStateSyncDto x => await UpdateDeviceAsync(x, cancellationToken),
            MesUnitStateSyncDto x => await UpdateUnitAsync(x, cancellationToken),
            MesReadingDefStateSyncDto x => await UpdateReadingDefAsync(x, cancellationToken),
            _ => throw new NotImplementedException(),
        };
    }

    /// <summary>
    /// Deletes by primary key only; no tenant or instance check is made here.
    /// </summary>
    public async Task<bool> DeleteAsync<TDto>(
        Guid remoteId,
        CancellationToken cancellationToken = default
    )
        where TDto : class, IStateSyncDtoBase
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        // A TDto not listed in _dtoEntityTypeMap makes the indexer throw KeyNotFoundException
        // before any database access. FindAsync looks the key up for the mapped entity type, and
        // remoteId is its single key value.
        var entity = await db.FindAsync(
            _dtoEntityTypeMap[typeof(TDto)],
            new object[] { remoteId },
            cancellationToken
        );
        // A missing row is reported as false rather than thrown, so deleting twice returns true
        // and then false.
        if (entity is null)
        {
            return false;
        }
        db.Remove(entity);
        await db.SaveChangesAsync(cancellationToken);
        return true;
    }

    public async Task<Guid> UpdateAlertAsync(
        MesAlertSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        // The row must match RemoteId and all four scoping columns. For example, if a row with Id
        // A exists but its UnitUid differs from the DTO's, nothing matches and a second row with a
        // new Id is inserted.
        var entity = await db
            .Alerts.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.ReadingDefUid == input.ReadingDefUid)
            .FirstOrDefaultAsync(cancellationToken);
        // On a miss, RemoteId is not reused; the new row gets a freshly generated Id, which the
        // caller gets back from this method.
        if (entity is null)
        {
            entity = new MesAlertEntity() { Id = _guidGen.Create() };
            db.Alerts.Add(entity);
        }
        // Map runs for both found and new rows, so an existing row is overwritten with the DTO's
        // current values. SaveChangesAsync then issues an update or an insert.
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        // Returning the stored Id lets a later sync of the same DTO find this row when that value
        // is sent as RemoteId.
        return entity.Id;
    }

    /// <summary>
    /// Same lookup-or-insert flow as UpdateAlertAsync, keyed on RemoteId, tenant, instance, unit
    /// and reading definition.
    /// </summary>
    public async Task<Guid> UpdateCounterSliceAsync(
        MesCounterSliceSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .CounterSlices.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.ReadingDefUid == input.ReadingDefUid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesCounterSliceEntity() { Id = _guidGen.Create() };
            db.CounterSlices.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    public async Task<Guid> UpdateCounterStatusAsync(
        MesCounterStatusSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        // Index takes part in the match. Two nulls match, and equal values match. A row with Index
        // 3 matches input 3, but a row with null does not match input 3, and that case inserts a
        // new row.
        var entity = await db
            .CounterStatuses.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.ReadingDefUid == input.ReadingDefUid)
            .Where(x => x.Index == null && input.Index == null || x.Index == input.Index)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesCounterStatusEntity() { Id = _guidGen.Create() };
            db.CounterStatuses.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Matches on RemoteId, tenant and instance only, with no unit or reading-definition columns.
    /// </summary>
    public async Task<Guid> UpdateSystemStatusAsync(
        MesSystemStatusSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .SystemStatuses.Where(x => x.Id == input.RemoteId) // also check unique columns
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesSystemStatusEntity() { Id = _guidGen.Create() };
            db.SystemStatuses.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Same flow as UpdateAlertAsync, applied to stoppages with the same five match columns.
    /// </summary>
    public async Task<Guid> UpdateStoppageAsync(
        MesStoppageSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .Stoppages.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.ReadingDefUid == input.ReadingDefUid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesStoppageEntity() { Id = _guidGen.Create() };
            db.Stoppages.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Same flow for stoppage slices, matched on RemoteId, tenant, instance, unit and reading
    /// definition.
    /// </summary>
    public async Task<Guid> UpdateStoppageSliceAsync(
        MesStoppageSliceSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .StoppageSlices.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.ReadingDefUid == input.ReadingDefUid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesStoppageSliceEntity() { Id = _guidGen.Create() };
            db.StoppageSlices.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Matches on unit but not on reading definition, unlike the alert, counter, stoppage and
    /// work-order methods.
    /// </summary>
    public async Task<Guid> UpdateTestProductionAsync(
        MesTestProductionSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .TestProductions.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesTestProductionEntity() { Id = _guidGen.Create() };
            db.TestProductions.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Same five-column match and lookup-or-insert flow as UpdateAlertAsync, applied to work
    /// orders.
    /// </summary>
    public async Task<Guid> UpdateWorkOrderAsync(
        MesWorkOrderSyncStateDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .WorkOrders.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.ReadingDefUid == input.ReadingDefUid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            entity = new MesWorkOrderEntity() { Id = _guidGen.Create() };
            db.WorkOrders.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Devices are matched by their own Uid rather than by a UnitUid or ReadingDefUid.
    /// </summary>
    public async Task<Guid> UpdateDeviceAsync(
        MesDeviceStateSyncDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .Devices.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.Uid == input.Uid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            // Timestamp is set only when the row is created. It is set before Map, so an existing
            // row keeps its stored value unless the mapping writes that member.
            entity = new MesDeviceEntity()
            {
                Id = _guidGen.Create(),
                Timestamp = NwTimeService.UtcNow,
            };
            db.Devices.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Units are matched by the owning DeviceUid plus their own Uid. A unit with the same Uid under
    /// another device does not match.
    /// </summary>
    public async Task<Guid> UpdateUnitAsync(
        MesUnitStateSyncDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .Units.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.DeviceUid == input.DeviceUid)
            .Where(x => x.Uid == input.Uid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            // Creation-time Timestamp, set the same way and in the same order as in
            // UpdateDeviceAsync.
            entity = new MesUnitEntity()
            {
                Id = _guidGen.Create(),
                Timestamp = NwTimeService.UtcNow,
            };
            db.Units.Add(entity);
        }
        Map(input, entity);
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }

    /// <summary>
    /// Reading definitions need the most match columns: tenant, instance, unit, device and their
    /// own Uid, besides RemoteId.
    /// </summary>
    public async Task<Guid> UpdateReadingDefAsync(
        MesReadingDefStateSyncDto input,
        CancellationToken cancellationToken = default
    )
    {
        await using var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        var entity = await db
            .ReadingDefinitions.Where(x => x.Id == input.RemoteId)
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.DeviceUid == input.DeviceUid)
            .Where(x => x.Uid == input.Uid)
            .FirstOrDefaultAsync(cancellationToken);
        if (entity is null)
        {
            // Timestamp is set only on insert and before Map, as in UpdateDeviceAsync and
            // UpdateUnitAsync.
            entity = new MesReadingDefEntity()
            {
                Id = _guidGen.Create(),
                Timestamp = NwTimeService.UtcNow,
            };
            db.ReadingDefinitions.Add(entity);
        }
        Map(input, entity);
        // If cancellation fires before this save, nothing is written, because the context holding
        // the pending changes is disposed when the method exits.
        await db.SaveChangesAsync(cancellationToken);
        return entity.Id;
    }
}
