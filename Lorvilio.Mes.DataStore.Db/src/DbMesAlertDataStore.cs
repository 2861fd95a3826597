/*
 * Stores alert rows through EF Core, opening a new MesDbContext for each call and mapping entities
 * to MesAlertDto with the shared AutoMapper instance. Rows come in two kinds in one table:
 * CreateSignalAsync writes IsArray false with Purge false, while CreateAlertAsync writes IsArray
 * true with Purge already true. GetSignalStartAsync finds the open row of the first kind, meaning
 * EndedOnUtc is null, for a unit and reading. UpdateAsync copies a DTO onto the stored row, and
 * once a signal has an end time it sets both Sync and Purge.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Model.Mappings;

namespace Lorvilio.Mes.DataStore.Db;

public class DbMesAlertDataStore : IAlertDataStore
{
    private readonly MesDbConfig _dbConfig;
    private readonly IMapper _mapper;
    /// <summary>
    /// Ids are assigned here before insert, by a generator chosen from the configured provider.
    /// </summary>
    private readonly GuidGenerator _guidGen;

    public DbMesAlertDataStore(MesDbConfig dbConfig)
    {
        _dbConfig = dbConfig;
        _mapper = MapperProvider.Instance.Mapper;
        _guidGen = GuidGenerator.CreateGenerator(dbConfig.Provider);
    }

    private TDest Map<TDest>(object source)
        => _mapper.Map<TDest>(source);

    /// <summary>
    /// Each context is disposed by its caller's await using, so no tracked state carries over
    /// between methods.
    /// </summary>
    private MesDbContext CreateDb()
        => new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);

    public virtual async Task<MesAlertDto?> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        var entity = await db.Alerts
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == id, cancellationToken);

        if (entity is null)
            return null;

        return Map<MesAlertDto>(entity);
    }

    public virtual async Task<MesAlertDto?> GetSignalStartAsync(MesAlertGetSignalStartDto input,
        CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();
        var entity = await db.Alerts
            .AsNoTracking()
            .FirstOrDefaultAsync(x =>
                x.TenantId == input.TenantId &&
                x.InstanceId == input.InstanceId &&
                x.UnitUid == input.UnitUid &&
                x.ReadingDefUid == input.ReadingDefUid &&
                x.IsArray == false && (x.Index == input.Index || (x.Index == null && input.Index == null)) &&
                x.EndedOnUtc == null, cancellationToken);

        if (entity is null)
            return null;

        return Map<MesAlertDto>(entity);
    }

    public virtual async Task<MesAlertDto> CreateSignalAsync(ReadingPayload input, bool? isUnitOn,
        CancellationToken cancellationToken = default)
    {
        // create new signal
        var entity = new MesAlertEntity
        {
            Id = _guidGen.Create(),
            TenantId = input.TenantId,
            InstanceId = input.InstanceId,
            UnitUid = input.UnitUid,
            ReadingDefUid = input.ReadingDefUid,
            StartedOnUtc = input.ReceivedOnUtc,
            EndedOnUtc = null,
            Index = input.Index,
            IsArray = false,
            IsUnitOn = isUnitOn,
            Value = input.Value?.ToString(),
            Purge = false,
            Sync = true
        };

        await using var db = CreateDb();
        db.Alerts.Add(entity);
        await db.SaveChangesAsync(cancellationToken);

        return Map<MesAlertDto>(entity);
    }

    public virtual async Task<MesAlertDto> CreateAlertAsync(ReadingPayload input,
        bool? isUnitOn, CancellationToken cancellationToken = default)
    {
        // create alert
        var entity = new MesAlertEntity
        {
            Id = _guidGen.Create(),
            TenantId = input.TenantId,
            InstanceId = input.InstanceId,
            UnitUid = input.UnitUid,
            ReadingDefUid = input.ReadingDefUid,
            StartedOnUtc = input.ReceivedOnUtc,
            EndedOnUtc = null,
            Index = input.Index,
            IsArray = true,
            IsUnitOn = isUnitOn,
            Value = input.Value?.ToString(),
            Purge = true,
            Sync = true
        };

        await using var db = CreateDb();
        db.Alerts.Add(entity);
        await db.SaveChangesAsync(cancellationToken);

        return Map<MesAlertDto>(entity);
    }

    public virtual async Task<MesAlertDto?> UpdateAsync(MesAlertDto input, CancellationToken cancellationToken = default)
    {
        await using var db = CreateDb();

        // The query is tracked so that SaveChangesAsync writes the mapped changes. The key fields
        // must all match, so a DTO whose tenant, instance, unit or reading differs from the row
        // gets null.
        var entity = await db.Alerts
            .FirstOrDefaultAsync(x =>
                    x.Id == input.Id &&
                    x.TenantId == input.TenantId &&
                    x.InstanceId == input.InstanceId &&
                    x.UnitUid == input.UnitUid &&
                    x.ReadingDefUid == input.ReadingDefUid
                , cancellationToken);

        if (entity is null)
            return null;

        // Copies the DTO's mapped properties onto the tracked entity, so EndedOnUtc below reflects
        // the input.
        _mapper.Map(input, entity);

        // Only signals get these flags; alert rows keep whatever the mapping set.
        if (!entity.IsArray)
        {
            if (entity.EndedOnUtc.HasValue)
            {
                // signal ended. Mark for sync before purging.
                entity.Purge = true;
                entity.Sync = true;
            }
        }

        await db.SaveChangesAsync(cancellationToken);

        return Map<MesAlertDto>(entity);
    }
}
