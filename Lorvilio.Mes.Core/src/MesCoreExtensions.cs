/*
 * Registers the MES services in a dependency-injection container from a MesConfig.
 * ConfigureCoreMes is the public entry point. It skips everything when the config is null or
 * DeploymentType is None. Otherwise it registers the config and the definitions cache, then runs
 * the store, state-service and state-sync helpers in that order. DataStoreType picks between the
 * database stores (MesDb) and the EasyThings API stores (EasyMesApi): each store helper returns
 * without registering anything unless its type matches. Database migrations run at once during
 * registration, not when services are resolved.
 */
using System;
using System.Linq;
using Lorvilio.Mes.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.Model.Stores;
using Serilog;
using Lorvilio.Mes.Data;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.DataStore.Db;
using Lorvilio.Mes.DataStore.EasyMesApi;
using Lorvilio.Mes.DataStore.EasyMesApi.Stores;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.Mes.Sync.EasyMes;

namespace Lorvilio.Mes.Core
{
	public static class MesCoreExtensions
	{
		/// <summary>
		/// T only sets the logging context. Any exception from the helpers, including a failed
		/// migration, is logged and rethrown, so startup stops instead of going on with part of the
		/// registrations done.
		/// </summary>
		public static void ConfigureCoreMes<T>(this IServiceCollection services, MesConfig mesConfig)
		{
			var _log = Log.Logger.ForContext<T>();

			if (mesConfig == null || mesConfig.DeploymentType == MesDeploymentTypes.None)
			{
				_log.Information("Skip configuring Core MES services. MES configuration section is null or deployment model set to MesDeploymentTypes.None");
				return;
			}

			try
			{
				_log.Information("Configuring Core MES Services");

				_log.Information("Adding Mes Configuration");
				// Registered as a singleton instance, so every service that resolves MesConfig
				// gets this same object.
				services.AddSingleton(mesConfig);

				// Transient, so each definitions store built below receives its own new cache
				// instance rather than a shared one.
				services.AddTransient<MesDefinitionsCache>();

				_log.Information("Configuring Core MES database stores");
				// At most one of these two store helpers registers anything for a given
				// DataStoreType. With neither, the GetRequiredService<ICounterSliceDataStore>
				// calls in the counter slice factories throw at resolution time.
				services.ConfigureMesDatabaseStores(mesConfig);

				_log.Information("Configuring EasyMES state stores");
				services.ConfigureEasyThingsDataStores(mesConfig);

				_log.Information("Configuring Core MES state services");
				services.ConfigureCoreMesStateServices(mesConfig);

				_log.Information("Configuring EasyMES state sync service");
				services.ConfigureEasyMesStateSyncService(mesConfig);
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Can not configure Core MES services");
				throw;
			}
		}

		/// <summary>
		/// State services are registered whatever the store type and rely on the store interfaces
		/// registered by the helpers above.
		/// </summary>
		private static void ConfigureCoreMesStateServices(this IServiceCollection services, MesConfig mesConfig)
		{
			services.AddTransient<AlertStateService>();
			services.AddTransient<StoppageStateService>();

			// Dereferences CounterSlice, so a missing CounterSlice section throws here, and
			// ConfigureCoreMes logs and rethrows it. Both branches hand the same registered store
			// to the service and differ only in the concrete type and the logger category.
			if (mesConfig.CounterSlice.UseCachedStateService)
				services.AddTransient<ICounterSliceStateService>(sp =>
				{
					var store = sp.GetRequiredService<ICounterSliceDataStore>();
					var logger = sp.GetRequiredService<ILogger<CounterSliceCachedStateService>>();
					return new CounterSliceCachedStateService(store, logger);
				});
			else
				services.AddTransient<ICounterSliceStateService>(sp =>
				{
					var store = sp.GetRequiredService<ICounterSliceDataStore>();
					var logger = sp.GetRequiredService<ILogger<CounterSliceStateService>>();
					return new CounterSliceStateService(store, logger);
				});
			services.AddTransient<CounterStatusStateService>();
			services.AddTransient<WorkOrderStateService>();
			services.AddTransient<TestProductionStateService>();
			services.AddTransient<MesSystemStatusStateService>();
		}

