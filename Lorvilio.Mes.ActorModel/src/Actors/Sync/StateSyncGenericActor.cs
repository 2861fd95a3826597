/*
 * Periodically pushes local rows of one entity type to a remote state-sync service and removes
 * remote records for rows marked for removal. A periodic timer started in PreStart sends
 * AttemptEasyMesSync to the actor itself, and each tick runs SyncAsync and then RemoveAsync with a
 * fresh database context. Both passes handle rows in timestamp order, one row per save, and an
 * unexpected failure ends the pass so the remaining rows wait for the next tick. The service scope
 * created in the constructor is owned by the actor and disposed when it stops.
 */
using Akka.Actor;
using Akka.Event;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Lorvilio.Mes.ActorModel.Messages;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Actors.Sync {
    /// <summary>
    /// TEntity supplies the Sync, Remove, Purge, RemoteId and Timestamp flags that choose the work,
    /// and TDto is the shape mapped from an entity and sent to the sync service.
    /// </summary>
    public class StateSyncGenericActor<TEntity, TDto> : ReceiveActor, IWithTimers
        where TEntity : class, IStateSyncEntity, IEntity
        where TDto : class, IStateSyncDtoBase {
        private readonly ILoggingAdapter _log = Context.GetLogger();
        /// <summary>
        /// Created per actor instance in the constructor; its services live until PostStop disposes
        /// it.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly MesConfig _config;
        private readonly MesDbConfig _mesDbConfig;
        private readonly IActorRef _self;
        private readonly IActorRef _parent;
        private readonly ActorSystem _sys;
        private readonly IMesStateSyncService _syncService;

        public ITimerScheduler Timers { get; set; }

        /// <summary>
        /// The same key starts the timer in PreStart and cancels it in AroundPostStop.
        /// </summary>
        private string _timerKey = "easy_mes_sqlite_sync_timer_" + nameof(TEntity);

        public StateSyncGenericActor(IServiceProvider sp) {
            _self = Self;
            _parent = Context.Parent;
            _sys = Context.System;
            _scope = sp.CreateScope();
            _config = _scope.ServiceProvider.GetRequiredService<MesConfig>();
            _mesDbConfig = _scope.ServiceProvider.GetRequiredService<MesDbConfig>();
            _syncService = _scope.ServiceProvider.GetRequiredService<IMesStateSyncService>();

            // ReceiveAsync holds back further messages until the handler's task completes, so a
            // slow tick is not overlapped by the next timer message.
            ReceiveAsync<AttemptEasyMesSync>(HandleAttemptEasyMesSyncAsync);
        }

        /// <summary>
        /// Sync runs first, so a row flagged with both Purge and Remove is pushed, kept with its
        /// new RemoteId, and then deleted remotely and locally in the same tick.
        /// </summary>
        private async Task HandleAttemptEasyMesSyncAsync(AttemptEasyMesSync message) {
            await SyncAsync();
            await RemoveAsync();
        }

        private async Task SyncAsync() {
            var tName = typeof(TEntity).Name;
            var sName = typeof(TDto).Name;
            _log.Debug("Start state sync '{0}' => '{1}'", tName, sName);
            try {
                // Each pass opens its own context from the database config rather than from the
                // scoped services.
                await using var db = new MesDbContext(_mesDbConfig.Provider, _mesDbConfig.ConnectionString);
                DbSet<TEntity> dbSet = db.Set<TEntity>();
                // Only ids and timestamps are read untracked; each row is then loaded tracked so
                // that SaveChangesAsync writes one row at a time.
                List<IdValueTuple<Guid, DateTimeOffset?>> ids = await dbSet.AsNoTracking()
                    .Where(x => x.Sync)
                    .Select(x => new IdValueTuple<Guid, DateTimeOffset?>(x.Id, x.Timestamp))
                    .ToListAsync();

                _log.Debug("Will sync state for {0} entities '{1}' => '{2}'", ids.Count, tName, sName);

                // Nulls sort first with the default comparer, so rows without a timestamp are
                // pushed before all others.
                var idsSorted = ids.OrderBy(x => x.Timestamp);
                foreach (var entityId in idsSorted) {
                    TEntity? entity = await dbSet.FirstOrDefaultAsync(e => e.Id == entityId.Id);
                    if (entity is null) {
                        _log.Error($"Entity with id '{entityId}' not found. Skip sync state for entity '{tName}' => '{sName}'");
                        continue;
                    }

                    var syncOk = false;
                    // A null RemoteId and Guid.Empty both count as new, which decides whether a
                    // failed local save leads to a remote delete below.
                    var isNew = entity.RemoteId.GetValueOrDefault() == Guid.Empty;
                    Guid newId = Guid.Empty;
                    try {
                        var dto = (TDto)MapperProvider.Instance.Mapper.Map<TDto>(entity);
                        newId = await _syncService.SyncAsync(dto);

                        // With Purge set and Remove clear, the row is dropped once the remote side
                        // has it; with both set, the row stays so RemoveAsync can find it by its
                        // RemoteId.
                        if (entity.Purge && !entity.Remove) {
                            dbSet.Remove(entity); //scrub row if 'Purge' is set
                        } else {
                            entity.RemoteId = newId; //assign new id (new or existing), can corrupt id references in pkey tables... 
                            entity.Sync = false; //do not attempt to sync again
                        }

                        await db.SaveChangesAsync();
                        syncOk = true;
                    } catch (DbUpdateConcurrencyException dbEx) {
                        _log.Error(dbEx, $"Concurrency error! Can not sync state entity '{tName}' => '{sName}'");
                    } catch (Exception ex) {
                        _log.Error(ex, $"Can not sync state entity '{tName}' => '{sName}'");
                    }

                    // Example: a new row gets remote id X, then SaveChangesAsync fails; the remote
                    // record X is deleted so the next tick, which sees the row unchanged, does not
                    // create a second remote copy.
                    if (isNew && !syncOk && newId != Guid.Empty) {
                        _log.Warning($"Sync to remote completed but local state update failed! Will attempt to delete remote record for '{tName}' => '{sName}'");
                        try {
                            await _syncService.DeleteAsync<TDto>(newId);
                        } catch (Exception ex) {
                            _log.Error(ex, $"Can not delete remote record '{tName}' => '{sName}', RemoteId='{newId}'");
                        }
                    }

                    // Stopping on the first failure keeps later rows from being pushed ahead of an
                    // earlier one; the failed row is retried first on the next tick.
                    if (!syncOk) {
                        break;
                    }
                }
            } catch (Exception ex) {
                // Failures here come from opening the context or running the id query; the pass
                // ends and the next tick tries again.
                _log.Error(ex, $"Can not sync state entity '{tName}' => '{sName}'");
            }

            _log.Debug("Sync state completed '{0}' => '{1}'", tName, sName);
        }

        private async Task RemoveAsync() {
            var tName = typeof(TEntity).Name;
            var sName = typeof(TDto).Name;
            _log.Debug("Start remote remove sync '{0}' => '{1}'", tName, sName);

            try {
                await using var db = new MesDbContext(_mesDbConfig.Provider, _mesDbConfig.ConnectionString);
                DbSet<TEntity> dbSet = db.Set<TEntity>();
                // Rows flagged Remove but never pushed have no RemoteId and are left out, so they
                // get no remote call.
                List<IdValueTuple<Guid, DateTimeOffset?>> ids = await dbSet.AsNoTracking()
                    .Where(x => x.Remove)
                    .Where(x => x.RemoteId != null)
                    .Select(x => new IdValueTuple<Guid, DateTimeOffset?>(x.Id, x.Timestamp))
                    .ToListAsync();

                _log.Debug("Will remove remote records for {0} entities '{1}' => '{2}'", ids.Count, tName, sName);

                var idsSorted = ids.OrderBy(x => x.Timestamp);
                foreach (var entityId in idsSorted) {
                    TEntity? entity = await dbSet.FirstOrDefaultAsync(e => e.Id == entityId.Id);
                    if (entity is null) {
                        _log.Error($"Entity with id '{entityId}' not found. Skip sync remove for entity '{tName}' => '{sName}'");
                        continue;
                    }

                    try {
                        // The remote delete runs before the local row is deleted and saved, so a
                        // failed remote delete keeps the row for the next tick.
                        await _syncService.DeleteAsync<TDto>(entity.RemoteId.Value);
                        dbSet.Remove(entity);
                        await db.SaveChangesAsync();
                    } catch (DbUpdateConcurrencyException dbEx) {
                        _log.Error(dbEx, $"Concurrency error! Can not sync (delete) state entity '{tName}' => '{sName}'");
                    } catch (Exception ex) {
                        _log.Error(ex, $"Can not sync (delete) state entity '{tName}' => '{sName}'");
                        break;
                    }
                }
            } catch (Exception ex) {
                _log.Error(ex, $"Can not sync state entity '{tName}' => '{sName}'");
            }

            _log.Debug("Sync state completed '{0}' => '{1}'", tName, sName);
        }

        protected override void PreStart() {
            // Falls back to 5000 ms when the config is absent or the value is not positive, e.g. 0
            // becomes 5000; the first tick fires after 10 ms.
            int syncInterval = _config?.EasyThingsSync.IntervalInMilliseconds ?? 5000;
            syncInterval = syncInterval <= 0 ? 5000 : syncInterval;
            TimeSpan syncIntervalTs = TimeSpan.FromMilliseconds(syncInterval);
            TimeSpan startTs = TimeSpan.FromMilliseconds(10);
            Timers?.StartPeriodicTimer(_timerKey, new AttemptEasyMesSync(), startTs, syncIntervalTs);
        }

        protected override void PostStop() {
            // Releases the scope and the services resolved from it in the constructor.
            _scope?.Dispose();
        }
        public override void AroundPostStop() {
            // The timer is cancelled before the base stop handling so no further ticks are queued
            // for the stopping actor.
            Timers?.Cancel(_timerKey);
            base.AroundPostStop();
        }
    }
}
