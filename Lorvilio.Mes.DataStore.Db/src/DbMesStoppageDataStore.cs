/*
 * Stores and reads machine stoppages and their time slices in a relational database through Entity
 * Framework Core, converting between entities and DTOs with a shared AutoMapper instance. Each
 * public method opens its own context through CreateDb and disposes it before returning, so no
 * tracked state is kept between calls. Read methods run no-tracking queries scoped by tenant,
 * instance and unit, where "unfinished" means EndedOnUtc is null. Update methods load a tracked
 * row, copy the DTO onto it and, once it has an end time, set Sync and Purge before saving.
 */
using AutoMapper;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.Mes.Model.Configuration;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.DataStore.Db;

public class DbMesStoppageDataStore : IStoppageDataStore
{
    private readonly MesDbConfig _dbConfig;
    private readonly IMapper _mapper;
    /// <summary>
    /// Ids come from this generator, which is chosen by database provider, rather than from the
    /// database itself.
    /// </summary>
    private readonly GuidGenerator _guidGen;

    public DbMesStoppageDataStore(MesDbConfig dbConfig)
    {
        _dbConfig = dbConfig;
        // The mapper comes from a process-wide provider instead of the constructor, so every store
        // instance shares one mapping configuration.
        _mapper = MapperProvider.Instance.Mapper;
        _guidGen = GuidGenerator.CreateGenerator(dbConfig.Provider);
    }


    private TDest Map<TDest>(object source) => _mapper.Map<TDest>(source);

    /// <summary>
    /// A new context per call means an entity loaded in one method is never tracked by another;
    /// each call stands alone.
    /// </summary>
    private MesDbContext CreateDb() => new(_dbConfig.Provider, _dbConfig.ConnectionString);
    // MesStoppageDto
    public async Task<MesStoppageDto> GetUnfinishedStoppageAsync(MesStoppageGetUnfinishedDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // No ordering is applied, so when several open stoppages match the same unit and reading
        // definition, this query does not fix which one comes back; no match gives null.
        var dbStoppage = await db.Stoppages.AsNoTracking()
            .FirstOrDefaultAsync(
                x => x.TenantId == input.TenantId && x.InstanceId == input.InstanceId && x.UnitUid == input.UnitUid &&
                     x.ReadingDefUid == input.ReadingDefUid &&
                     x.EndedOnUtc == null, cancellationToken: cancellationToken);
        return dbStoppage == null ? null : Map<MesStoppageDto>(dbStoppage);
    }

    public async Task<List<MesStoppageDto>> GetUnfinishedStoppagesAsync(Guid tenantId, Guid instanceId,
        Guid? unitUid, CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // A null unitUid turns the unit filter off, so the result covers every unit in the
        // instance; given a unit, only its open stoppages are returned.
        var entities = await db.Stoppages.AsNoTracking()
            .Where(x => x.TenantId == tenantId)
            .Where(x => x.InstanceId == instanceId)
            .Where(x => unitUid == null || x.UnitUid == unitUid)
            .Where(x => x.EndedOnUtc == null)
            .ToListAsync(cancellationToken);
        return Map<List<MesStoppageDto>>(entities);
    }

    public async Task<MesStoppageDto> GetNextStoppageAsync(MesStoppageGetNextDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // Open stoppages of the unit are ranked with planned ones first (true sorts above false
        // when descending), then by highest Priority, then by earliest start; for example a
        // planned stoppage with priority 1 comes before an unplanned one with priority 5, and
        // among two equal ones the older wins.
        var dbStoppage = await db.Stoppages.AsNoTracking()
            .Where(x => x.TenantId == input.TenantId)
            .Where(x => x.InstanceId == input.InstanceId)
            .Where(x => x.UnitUid == input.UnitUid)
            .Where(x => x.EndedOnUtc == null)
            .OrderByDescending(x => x.IsPlanned)
            .ThenByDescending(x => x.Priority)
            .ThenBy(x => x.StartedOnUtc)
            .Skip(0).Take(1)
            .FirstOrDefaultAsync(cancellationToken);
        return dbStoppage == null ? null : Map<MesStoppageDto>(dbStoppage);
    }