		private static void ConfigureMesDatabaseStores(this IServiceCollection services, MesConfig mesConfig)
		{
			if (mesConfig.DataStoreType != StateStoreTypes.MesDb)
				return;

			var stateStoreConfig = mesConfig.DbDataStore;

			// Picks the entry whose Key matches DatabaseKey by Equal_Invariant_CI, with a null
			// DatabaseKey falling back to "default". If no entry matches, dbConfig is null and the
			// next step throws NullReferenceException.
			var dbConfig = stateStoreConfig.Databases.FirstOrDefault(x => x.Key.Equal_Invariant_CI(stateStoreConfig.DatabaseKey ?? "default"));

			var dbContextOptionsBuilder = new DbContextOptionsBuilder<MesDbContext>();
			dbContextOptionsBuilder.UseMesDbContext(dbConfig.Provider, dbConfig.ConnectionString);

			// DeploymentType is never None here, because ConfigureCoreMes has already returned for
			// None. So only ExecuteMigrations decides: null or true migrates, and false skips it.
			var applyMigrations = mesConfig.DeploymentType != MesDeploymentTypes.None && (dbConfig.ExecuteMigrations ?? true);
			if (applyMigrations)
				using (var dbContext = new MesDbContext(dbContextOptionsBuilder.Options))
					dbContext.Database.Migrate();

			services.AddSingleton(dbConfig);

			// Each factory captures the same dbConfig instance and builds a new store on every
			// resolution.
			services.AddTransient<IAlertDataStore>(sp => new DbMesAlertDataStore(dbConfig));

			services.AddTransient<ICounterSliceDataStore>(sp => new DbMesCounterSliceDataStore(dbConfig));
			services.AddTransient<ICounterStatusDataStore>(sp => new DbMesCounterStatusDataStore(dbConfig));

			services.AddTransient<IStoppageDataStore>(sp => new DbMesStoppageDataStore(dbConfig));

			services.AddTransient<IWorkOrderDataStore>(sp => new DbMesWorkOrderDataStore(dbConfig));

			services.AddTransient<ITestProductionDataStore>(sp => new DbMesTestProductionDataStore(dbConfig));
			services.AddTransient<IMesSystemStatusDataStore>(sp => new DbMesSystemStatusDataStore(dbConfig));

			// PingEnabled is read on each resolution, not at registration; when it is false or the
			// section is missing, DefaultPingService is used.
			services.AddTransient<IPingService>(sp => stateStoreConfig?.PingEnabled == true
				? new DbMesPingService(dbConfig)
				: new DefaultPingService());

			services.AddTransient<IDefinitionsDataStore>(sp =>
			{
				var _definitionsCache = sp.GetService<MesDefinitionsCache>();
				var _definitionsLogger = sp.GetService<ILogger<DbMesDefinitionsDataStore>>();

				return new DbMesDefinitionsDataStore(dbConfig, _definitionsCache, _definitionsLogger);
			});

		}

		private static void ConfigureEasyThingsDataStores(this IServiceCollection services, MesConfig mesConfig)
		{
			// Mirrors the database helper, but every store gets its config and authenticator from
			// the container, not from a captured value.
			if (mesConfig.DataStoreType != StateStoreTypes.EasyMesApi)
				return;

			services.AddSingleton(mesConfig.EasyThingsDataStore);
			services.AddSingleton(mesConfig.EasyThingsDataStore.IdentityClient);

			// Singleton, so all EasyThings stores resolved from this container share one
			// authenticator instance.
			services.AddSingleton<EasyThingsMesDataStoreApiAuthenticator>();

			services.AddTransient<IAlertDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesAlertDataStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<ICounterSliceDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesCounterSliceDataStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<ICounterStatusDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesCounterStatusDataStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<IStoppageDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesStoppageStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<IWorkOrderDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesWorkOrderDataStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<ITestProductionDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesTestProductionDataStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<IMesSystemStatusDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				return new EasyThingsMesSystemStatusDataStore(sp.GetService<EasyThingsMesDataStoreConfig>(), etAuthenticator);
			});

