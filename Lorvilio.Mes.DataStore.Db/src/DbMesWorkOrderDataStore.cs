/*
 * Reads and writes work-order and stock-order records for units, one short-lived database context
 * per call, returning DTOs mapped through the shared AutoMapper instance. CreateAsync opens an
 * order from a reading, with no end time. GetAsync finds the open order with the same order
 * number. GetCurrentAsync and GetAllUnfinishedAsync find open orders with a different number that
 * started at or before the reading. UpdateAsync writes a DTO back and flags ended orders for purge
 * and sync. CreateOrUpdateAsync merges a batch of externally supplied orders in one context and
 * one save, and only matches or creates rows whose ReadingDefUid is Guid.Empty.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.DataStore.Db
{
    public class DbMesWorkOrderDataStore : IWorkOrderDataStore
    {
        private readonly MesDbConfig _dbConfig;
        private readonly IMapper _mapper;
        private readonly GuidGenerator _guidGen;

        public DbMesWorkOrderDataStore(MesDbConfig dbConfig)
        {
            _dbConfig = dbConfig;
            _mapper = MapperProvider.Instance.Mapper;
            _guidGen = GuidGenerator.CreateGenerator(dbConfig.Provider);
        }

        private TDest Map<TDest>(object source)
        {
            return _mapper.Map<TDest>(source);
        }

        private MesDbContext CreateDb()
        {
            return new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
        }

        /// <summary>
        /// Every key, the order number and both type flags must match exactly, and only an open row
        /// qualifies.
        /// </summary>
        public async Task<MesWorkOrderDto> GetAsync(MesWorkOrderGetDto input, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            var entity = await db.WorkOrders
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.TenantId == input.TenantId &&
                                          x.InstanceId == input.InstanceId &&
                                          x.UnitUid == input.UnitUid &&
                                          x.ReadingDefUid == input.ReadingDefUid &&
                                          x.OrderNo == input.OrderNo &&
                                          x.IsStock == input.IsStock &&
                                          x.IsWorkOrder == input.IsWorkOrder &&
                                          x.EndedOnUtc == null, cancellationToken);

            if (entity == null) return null;
            return Map<MesWorkOrderDto>(entity);
        }

        public async Task<MesWorkOrderDto> GetCurrentAsync(MesWorkOrderGetCurrentDto input, CancellationToken cancellationToken = default)
        {
            // A blank order number drops the order-number condition, so any open order qualifies.
            // Otherwise only open orders with a different number qualify. For example, with input
            // "A2" and open rows "A1" and "A2", only "A1" can be returned.
            bool isEmptyWorkOrder = string.IsNullOrWhiteSpace(input.OrderNo);
            var receivedOn = input.ReceivedOnUtc;

            await using var db = CreateDb();
            // The StartedOnUtc condition excludes orders that began after the reading was
            // received.
            var entity = await db.WorkOrders
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.TenantId == input.TenantId &&
                                          x.InstanceId == input.InstanceId &&
                                          x.UnitUid == input.UnitUid &&
                                          x.ReadingDefUid == input.ReadingDefUid &&
                                          (isEmptyWorkOrder || x.OrderNo != input.OrderNo) &&
                                          x.IsStock == input.IsStock &&
                                          x.IsWorkOrder == input.IsWorkOrder &&
                                          x.StartedOnUtc <= receivedOn &&
                                          x.EndedOnUtc == null, cancellationToken);

            if (entity == null) return null;
            return Map<MesWorkOrderDto>(entity);
        }

        public async Task<System.Collections.Generic.List<MesWorkOrderDto>> GetAllUnfinishedAsync(MesWorkOrderGetAllUnfinishedDto input, CancellationToken cancellationToken = default)
        {
            bool isEmptyWorkOrder = string.IsNullOrWhiteSpace(input.OrderNo);
            var receivedOn = input.ReceivedOnUtc;

            await using var db = CreateDb();
            // Uses the same filter as GetCurrentAsync but returns every match, or an empty list
            // when there are none.
            var entity = await db.WorkOrders
                .AsNoTracking()
                .Where(x => x.TenantId == input.TenantId &&
                            x.InstanceId == input.InstanceId &&
                            x.UnitUid == input.UnitUid &&
                            x.ReadingDefUid == input.ReadingDefUid &&
                            (isEmptyWorkOrder || x.OrderNo != input.OrderNo) &&
                            x.IsStock == input.IsStock &&
                            x.IsWorkOrder == input.IsWorkOrder &&
                            x.StartedOnUtc <= receivedOn &&
                            x.EndedOnUtc == null)
                .ToListAsync(cancellationToken);

            return Map<System.Collections.Generic.List<MesWorkOrderDto>>(entity);
        }

        public async Task<System.Collections.Generic.List<MesWorkOrderDto>> GetAnyUnfinishedAsync(Guid tenantId, Guid instanceId, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            // Wider than the unit-level queries: every open order of the tenant and instance is
            // returned, whatever its unit, reading definition or type flags.
            var entity = await db.WorkOrders
                .AsNoTracking()
                .Where(x => x.TenantId == tenantId)
                .Where(x => x.InstanceId == instanceId)
                .Where(x => x.EndedOnUtc == null)
                .ToListAsync(cancellationToken);

            return Map<System.Collections.Generic.List<MesWorkOrderDto>>(entity);
        }

        public async Task<MesWorkOrderDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            var entity = await db.WorkOrders.FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
            if (entity == null) return null;
            return Map<MesWorkOrderDto>(entity);
        }

        public async Task<MesWorkOrderDto> CreateAsync(ReadingPayload input, MesWorkOrderCreateDto dto, CancellationToken cancellationToken = default)
        {
            // StartedOnUtc is the reading's receive time and StartedOnSystemTimeUtc is the service
            // clock now, so both times are kept. The order number is the text of the reading's
            // value, and the type and stock-cycle fields come from the dto unchanged.
            var entity = new MesWorkOrderEntity
            {
                Id = _guidGen.Create(),
                TenantId = input.TenantId,
                InstanceId = input.InstanceId,
                DeviceUid = input.DeviceUid,
                UnitUid = input.UnitUid,
                ReadingDefUid = input.ReadingDefUid,
                StartedOnUtc = input.ReceivedOnUtc,
                StartedOnSystemTimeUtc = NwTimeService.UtcNow,
                EndedOnUtc = null,
                OrderNo = input?.Value?.ToString(),
                IsStock = dto.IsStock,
                IsWorkOrder = dto.IsWorkOrder,
                IsUnitOn = dto.IsUnitOn,
                Purge = false,
                Sync = true,

                StockCycle = dto.StockCycle,
                StockCycleType = dto.StockCycleType,
                StockCycleDurationType = dto.StockCycleDurationType
            };

            await using var db = CreateDb();
            db.WorkOrders.Add(entity);
            await db.SaveChangesAsync(cancellationToken);
            return Map<MesWorkOrderDto>(entity);
        }

        public async Task<bool> CreateOrUpdateAsync(System.Collections.Generic.List<MesExternalWorkOrderPayload> workOrders)
        {
            // A null list and a list where no entry has an Order both give a count of 0, so the
            // method returns false without opening a database.
            var validWorkOrders = workOrders?.Where(x => x.Order != null)?.ToList();
            if ((validWorkOrders?.Count ?? 0) <= 0)
            {
                return false;
            }

            await using var db = CreateDb();

            foreach (var payload in validWorkOrders)
            {
                // Payloads with Stock are merged as stock orders, the rest as work orders.
                if (payload != null)
                {
                    // The external order and stock id conditions are each tied to that id not
                    // being blank; the unit location and an empty ReadingDefUid always apply. Rows
                    // added earlier in this loop are not saved yet, so this query cannot find
                    // them; two payloads with the same external id in one batch each add a row.
                    var wo = await db.WorkOrders
                        .WhereIf(!string.IsNullOrWhiteSpace(payload.Order.ExternalId), x => x.ExternalId == payload.Order.ExternalId)
                        .WhereIf(!string.IsNullOrWhiteSpace(payload.StockExternalId), x => x.StockExternalId == payload.StockExternalId)
                        .Where(x => x.InstanceId == payload.Unit.InstanceId)
                        .Where(x => x.DeviceUid == payload.Unit.DeviceUid)
                        .Where(x => x.UnitUid == payload.Unit.UnitUid)
                        .Where(x => x.ReadingDefUid == Guid.Empty)
                        .FirstOrDefaultAsync();

                    // A new row gets only its identity and creation fields here; everything else
                    // is set below, on new and existing rows alike.
                    if (wo == null)
                    {
                        wo = new MesWorkOrderEntity
                        {
                            Id = _guidGen.Create(),
                            TenantId = payload.Unit.TenantId,
                            InstanceId = payload.Unit.InstanceId,
                            DeviceUid = payload.Unit.DeviceUid,
                            UnitUid = payload.Unit.UnitUid,
                            ReadingDefUid = Guid.Empty,
                            ExternalId = payload.Order.ExternalId,
                            StartedOnSystemTimeUtc = NwTimeService.UtcNow
                        };

                        db.WorkOrders.Add(wo);
                    }

                    // With Stock the order becomes a stock order numbered by StockNo; otherwise a
                    // work order numbered by OrderNo.
                    wo.OrderNo = payload.Stock != null ? payload.Stock.StockNo : payload.Order.OrderNo;
                    // IsStock and IsWorkOrder are always set as opposites here.
                    wo.IsStock = payload.Stock != null;
                    wo.IsWorkOrder = payload.Stock == null;
                    wo.Description = payload.Order.Description;
                    wo.ExternalGroupCode = payload.Order.ExternalGroupCode;
                    wo.DisplayName = payload.Order.DisplayName;
                    // Start and end times are overwritten from the payload each time, so a payload
                    // with an end time closes the order; Purge and Sync are not touched here,
                    // unlike in UpdateAsync.
                    wo.StartedOnUtc = payload.Order.StartedOnUtc;
                    wo.EndedOnUtc = payload.Order.EndedOnUtc;
                    // This is null without Stock, which clears a stock id stored by an earlier
                    // merge.
                    wo.StockExternalId = payload.Stock?.StockExternalId;

                    // Stock-cycle fields change only for a valid cycle; otherwise an existing row
                    // keeps its previous values.
                    if (payload.StockCycle?.IsValid == true)
                    {
                        wo.StockCycle = payload.StockCycle.Duration;
                        wo.StockCycleType = payload.StockCycle.Type.Code();
                        wo.StockCycleDurationType = payload.StockCycle.DurationType.Code();
                    }
                }
            }

            // One save commits every add and change in the batch. It returns true only if at least
            // one row was written, so a batch that matches stored values exactly returns false.
            var si = await db.SaveChangesAsync();
            return si > 0;
        }

        public virtual async Task<MesWorkOrderDto> UpdateAsync(MesWorkOrderDto input, CancellationToken cancellationToken = default)
        {
            await using var db = CreateDb();
            // The id must match together with tenant, instance, unit and reading definition, and
            // the query is tracked so that the mapped changes are saved.
            var entity = await db.WorkOrders
                .FirstOrDefaultAsync(x => x.Id == input.Id && x.TenantId == input.TenantId && x.InstanceId == input.InstanceId && x.UnitUid == input.UnitUid && x.ReadingDefUid == input.ReadingDefUid, cancellationToken);

            if (entity == null) return null;

            _mapper.Map(input, entity);

            // As with test-production records, an order that has an end time after mapping is
            // flagged for sync and purge, and the flags are not cleared for open orders.
            if (entity.EndedOnUtc.HasValue)
            {
                entity.Sync = true;
                entity.Purge = true;
            }

            await db.SaveChangesAsync(cancellationToken);
            return Map<MesWorkOrderDto>(entity);
        }
    }
}