    public async Task<MesStoppageDto> CreateStoppageAsync(ReadingPayload input, MesStoppageCreateDto dto,
        CancellationToken cancellationToken = default)
    {
        // Start times come from the reading payload, while classification comes from the DTO;
        // ExcludeFromOee falls back to false when the reading definition has no extra properties.
        var entity = new MesStoppageEntity()
        {
            Id = _guidGen.Create(),
            TenantId = input.TenantId,
            InstanceId = input.InstanceId,
            UnitUid = input.UnitUid,
            ReadingDefUid = input.ReadingDefUid,
            StartedOnUtc = input.ReceivedOnUtc,
            StartedOnSystemTimeUtc = input.ReceivedOnSystemTimeUtc,
            IsPlanned = dto.IsPlanned,
            PlannedDurationMilliseconds = dto.PlannedDurationMilliseconds,
            UsedPlannedDurationMilliseconds = 0,
            Priority = dto.Priority,
            TriggeredBy = dto.TriggeredBy,
            EndedOnUtc = null,
            IsUnitOn = dto.IsUnitOn,
            IsTestProd = dto.IsTestProd,
            Purge = false,
            Sync = true,
            ExcludeFromOee = input.ReadingDefExtraProps?.ExcludeFromOee ?? false
        };
        await using var db = CreateDb();
        db.Stoppages.Add(entity);
        await db.SaveChangesAsync(cancellationToken);
        // The DTO is mapped after saving, so it carries the Id set from the generator.
        return Map<MesStoppageDto>(entity);
    }

    //********************************************************
    //  MesStoppageSliceDto
    //*******************************************

    public async Task<MesStoppageSliceDto> GetUnfinishedSliceAsync(MesStoppageGetUnfinishedSliceDto input,
        CancellationToken cancellationToken = default)
    {
        // The received time is copied into locals so the query can drop the start-time test
        // entirely when no time is supplied.
        var readingReceivedOn = input.ReceivedOnUtc;
        var hasReceivedOnCriteria = readingReceivedOn.HasValue;

        await using var db = CreateDb();
        // With a received time of 10:05, a slice started at 10:00 matches and one started at 10:10
        // does not; without a time any open slice for the unit and reading definition matches.
        var dbStoppage = await db.StoppageSlices.AsNoTracking()
            .FirstOrDefaultAsync(
                x => x.TenantId == input.TenantId
                     && x.InstanceId == input.InstanceId
                     && x.UnitUid == input.UnitUid
                     && x.ReadingDefUid == input.ReadingDefUid
                     && (!hasReceivedOnCriteria || x.StartedOnUtc <= readingReceivedOn)
                     && x.EndedOnUtc == null, cancellationToken
            );
        return dbStoppage == null ? null : Map<MesStoppageSliceDto>(dbStoppage);
    }

    public async Task<List<MesStoppageSliceDto>> GetUnfinishedSlicesAsync(Guid tenantId, Guid instanceId,
        Guid? unitUid, CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        var entity = await db.StoppageSlices.AsNoTracking()
            .Where(x => x.TenantId == tenantId)
            .Where(x => x.InstanceId == instanceId)
            .Where(x => unitUid == null || x.UnitUid == unitUid)
            .Where(x => x.EndedOnUtc == null)
            .ToListAsync(cancellationToken);
        return Map<List<MesStoppageSliceDto>>(entity);
    }

    public async Task<MesStoppageSliceDto> GetUnfinishedSliceForUnitAsync(MesUnitCriteriaDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // Unlike GetUnfinishedSliceAsync, the reading definition is not part of the filter, so any
        // open slice of the unit may be returned.
        var dbStoppage = await db.StoppageSlices.AsNoTracking()
            .FirstOrDefaultAsync(
                x => x.TenantId == input.TenantId
                     && x.InstanceId == input.InstanceId
                     && x.UnitUid == input.UnitUid
                     && x.EndedOnUtc == null, cancellationToken
            );
        return dbStoppage == null ? null : Map<MesStoppageSliceDto>(dbStoppage);
    }