			services.AddTransient<IDefinitionsDataStore>(sp =>
			{
				var etAuthenticator = sp.GetService<EasyThingsMesDataStoreApiAuthenticator>();
				var etConfig = sp.GetService<EasyThingsMesDataStoreConfig>();
				var _definitionsCache = sp.GetService<MesDefinitionsCache>();
				var _definitionsLogger = sp.GetService<ILogger<EasyThingsMesDefinitionsDataStore>>();

				return new EasyThingsMesDefinitionsDataStore(etConfig, etAuthenticator, _definitionsCache, _definitionsLogger);
			});

			// The closure captures mesConfig, so PingEnabled is read from that object each time an
			// IPingService is resolved.
			services.AddTransient<IPingService>(sp => mesConfig?.EasyThingsDataStore?.PingEnabled == true
				? new EasyThingsMesPingService(sp.GetService<EasyThingsMesDataStoreConfig>(), sp.GetService<EasyThingsMesDataStoreApiAuthenticator>())
				: new DefaultPingService());
		}

		private static void ConfigureEasyMesStateSyncService(this IServiceCollection services, MesConfig mesConfig)
		{
			// A sync service is only added for MesDb stores whose selected database uses the
			// Sqlite provider; in every other setup no IMesStateSyncService is registered.
			if (mesConfig?.DataStoreType != StateStoreTypes.MesDb)
				return;

			var stateStoreConfig = mesConfig.DbDataStore;

			// Uses the same key lookup as the store helper. The null-conditional yields a null
			// provider when no entry matches, and the check below then returns.
			var stateStore = stateStoreConfig.Databases.FirstOrDefault(x => x.Key.Equal_Invariant_CI(stateStoreConfig.DatabaseKey ?? "default"))?.Provider;

			if (stateStore != SupportedDatabases.Sqlite)
				return;

			switch (mesConfig.StateSyncServiceType)
			{
				case StateSyncServiceTypes.None:
					return;

				case StateSyncServiceTypes.Database:
					// The sync database is migrated like the store, unless its ExecuteMigrations is false.
					var syncOptionsBuilder = new DbContextOptionsBuilder<MesDbContext>();
					syncOptionsBuilder.UseMesDbContext(mesConfig.DbSync.Provider, mesConfig.DbSync.ConnectionString);
					if (mesConfig.DbSync.ExecuteMigrations ?? true)
						using (var dbContext = new MesDbContext(syncOptionsBuilder.Options))
							dbContext.Database.Migrate();
					// The factory below resolves its config from the container by type, so this
					// registration must stay in place alongside it.
					services.AddSingleton(mesConfig.DbSync);
					services.AddTransient<IMesStateSyncService>(sp => new DbMesSystemStatusSyncService(sp.GetRequiredService<SyncDbConfig>()));
					break;

				case StateSyncServiceTypes.EasyThings:
					// A separate authenticator type from the data-store one, so sync and store
					// calls don't share authentication state.
					services.AddSingleton<EasyThingsStateSyncApiAuthenticator>();
					services.AddSingleton(mesConfig.EasyThingsSync);
					services.AddSingleton(mesConfig.EasyThingsSync.IdentityClient);
					services.AddTransient<IMesStateSyncService>(sp =>
					{
						var cfg = sp.GetRequiredService<EasyThingsMesSyncConfig>();
						var etClient = sp.GetRequiredService<EasyThingsStateSyncApiAuthenticator>();
						return new EasyThingsMesStateSyncService(cfg, etClient);
					});
					break;

				default:
					// Any other enum value fails registration; ConfigureCoreMes logs and rethrows
					// the exception.
					throw new NotSupportedException($"StateSyncServiceType {mesConfig.StateSyncServiceType} is not supported");
			}
		}
	}
}
