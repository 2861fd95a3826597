/*
 * Passes start, heartbeat and last-heartbeat calls, keyed by tenant and instance, straight to the
 * injected IMesSystemStatusDataStore. That store is a database or EasyThings API store, depending
 * on DataStoreType.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Stores;

namespace Lorvilio.Mes.Core
{
	public class MesSystemStatusStateService
	{
		private readonly ILogger _log;
		private readonly IMesSystemStatusDataStore _store;

		public MesSystemStatusStateService(IMesSystemStatusDataStore store, ILogger<MesSystemStatusStateService> logger)
		{
			_log = logger;
			_store = store;
		}

		/// <summary>
		/// Each method awaits the store call directly, so store exceptions reach the caller
		/// unchanged.
		/// </summary>
		public async Task PerformStartAsync(Guid tenantId, Guid instanceId)
		{
			await _store.PerformStartAsync(tenantId, instanceId);
		}

		public async Task HeartbeatAsync(Guid tenantId, Guid instanceId)
		{
			await _store.HeartbeatAsync(tenantId, instanceId);
		}

		public async Task<DateTimeOffset?> GetLastHeartbeatAsync(Guid tenantId, Guid instanceId)
		{
			return await _store.GetLastHeartbeatAsync(tenantId, instanceId);
		}

	}
}
