/*
 * Stores test-production signal records in the MES database and returns them as DTOs mapped
 * through the shared AutoMapper instance. Every method opens its own context from the configured
 * provider and connection string, does one read or write, and disposes the context before
 * returning. CreateSignalAsync opens a record with no end time. GetSignalStartAsync finds such an
 * open record by tenant, instance, unit and index. UpdateAsync writes the caller's DTO back and
 * flags the record for purge and sync once it has an end time.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.DataStore.Db
{
    public class DbMesTestProductionDataStore : ITestProductionDataStore
    {
        private readonly MesDbConfig _dbConfig;
        private readonly IMapper _mapper;
        private readonly GuidGenerator _guidGen;

        public DbMesTestProductionDataStore(MesDbConfig dbConfig)
        {
            _dbConfig = dbConfig;
            _mapper = MapperProvider.Instance.Mapper;
            // New record ids come from a generator created for the configured provider, not from
            // Guid.NewGuid.
            _guidGen = GuidGenerator.CreateGenerator(dbConfig.Provider);
        }

        private TDest Map<TDest>(object source)
        {
            return _mapper.Map<TDest>(source);
        }

        /// <summary>
        /// A fresh context per call means no tracked entity carries over between calls; callers
        /// never hold a context.
        /// </summary>
        private MesDbContext CreateDb()
        {
            return new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        }

        public virtual async Task<MesTestProductionDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            // The read is untracked because the entity is only mapped and returned; a missing id
            // gives null, not an exception.
            var entity = await db.TestProductions
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == id, cancellationToken);

            if (entity == null) return null;
            return Map<MesTestProductionDto>(entity);
        }

        public virtual async Task<MesTestProductionDto> GetSignalStartAsync(MesTestProductionGetSignalStartDto input, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            // Only an open record (EndedOnUtc null) with the same tenant, instance, unit and index
            // can match.
            var entity = await db.TestProductions
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.TenantId == input.TenantId &&
                                          x.InstanceId == input.InstanceId &&
                                          x.UnitUid == input.UnitUid &&
                                          x.Index == input.Index &&
                                          x.EndedOnUtc == null, cancellationToken);

            if (entity == null) return null;
            return Map<MesTestProductionDto>(entity);
        }

        public virtual async Task<MesTestProductionDto> CreateSignalAsync(ReadingPayload input, CancellationToken cancellationToken = default)
        {
            // The record starts open, with its start time taken from the payload's receive time
            // rather than the server clock.
            var entity = new MesTestProductionEntity
            {
                Id = _guidGen.Create(),
                TenantId = input.TenantId,
                InstanceId = input.InstanceId,
                UnitUid = input.UnitUid,
                StartedOnUtc = input.ReceivedOnUtc,
                EndedOnUtc = null,
                Index = input.Index,
                Purge = false,
                Sync = true
            };

            // A boolean value is stored as it is; a number (TEST_PROD signals send 1/0) is true
            // when it is not zero. A null value or other text yields false rather than a rejection.
            var text = Convert.ToString(input.Value, System.Globalization.CultureInfo.InvariantCulture);
            // Worked cases: "True" parses as a boolean and gives true; 2.5 becomes "2.5", fails as
            // a boolean, parses as a double and gives true; "on" fails both parses and gives
            // false.
            entity.Value = bool.TryParse(text, out bool value) ? value : double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) && number != 0;

            await using var db = CreateDb();
            db.TestProductions.Add(entity);
            await db.SaveChangesAsync(cancellationToken);

            // The returned DTO is mapped from the saved entity, so it carries the Id created
            // above.
            return Map<MesTestProductionDto>(entity);
        }

        public virtual async Task<MesTestProductionDto> UpdateAsync(MesTestProductionDto input, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            // This query is tracked so that changes applied by the mapper are detected by
            // SaveChangesAsync. The id must match together with tenant, instance and unit, so a
            // DTO whose key fields differ from the stored row returns null and nothing is written.
            var entity = await db.TestProductions
                .FirstOrDefaultAsync(x => x.Id == input.Id && x.TenantId == input.TenantId && x.InstanceId == input.InstanceId && x.UnitUid == input.UnitUid, cancellationToken);

            if (entity == null) return null;

            _mapper.Map(input, entity);
            
            // The flags are set only when the mapped entity has an end time; an open record keeps
            // whatever flag values the mapping leaves.
            if (entity.EndedOnUtc.HasValue)
            {
                entity.Purge = true;
                entity.Sync = true;
            }

            await db.SaveChangesAsync(cancellationToken);
            return Map<MesTestProductionDto>(entity);
        }
    }
}
