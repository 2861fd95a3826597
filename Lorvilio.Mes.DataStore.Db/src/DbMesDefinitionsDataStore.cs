/*
 * Writes device, unit and reading-definition rows to the MES database from three sources: a device
 * model hierarchy, a data-reading payload and a data collector configuration. Each public
 * SaveAsync opens its own MesDbContext and transaction. It upserts rows by looking each one up by
 * its key fields and creating it with a generated Id when absent, then commits; on any exception
 * it logs, rolls back and returns false. The hierarchy and payload paths run through shared
 * private helpers that skip items already in the shared MesDefinitionsCache and call
 * SaveChangesAsync after each step inside the transaction. Only the payload path updates that
 * cache, after commit, and the configuration path walks the whole tree and saves once at the end.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Entities.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Mes;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.DataStore.Db;

public class DbMesDefinitionsDataStore : IDefinitionsDataStore
{
    private readonly MesDbConfig _dbConfig;
    /// <summary>
    /// Shared record of definitions already stored. The helpers skip any device, unit or reading
    /// definition it contains without querying the database, and the payload overload adds to it
    /// after a commit.
    /// </summary>
    private readonly MesDefinitionsCache _cache;
    private readonly ILogger _log;
    private readonly IMapper _mapper;
    /// <summary>
    /// Makes the primary keys of new rows on the client, chosen per database provider in the
    /// constructor, so every new entity has its Id before SaveChangesAsync runs.
    /// </summary>
    private readonly GuidGenerator _guidGen;

    public DbMesDefinitionsDataStore(MesDbConfig dbConfig, MesDefinitionsCache cache, ILogger<DbMesDefinitionsDataStore> log)
    {
        this._dbConfig = dbConfig;
        this._cache = cache;
        this._log = log;
        // Taken from the process-wide MapperProvider instance rather than injected.
        this._mapper = MapperProvider.Instance.Mapper;
        this._guidGen = GuidGenerator.CreateGenerator(dbConfig.Provider);
    }

    /// <summary>
    /// Saves the device, then all its units, then each unit's reading definitions, in one
    /// transaction. The helpers' bool results are not checked, so true means only that no exception
    /// was thrown, even if every item was cached and nothing was written. Nothing is added to the
    /// cache here. NotNullWhen(true) lets callers treat model as non-null after a true result.
    /// </summary>
    public async Task<bool> SaveAsync([NotNullWhen(true)] MesDeviceModelHierarchy? model)
    {
        if (model is null)
        {
            return false;
        }

        await using var db = new MesDbContext(this._dbConfig.Provider, this._dbConfig.ConnectionString);
        // The helpers each call SaveChangesAsync on this context, so their writes join this one
        // transaction and the rollback below undoes them all together.
        await using var tx = await db.Database.BeginTransactionAsync();

        try
        {
            var ret = await this._SaveDeviceAsync(db, model);
            ret = await this._SaveUnitsAsync(db, model.Units);
            // Reading definitions are saved per unit, so a hierarchy with 3 units makes 3 more
            // SaveChangesAsync calls after the single one for the units.
            foreach (var unit in model.Units)
            {
                _ = await this._SaveReadingDefinitionsAsync(db, unit.ReadingDefs);
            }
            await tx.CommitAsync();
            return true;
        }
        catch (Exception exc)
        {
            this._log.LogError(exc, $"{nameof(DbMesDefinitionsDataStore)}: Failed to save definitions from device model hierarchy to Core MES database");
            await tx.RollbackAsync();
            return false;
        }
    }

    /// <summary>
    /// Same flow as the hierarchy overload, but the device, units and definitions are first built
    /// from the payload by the factories below.
    /// </summary>
    public async Task<bool> SaveAsync(DataReadingResult? payload)
    {
        if (payload == null)
        {
            return false;
        }

        await using var db = new MesDbContext(this._dbConfig.Provider, this._dbConfig.ConnectionString);
        await using var tx = await db.Database.BeginTransactionAsync();

        try
        {
            var ret = await this.SaveDeviceAsync(db, payload);
            ret = await this.SaveUnitsAsync(db, payload);
            ret = await this.SaveReadingDefinitionsAsync(db, payload);
            await tx.CommitAsync();
            // The cache is updated only after the commit, so a rolled-back save leaves the
            // payload's items uncached and they are looked up again on the next call.
            this._cache.Update(payload);
            return true;
        }
        catch (Exception exc)
        {
            this._log.LogError(exc, $"{nameof(DbMesDefinitionsDataStore)}: Failed to save definitions from data readings to Core MES database");
            await tx.RollbackAsync();
            return false;
        }
    }

    private async Task<bool> SaveDeviceAsync(MesDbContext db, DataReadingResult payload)
    {
        var device = MesDeviceModelFactory.Create(payload);
        return await this._SaveDeviceAsync(db, device);
    }

    /// <summary>
    /// Upserts one device and saves it. It returns false without touching the database when the
    /// device is already cached; otherwise it returns whether SaveChangesAsync reported any
    /// affected rows.
    /// </summary>
    private async Task<bool> _SaveDeviceAsync(MesDbContext db, MesDeviceModel model)
    {
        var cacheItem = model.CreateDeviceCacheItem();
        if (this._cache.Contains(cacheItem))
        {
            return false;
        }

        // The lookup key includes ConfigUid and DataCollectorType, so the same device Uid under
        // another configuration or collector type gets its own row.
        var deviceEntity = await db.Devices.FirstOrDefaultAsync(entity => entity.TenantId == model.TenantId && entity.InstanceId == model.InstanceId && entity.ConfigUid == model.ConfigUid && entity.DataCollectorType == model.DataCollectorType && entity.Uid == model.Uid);
        if (deviceEntity == null)
        {
            // Only a new row gets Id and InsertedOn, so later saves of the same row keep its
            // original InsertedOn.
            deviceEntity = new MesDeviceEntity { Id = this._guidGen.Create() };
            deviceEntity.InsertedOn = NwTimeService.UtcNow;
            _ = db.Add(deviceEntity);
        }

        deviceEntity.ConfigUid = model.ConfigUid;
        deviceEntity.TenantId = model.TenantId;
        deviceEntity.InstanceId = model.InstanceId;
        deviceEntity.Uid = model.Uid;
        deviceEntity.Name = model.Name;
        deviceEntity.ExternalId = model.ExternalId;
        deviceEntity.DisplayText = model.DisplayText;
        deviceEntity.DataCollectorType = model.DataCollectorType;
        deviceEntity.DataCollectorTypeName = model.DataCollectorType.ToString();

        // Every save marks the row for sync and clears Purge and Remove, so a row earlier flagged
        // for removal becomes active again.
        deviceEntity.Sync = true;
        deviceEntity.Purge = false;
        deviceEntity.Remove = false;
        deviceEntity.Timestamp = NwTimeService.UtcNow;

        return await db.SaveChangesAsync() > 0;
    }

    private async Task<bool> SaveUnitsAsync(MesDbContext db, DataReadingResult payload)
    {
        var units = MesUnitModelFactory.Create(payload);
        return await this._SaveUnitsAsync(db, units);
    }

    /// <summary>
    /// Upserts every uncached unit and writes them all with one SaveChangesAsync after the loop. It
    /// returns false for a null or empty list; otherwise it returns whether that save affected any
    /// rows.
    /// </summary>
    private async Task<bool> _SaveUnitsAsync<T>(MesDbContext db, List<T>? units) where T : MesUnitModel
    {
        if (units == null || units.Count <= 0)
        {
            return false;
        }

        foreach (var unit in units!)
        {
            var cacheItem = unit.CreateUnitCacheItem();
            if (this._cache.Contains(cacheItem))
            {
                continue;
            }

            // Units are keyed by tenant, instance, unit Uid and owning device Uid. ConfigUid is
            // not part of the key and is simply overwritten.
            var unitEntity = await db.Units.FirstOrDefaultAsync(entity => entity.TenantId == unit.TenantId && entity.InstanceId == unit.InstanceId && entity.Uid == unit.Uid && entity.DeviceUid == unit.DeviceUid);
            if (unitEntity == null)
            {
                unitEntity = new MesUnitEntity { Id = this._guidGen.Create(), InsertedOn = NwTimeService.UtcNow };
                _ = db.Add(unitEntity);
            }

            unitEntity.TenantId = unit.TenantId;
            unitEntity.InstanceId = unit.InstanceId;
            unitEntity.ConfigUid = unit.ConfigUid;
            unitEntity.Uid = unit.Uid;
            unitEntity.DeviceUid = unit.DeviceUid;
            unitEntity.Name = unit.Name;
            unitEntity.ExternalId = unit.ExternalId;

            unitEntity.Sync = true;
            unitEntity.Purge = false;
            unitEntity.Remove = false;
            unitEntity.Timestamp = NwTimeService.UtcNow;
        }

        return await db.SaveChangesAsync() > 0;
    }

    private async Task<bool> SaveReadingDefinitionsAsync(MesDbContext db, DataReadingResult payload)
    {
        var readingDefs = MesReadingDefModel.Create(payload);
        return await this._SaveReadingDefinitionsAsync(db, readingDefs);
    }

    /// <summary>
    /// Same upsert and single save as the units helper, keyed by tenant, instance, unit Uid and
    /// definition Uid. There is no empty-list check, so an empty list goes straight to
    /// SaveChangesAsync.
    /// </summary>
    private async Task<bool> _SaveReadingDefinitionsAsync(MesDbContext db, List<MesReadingDefModel> readingDefs)
    {
        foreach (var readingDef in readingDefs)
        {
            var cacheItem = readingDef.CreateReadingDefCacheItem();
            if (this._cache.Contains(cacheItem))
            {
                continue;
            }

            var readingDefEntity = await db.ReadingDefinitions.FirstOrDefaultAsync(entity => entity.TenantId == readingDef.TenantId && entity.InstanceId == readingDef.InstanceId && entity.UnitUid == readingDef.UnitUid && entity.Uid == readingDef.Uid);
            if (readingDefEntity == null)
            {
                readingDefEntity = new MesReadingDefEntity { Id = this._guidGen.Create(), InsertedOn = NwTimeService.UtcNow };
                _ = db.Add(readingDefEntity);
            }

            readingDefEntity.TenantId = readingDef.TenantId;
            readingDefEntity.InstanceId = readingDef.InstanceId;
            readingDefEntity.ExternalGroupCode = readingDef.ExternalGroupCode;
            readingDefEntity.ExternalId = readingDef.ExternalId;
            // ExtraProps may be null; then both signal fields become null and ExcludeFromOee falls
            // back to false.
            readingDefEntity.SignalType = readingDef.ExtraProps?.SignalType;
            readingDefEntity.SignalCategory = readingDef.ExtraProps?.SignalCategory;
            readingDefEntity.ConfigUid = readingDef.ConfigUid;
            readingDefEntity.UnitUid = readingDef.UnitUid;
            readingDefEntity.DeviceUid = readingDef.DeviceUid;
            readingDefEntity.Uid = readingDef.Uid;
            readingDefEntity.Name = readingDef.Name;
            readingDefEntity.DisplayText = readingDef.DispayText;
            readingDefEntity.MeasurementUnit = readingDef.MeasurementUnit;
            readingDefEntity.ExcludeFromOee = readingDef.ExtraProps?.ExcludeFromOee ?? false;

            readingDefEntity.Sync = true;
            readingDefEntity.Purge = false;
            readingDefEntity.Remove = false;
            readingDefEntity.Timestamp = NwTimeService.UtcNow;
        }

        return await db.SaveChangesAsync() > 0;
    }

    /// <summary>
    /// Builds everything from the configuration tree in one unit of work. All rows are added or
    /// changed in the context and written by the single SaveChangesAsync at the end, before the
    /// commit. Unlike the other overloads it neither reads nor updates the cache. For example, one
    /// device with 3 units of 4 definitions each yields 1 device row, 3 unit rows and 15 definition
    /// rows.
    /// </summary>
    public async Task<bool> SaveAsync(DataCollectorConfig? config)
    {
        if (config is null)
        {
            return false;
        }

        // Captured once so every row inserted in this call shares the same InsertedOn, while
        // Timestamp is read anew for each entity.
        var timestamp = NwTimeService.UtcNow;

        await using MesDbContext db = new MesDbContext(this._dbConfig.Provider, this._dbConfig.ConnectionString);

        await using var tx = await db.Database.BeginTransactionAsync();
        try {
            // Save device
            foreach (var deviceGroup in config.DeviceGroups)
            {
                foreach (var device in deviceGroup.Devices)
                {
                    // Devices are matched on tenant, instance, collector type and device Uid, not
                    // on ConfigUid. When the configuration Uid changes, the existing row is reused
                    // and its ConfigUid is overwritten.
                    var deviceEnt = await db.Devices.FirstOrDefaultAsync(entity => entity.TenantId == config.TenantId && entity.InstanceId == config.InstanceId && entity.DataCollectorType == config.Type && entity.Uid == device.Uid);
                    if (deviceEnt == null)
                    {
                        deviceEnt = new MesDeviceEntity { Id = this._guidGen.Create() };
                        deviceEnt.InsertedOn = timestamp;
                        _ = db.Add(deviceEnt);
                    }

                    deviceEnt.ConfigUid = config.Uid;
                    deviceEnt.TenantId = config.TenantId;
                    deviceEnt.InstanceId = config.InstanceId;
                    deviceEnt.ConfigUid = config.Uid;
                    deviceEnt.Uid = device.Uid;
                    deviceEnt.Name = device.Name;
                    deviceEnt.ExternalId = device.ExternalId;
                    deviceEnt.ExternalGroupCode = device.ExternalGroupCode;
                    deviceEnt.InsertedOn = timestamp;
                    deviceEnt.DisplayText = device.DisplayText;
                    deviceEnt.DataCollectorType = config.Type;
                    deviceEnt.DataCollectorTypeName = config.Type.ToString();

                    deviceEnt.Sync = true;
                    deviceEnt.Purge = false;
                    deviceEnt.Remove = false;
                    deviceEnt.Timestamp = NwTimeService.UtcNow;

                    // UNITS
                    foreach (var unit in device.UnitGroups.SelectMany(ug => ug.Units, (ug, u)=> new { UnitGroup = ug , Unit = u}))
                    {
                        // Units are matched on tenant, instance and unit Uid only, so a unit that
                        // appears under another device keeps its row and gets the new DeviceUid.
                        var unitEnt = db.Units.FirstOrDefault(entity => entity.TenantId == config.TenantId && entity.InstanceId == config.InstanceId && entity.Uid == unit.Unit.Uid);
                        if (unitEnt == null)
                        {
                            unitEnt = new MesUnitEntity { Id = this._guidGen.Create() };
                            unitEnt.InsertedOn = timestamp;
                            _ = db.Add(unitEnt);
                        }

                        unitEnt.TenantId = config.TenantId;
                        unitEnt.InstanceId = config.InstanceId;
                        unitEnt.ConfigUid = config.Uid;
                        unitEnt.DeviceUid = device.Uid;
                        unitEnt.Uid = unit.Unit.Uid;
                        unitEnt.Name = unit.Unit.DisplayText;
                        unitEnt.ExternalId = unit.Unit.ExternalId;
                        unitEnt.ExternalGroupCode = unit.Unit.ExternalGroupCode;
                        unitEnt.InsertedOn = timestamp;

                        unitEnt.Sync = true;
                        unitEnt.Purge = false;
                        unitEnt.Remove = false;
                        unitEnt.Timestamp = NwTimeService.UtcNow;

                        // A null definition list on the configuration's unit is replaced with an
                        // empty list, which changes the configuration object itself. ToList then
                        // copies it, so adding the stoppage definition leaves the configuration's
                        // list untouched.
                        unit.Unit.ReadingDefinitions ??= new List<ReadingDefinition>();
                        var unitReadingDefs = unit.Unit.ReadingDefinitions.ToList();
                        // Every unit gets the undefined-stoppage definition besides its own, so a
                        // unit with 4 definitions produces 5 definition rows.
                        var uv = ReadingDefinition.CreateUndefinedStoppage();
                        unitReadingDefs.Add(uv);
                        // The projection keeps the original definition for Uid and Name and turns
                        // a null MeasurementUnit into an empty string, which is what gets stored.
                        var readingDefs = unitReadingDefs.Select(rd => new
                        {
                            rd.ExternalId,
                            rd.ExternalGroupCode,
                            readingDef = rd,
                            measurementUnit = rd.MeasurementUnit ?? string.Empty,
                            rd.DisplayName,
                            rd.DisplayText,
                            rd.ArrayStartIdx,
                            rd.ArrayEndIdx,
                            rd.ExtraProps
                        });

                        foreach (var readingDef in readingDefs)
                        {
                            // Reading definitions are matched per unit, as the payload save matches
                            // them, so the stoppage definition added for every unit gets one row
                            // per unit.
                            var readingDefEnt = db.ReadingDefinitions.Local.FirstOrDefault(entity => entity.TenantId == config.TenantId && entity.InstanceId == config.InstanceId && entity.UnitUid == unit.Unit.Uid && entity.Uid == readingDef.readingDef.Uid)
                                ?? db.ReadingDefinitions.FirstOrDefault(entity => entity.TenantId == config.TenantId && entity.InstanceId == config.InstanceId && entity.UnitUid == unit.Unit.Uid && entity.Uid == readingDef.readingDef.Uid);
                            // Nothing is saved until the end, so a definition added earlier in
                            // this call exists only in the context's Local view. Checking Local
                            // first finds it and updates it instead of adding a second entity; the
                            // database query covers rows from earlier calls.
                            if (readingDefEnt == null)
                            {
                                readingDefEnt = new MesReadingDefEntity { Id = this._guidGen.Create() };
                                readingDefEnt.InsertedOn = timestamp;
                                _ = db.Add(readingDefEnt);
                            }

                            readingDefEnt.TenantId = config.TenantId;
                            readingDefEnt.InstanceId = config.InstanceId;
                            readingDefEnt.ConfigUid = config.Uid;
                            readingDefEnt.ExternalGroupCode = readingDef.ExternalGroupCode;
                            readingDefEnt.ExternalId = readingDef.ExternalId;
                            readingDefEnt.SignalType = readingDef.ExtraProps?.SignalType;
                            readingDefEnt.SignalCategory = readingDef.ExtraProps?.SignalCategory;
                            readingDefEnt.DeviceUid = device.Uid;
                            readingDefEnt.UnitUid = unit.Unit.Uid;
                            readingDefEnt.Uid = readingDef.readingDef.Uid;
                            readingDefEnt.Name = readingDef.readingDef.Name;
                            readingDefEnt.DisplayText = readingDef.DisplayText;
                            readingDefEnt.MeasurementUnit = readingDef.measurementUnit;
                            readingDefEnt.InsertedOn = timestamp;
                            readingDefEnt.ExcludeFromOee = readingDef.ExtraProps?.ExcludeFromOee ?? false;

                            readingDefEnt.Sync = true;
                            readingDefEnt.Purge = false;
                            readingDefEnt.Remove = false;
                            readingDefEnt.Timestamp = NwTimeService.UtcNow;
                        }
                    }
                }
            }

            // Returns true only if at least one row was written; the commit runs before returning
            // either way.
            var saveResult = await db.SaveChangesAsync();
            await tx.CommitAsync();
            return saveResult > 0;
        } catch (Exception exc) {
            // Any failure, including one from the single SaveChangesAsync, discards every change
            // made in this call.
            this._log.LogError(exc, $"{nameof(DbMesDefinitionsDataStore)}: Failed to save definitions from data collector configuration to Core MES database");
            await tx.RollbackAsync();
            return false;
        }
    }
}
