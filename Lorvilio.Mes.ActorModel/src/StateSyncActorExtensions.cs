/*
 * Creates one state-sync actor for each MES entity and DTO pair. This happens only when state sync
 * is enabled, the store type is MesDb, and the configured database provider is SQLite. The actors
 * are children of the given context and are recorded by name in the caller's dictionary, so a
 * repeated call skips pairs that already exist.
 */
using Akka.Actor;
using Lorvilio.Mes.Entities;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.Mes.ActorModel.Actors.Sync;

namespace Lorvilio.Mes.ActorModel
{
    public static class StateSyncActorExtensions
    {   
        public static void CreateStateSyncGenericActors(
          this IUntypedActorContext context,
          MesConfig config,
          Dictionary<string, IActorRef> stateSyncActors)
        {          
          if(config?.ShouldSyncState != true) return;

          // Config is known to be non-null past the first check; this one drops any store type
          // other than MesDb.
          if(config?.DataStoreType != StateStoreTypes.MesDb) return;

          // Only a local SQLite store is synced; ConfigureCoreMes registers the sync service for it alone.
          var stateStoreConfig = config.DbDataStore;
          // Picks the database entry whose key matches DatabaseKey case-insensitively, or
          // "default" when DatabaseKey is null; if nothing matches, the provider is null and the
          // SQLite check below returns.
          var dbProvider = stateStoreConfig.Databases
            .FirstOrDefault(x => x.Key.Equal_Invariant_CI(stateStoreConfig.DatabaseKey ?? "default"))?.Provider;
          if(dbProvider != SupportedDatabases.Sqlite) return;


          context.CreateStateSyncGenericActors<MesStoppageSliceEntity, Model.Dto.Stoppage.MesStoppageSliceSyncStateDto>(stateSyncActors);
          context.CreateStateSyncGenericActors<MesStoppageEntity, Model.Dto.Stoppage.MesStoppageSyncStateDto>(stateSyncActors);
          context.CreateStateSyncGenericActors<MesCounterSliceEntity, Model.Dto.Counter.MesCounterSliceSyncStateDto>(stateSyncActors);
          context.CreateStateSyncGenericActors<MesCounterStatusEntity, Model.Dto.Counter.MesCounterStatusSyncStateDto>(stateSyncActors);
          context.CreateStateSyncGenericActors<MesWorkOrderEntity, Model.Dto.WorkOrder.MesWorkOrderSyncStateDto>(stateSyncActors);          
          context.CreateStateSyncGenericActors<MesAlertEntity, Model.Dto.Alert.MesAlertSyncStateDto>(stateSyncActors);
          context.CreateStateSyncGenericActors<MesTestProductionEntity, Model.Dto.TestProd.MesTestProductionSyncStateDto>(stateSyncActors);
          context.CreateStateSyncGenericActors<MesSystemStatusEntity, Model.Dto.SystemStatus.MesSystemStatusSyncStateDto>(stateSyncActors);
        }


        public static void CreateStateSyncGenericActors<TEntity, TDto>(
          this IUntypedActorContext context,
          Dictionary<string, IActorRef> stateSyncActors) where TEntity: class, IStateSyncEntity, IEntity where TDto: class, IStateSyncDtoBase
        {
          const string _prefix = MesConsts.Names.MesSystemStatusSyncActor;
          // Gives names such as mes_system_status_sync_MesAlertEntity_MesAlertSyncStateDto, one
          // per pair, since Akka rejects two children with the same name.
          var actorName = $"{_prefix}_{typeof(TEntity).Name}_{typeof(TDto).Name}";
          // Skipping a known name avoids that duplicate-name failure when setup runs more than
          // once with the same dictionary.
          if(stateSyncActors.ContainsKey(actorName)) return;
          var props = StateSyncGenericActorFactory.CreateProps<TEntity, TDto>(context.System);
          var actor = context.ActorOf(props, actorName);
          // The dictionary is keyed by the same name given to ActorOf, which keeps the earlier
          // check consistent with the actors that were actually created.
          stateSyncActors[actorName] = actor;
        }
    }
}