    public async Task<MesStoppageSliceDto> CreateSliceFromStoppageAsync(
        MesStoppageSliceCreateFromStoppageDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // The stoppage must match on id and on every scope key; if any differs the method returns
        // null and writes nothing.
        var stoppage = await db.Stoppages.AsNoTracking().FirstOrDefaultAsync(
            x => x.Id == input.StoppageId && x.TenantId == input.TenantId && x.InstanceId == input.InstanceId &&
                 x.UnitUid == input.UnitUid && x.ReadingDefUid == input.ReadingDefUid, cancellationToken);
        if (stoppage == null) return null;

        // The slice copies the stoppage's identity and classification, takes its start times from
        // the input when they are given and otherwise from the stoppage, and takes unit state
        // flags from the input.
        var entity = new MesStoppageSliceEntity()
        {
            Id = _guidGen.Create(),
            TenantId = stoppage.TenantId,
            InstanceId = stoppage.InstanceId,
            UnitUid = stoppage.UnitUid,
            ReadingDefUid = stoppage.ReadingDefUid,
            StartedOnUtc = input.StartedOnUtc ?? stoppage.StartedOnUtc,
            StartedOnSystemTimeUtc = input.StartedOnSystemTimeUtc ?? stoppage.StartedOnSystemTimeUtc,
            IsPlanned = stoppage.IsPlanned,
            PlannedDurationMilliseconds = stoppage.PlannedDurationMilliseconds,
            Priority = stoppage.Priority,
            EndedOnUtc = null,
            TriggeredBy = stoppage.TriggeredBy,
            DurationMilliseconds = 0,
            IsUnitOn = input.IsUnitOn,
            IsTestProd = input.IsTestProd,
            ExcludeFromOee = input.ExcludeFromOee,
            Purge = false,
            Sync = true
        };
        db.StoppageSlices.Add(entity);
        await db.SaveChangesAsync(cancellationToken);
        return Map<MesStoppageSliceDto>(entity);
    }

    public async Task<MesStoppageSliceDto> CreateStoppageSliceAsync(MesStoppageSliceCreateDto input,
        CancellationToken cancellationToken = default)
    {
        // Any Id produced by mapping the DTO is overwritten on the next line, so callers cannot
        // choose the slice id.
        var entity = _mapper.Map<MesStoppageSliceCreateDto, MesStoppageSliceEntity>(input);
        entity.Id = _guidGen.Create();
        await using var db = CreateDb();
        db.StoppageSlices.Add(entity);
        await db.SaveChangesAsync(cancellationToken);
        return Map<MesStoppageSliceDto>(entity);
    }

    public async Task<MesStoppageSliceDto> UpdateSliceAsync(MesStoppageSliceDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // This query is tracked, so changes the mapper writes onto the entity are picked up by
        // SaveChangesAsync; the scope keys must match as well as the Id, otherwise null is
        // returned.
        var entity = await db.StoppageSlices.FirstOrDefaultAsync(
            x => x.Id == input.Id && x.TenantId == input.TenantId && x.InstanceId == input.InstanceId &&
                 x.UnitUid == input.UnitUid && x.ReadingDefUid == input.ReadingDefUid, cancellationToken);
        if (entity == null) return null;
        // Mapping into the loaded instance updates its fields in place instead of creating a new
        // entity.
        _mapper.Map<MesStoppageSliceDto, MesStoppageSliceEntity>(input, entity);
        // The check runs after mapping, so it sees the end time sent in the input; while the slice
        // stays open, Sync and Purge keep whatever values the mapping left.
        if (entity.EndedOnUtc.HasValue)
        {
            // stoppage slice has finished.
            // let the synchronize process to consolidate it into the Stoppage entity
            entity.Sync = true;
            entity.Purge = true;
        }

        await db.SaveChangesAsync(cancellationToken);
        return Map<MesStoppageSliceDto>(entity);
    }

    public async Task<MesStoppageDto> UpdateStoppageAsync(MesStoppageDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        // Same tracked, fully scoped lookup as UpdateSliceAsync, applied to stoppages; a missing
        // or mismatched row yields null.
        var entity = await db.Stoppages.FirstOrDefaultAsync(
            x => x.Id == input.Id && x.TenantId == input.TenantId && x.InstanceId == input.InstanceId &&
                 x.UnitUid == input.UnitUid && x.ReadingDefUid == input.ReadingDefUid, cancellationToken);
        if (entity == null) return null;
        _mapper.Map<MesStoppageDto, MesStoppageEntity>(input, entity);
        // A stoppage that now has an end time is flagged both for sync and for purge, matching the
        // rule used for finished slices.
        if (entity.EndedOnUtc.HasValue)
        {
            entity.Sync = true;
            entity.Purge = true;
        }

        await db.SaveChangesAsync(cancellationToken);
        // The returned DTO reflects the entity as saved, including the flags set above.
        return Map<MesStoppageDto>(entity);
    }
}
