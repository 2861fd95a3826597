/*
 * Stores and reads counter status rows through a fresh database context per call, converting
 * between DTOs and entities with the shared AutoMapper instance. The create-or-update path looks
 * up a row by its Id and identifying keys, then either inserts it with a newly generated Id or
 * overwrites it in place. The read path filters on the same keys plus IsPulse, and the Id filter
 * there is optional.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.DataStore.Db;

public class DbMesCounterStatusDataStore : ICounterStatusDataStore
{
    private readonly MesDbConfig _dbConfig;
    private readonly IMapper _mapper;
    private readonly GuidGenerator _guidGen;

    public DbMesCounterStatusDataStore(MesDbConfig dbConfig)
    {
        _dbConfig = dbConfig;
        _mapper = MapperProvider.Instance.Mapper;
        // The generator is chosen from the configured database provider, so new Ids follow that
        // provider's strategy.
        _guidGen = GuidGenerator.CreateGenerator(dbConfig.Provider);
    }

    private TDest Map<TDest>(object source)
    {
        return _mapper.Map<TDest>(source);
    }

    public async Task<MesCounterStatusDto> CreateOrUpdateAsync(
        MesCounterStatusCreateOrUpdateDto input,
        CancellationToken cancellationToken = default(CancellationToken)
    )
    {
        await using (var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString))
        {
            // The Id and every key must all match. For example, an existing row's Id sent with a
            // different UnitUid finds nothing and inserts a new row. The explicit null clause lets
            // a null input Index match rows whose Index is null.
            var entity = await db.CounterStatuses
                .Where(x => x.Id == input.Id)
                .Where(x => x.TenantId == input.TenantId)
                .Where(x => x.InstanceId == input.InstanceId)
                .Where(x => x.UnitUid == input.UnitUid)
                .Where(x => x.ReadingDefUid == input.ReadingDefUid)
                .Where(x => (x.Index == null && input.Index == null) || x.Index == input.Index)
                .FirstOrDefaultAsync(cancellationToken);

            if (entity == null)
            {
                entity = new Entities.MesCounterStatusEntity();
                _mapper.Map(input, entity);
                // The Id is set after mapping, so the generated value replaces whatever the
                // mapping copied from input.
                entity.Id = _guidGen.Create();
                db.CounterStatuses.Add(entity);
            }
            else
            {
                // The entity is tracked, so mapping onto it is enough for SaveChangesAsync to
                // write the update.
                _mapper.Map(input, entity);
            }

            await db.SaveChangesAsync(cancellationToken);

            return Map<MesCounterStatusDto>(entity);
        }
    }

    public async Task<MesCounterStatusDto> GetAsync(
        MesCounterStatusGetDto input,
        CancellationToken cancellationToken = default(CancellationToken)
    )
    {
        // When Id is absent, the Id filter is skipped and the first row matching the remaining
        // keys is returned.
        var hasId = input.Id.HasValue;

        await using (var db = new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString))
        {
            var entity = await db.CounterStatuses.AsNoTracking()
                .Where(x => !hasId || x.Id == input.Id)
                .Where(x => x.TenantId == input.TenantId)
                .Where(x => x.InstanceId == input.InstanceId)
                .Where(x => x.UnitUid == input.UnitUid)
                .Where(x => x.ReadingDefUid == input.ReadingDefUid)
                .Where(x => x.IsPulse == input.IsPulse)
                .Where(x => (x.Index == null && input.Index == null) || x.Index == input.Index)
                .FirstOrDefaultAsync(cancellationToken);
            // No matching row yields null rather than an exception.
            if (entity == null)
                return null;

            return Map<MesCounterStatusDto>(entity);
        }
    }
}
