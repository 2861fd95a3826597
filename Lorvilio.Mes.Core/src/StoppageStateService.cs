/*
 * Tracks machine stoppages and the time slices that divide a unit's downtime between them, saving
 * both through a stoppage store and raising events as each starts or ends. A start reading creates
 * a stoppage, and a slice for it when the unit has no open slice or the new stoppage outranks the
 * open one, whose slice is then ended. An end reading closes the matching slice and stoppage, then
 * opens a slice for the next stoppage the store returns. EndSliceAsync serves all three paths and
 * splits a planned slice where its stoppage's planned allowance runs out. ForceEnd closes open
 * slices and then open stoppages, estimating end times from the last heartbeat.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Model.Mappings;
using Lorvilio.NightWatch.Models;
using TimeService = Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.Core
{
	public class StoppageStateService
	{
		private readonly ILogger _log;
		private readonly IStoppageDataStore _store;
		private readonly IMesSystemStatusDataStore _mesStateStore;
		private readonly IMapper _mapper;

		/// <summary>
		/// These events are invoked directly on the processing call, so a handler's exception
		/// propagates out of the Process or ForceEnd method that raised it.
		/// </summary>
		public event EventHandler<MesStoppageSliceDto>? SliceEnded;
		public event EventHandler<MesStoppageSliceDto>? SliceStarted;
		public event EventHandler<MesStoppageDto>? StoppageEnded;
		public event EventHandler<MesStoppageDto>? StoppageStarted;

		/// <summary>
		/// One flag for the whole service instance, set by unit-status start and end readings and
		/// copied onto every stoppage and slice created afterwards.
		/// </summary>
		private bool _isUnitOn { get; set; } = true;

		public StoppageStateService(
			IStoppageDataStore store,
			IMesSystemStatusDataStore mesStateStore,
			ILogger<StoppageStateService> logger)
		{
			_log = logger;
			_store = store;
			_mesStateStore = mesStateStore;
			_mapper = MapperProvider.Instance.Mapper;
		}

		/// <summary>
		/// Returns false only when no stoppage is passed and none unfinished matches the slice; a
		/// failed store update is logged and still returns true, so callers raise SliceEnded
		/// anyway.
		/// </summary>
		private async Task<bool> EndSliceAsync(MesStoppageSliceDto slice, DateTimeOffset endOn, MesStoppageDto? stoppage = null, CancellationToken cancellationToken = default)
		{
			// A caller that passes the stoppage saves it afterwards; one looked up here is saved here.
			var saveStoppage = stoppage == null;
			if (stoppage == null)
			{
				_log.LogDebug("Slice not provided will try to get unfinished stoppage");
				MesStoppageGetUnfinishedDto criteria = new()
				{
					TenantId = slice.TenantId,
					InstanceId = slice.InstanceId,
					UnitUid = slice.UnitUid,
					ReadingDefUid = slice.ReadingDefUid
				};
				stoppage = await _store.GetUnfinishedStoppageAsync(criteria, cancellationToken);

				if (stoppage == null)
				{
					_log.LogWarning("Can not end slice. No unfinished stoppage record exists matching with the stoppage slice");
					return false;
				}
			}
			slice.EndedOnUtc = endOn;
			// For example, a slice started 90 seconds before endOn gets a duration of 90000 ms; a
			// split below may shorten it again.
			slice.DurationMilliseconds = (slice.EndedOnUtc.Value - slice.StartedOnUtc).TotalMilliseconds;

			// Unplanned slices, and stoppages with no planned allowance, are saved as they are
			// with no allowance bookkeeping, and the stoppage is not updated.
			if (!slice.IsPlanned || !stoppage.PlannedDurationMilliseconds.HasValue)
			{
				_log.LogDebug("Will end stoppage slice without splitting");

				if (await _store.UpdateSliceAsync(slice, cancellationToken: cancellationToken) == null)
				{
					_log.LogWarning("Stoppage slice can not be updated/ended");
				}

				return true;
			}

			var totalPlannedDuration = (slice.DurationMilliseconds + stoppage.UsedPlannedDurationMilliseconds);
			bool willExceedPlannedDuration = totalPlannedDuration > stoppage.PlannedDurationMilliseconds;

			// Worked example: planned 600000 ms, used 400000 ms, slice 300000 ms gives 700000 >
			// 600000 with 200000 still left, so it splits. Had 600000 already been used, nothing
			// would be left and the whole slice turns unplanned.
			bool willSplit = willExceedPlannedDuration && ((stoppage.PlannedDurationMilliseconds - stoppage.UsedPlannedDurationMilliseconds) > 0);
			bool willConvertToUnplanned = willExceedPlannedDuration && !willSplit;

			MesStoppageSliceCreateDto? unplannedSlice = null;
			if (willSplit)
			{
				_log.LogDebug("Will split planned stoppage");

				// exceedingDuration holds the allowance still left (200000 in the example), which
				// becomes the planned part; newSlicedDuration is the rest (100000), used by the
				// unplanned slice.
				var exceedingDuration = stoppage.PlannedDurationMilliseconds.Value - stoppage.UsedPlannedDurationMilliseconds;
				var newSlicedDuration = slice.DurationMilliseconds - exceedingDuration;

				stoppage.UsedPlannedDurationMilliseconds += exceedingDuration;

				slice.DurationMilliseconds = exceedingDuration;
				slice.EndedOnUtc = slice.StartedOnUtc.AddMilliseconds(exceedingDuration);

				// The unplanned slice copies the shortened slice, then takes over from the moment
				// the planned part ends and runs to the original endOn.
				unplannedSlice = _mapper.Map<MesStoppageSliceCreateDto>(slice);
				unplannedSlice.DurationMilliseconds = newSlicedDuration;
				unplannedSlice.StartedOnUtc = slice.EndedOnUtc.Value;
				unplannedSlice.EndedOnUtc = endOn;
				unplannedSlice.IsPlanned = false;
				unplannedSlice.IsTestProd = slice.IsTestProd;
			}
			else if (willConvertToUnplanned)
			{
				_log.LogDebug("Will convert stoppage to unplanned");

				// No allowance is left, so the whole slice is reclassified and the used total is
				// set to the planned total.
				stoppage.UsedPlannedDurationMilliseconds = stoppage.PlannedDurationMilliseconds.Value;
				slice.IsPlanned = false;
			}
			else
			{
				_log.LogDebug("Will increment used planned duration for stoppage");
				// The slice fits within the allowance, so all of its duration counts as planned.
				stoppage.UsedPlannedDurationMilliseconds += slice.DurationMilliseconds.GetValueOrDefault();
			}

			// Saved after the adjustments so the stored slice holds the shortened or reclassified
			// version.
			if (await _store.UpdateSliceAsync(slice, cancellationToken: cancellationToken) == null)
			{
				_log.LogWarning("Stoppage slice can not be updated");
			}

			// The used planned duration is stored here when the caller ends only the slice (a
			// preempting stoppage, a force end), so later slices of this stoppage see it.
			if (saveStoppage && await _store.UpdateStoppageAsync(stoppage, cancellationToken) == null)
			{
				_log.LogWarning("Stoppage used planned duration can not be updated");
			}

			// Created after the planned part is saved so the two slices meet at the split time
			// without overlapping.
			if (unplannedSlice != null)
			{
				_log.LogDebug("Will create unplanned stoppage slice");
				if (await _store.CreateStoppageSliceAsync(unplannedSlice, cancellationToken) == null)
				{
					_log.LogWarning("Unplanned stoppage slice can not be created");
				}
			}

			return true;
		}

		/// <summary>
		/// Returns null for a null or already ended stoppage or a failed update; on failure the
		/// passed object still keeps the new EndedOnUtc.
		/// </summary>
		private async Task<MesStoppageDto?> EndStoppageAsync(MesStoppageDto? stoppage, DateTimeOffset endOnUtc, CancellationToken cancellationToken = default)
		{
			if (stoppage == null || stoppage?.EndedOnUtc != null)
			{
				return null;
			}
			stoppage.EndedOnUtc = endOnUtc;

			var updatedStoppag = await _store.UpdateStoppageAsync(stoppage, cancellationToken);
			if (updatedStoppag == null)
			{
				_log.LogWarning("Stoppage can not be ended");
				return null;
			}

			return updatedStoppag;
		}

		public async Task<bool> ProcessUndefinedStoppageAsync(bool start, Guid tenantId, Guid instanceId, Guid unitUid, DateTimeOffset receivedOn, CancellationToken cancellationToken = default)
		{
			// A fixed reading definition id puts every undefined stoppage of a unit under one
			// signal, so a later end matches the unfinished stoppage the start created.
			var readingDefUid = new Guid("00000000-0000-0000-0000-000000000001");

			// A synthetic stop signal: a value of 1 equals StopStartValue and 0 equals
			// StopEndValue, and its priority is the lowest int value.
			var undefinedStoppageReading = new ReadingPayload(null)
			{
				TenantId = tenantId,
				InstanceId = instanceId,
				UnitUid = unitUid,
				ReadingDefUid = readingDefUid,
				ReadingDefName = "Undefined Stoppage",
				ReadingDefExtraProps = new()
				{
					SignalTypeEnum = Lorvilio.NightWatch.Models.NwSignalTypes.STOP,
					StopStartValue = "1",
					StopEndValue = "0",
					SignalPriority = int.MinValue,
				},
				ReceivedOnUtc = receivedOn,
				ReceivedOnSystemTimeUtc = TimeService.NwTimeService.UtcNow,
				Value = start ? 1d : 0d,
				ValueType = "double"
			};

			if (start)
			{
				return await ProcessStoppageStartAsync(undefinedStoppageReading, cancellationToken);
			}

			return await ProcessStoppageEndAsync(undefinedStoppageReading, cancellationToken);
		}

		/// <summary>
		/// Returns false when this signal already has an unfinished stoppage or a new slice can't
		/// be created; it returns true even when the stoppage gets no slice.
		/// </summary>
		public async Task<bool> ProcessStoppageStartAsync(ReadingPayload reading, CancellationToken cancellationToken = default)
		{
			bool isUnitStatusSignal = reading.IsUnitStatus();

			// Update unit on/off state
			var receivedOnUtc = reading.ReceivedOnUtc;
			// A unit-status stoppage that starts marks the unit as off before the stoppage is
			// created, so the new records carry IsUnitOn = false.
			if (isUnitStatusSignal)
			{
				if (reading.IsSignalStarted())
				{
					_isUnitOn = false;
				}
			}

			var stoppage = await _store.GetUnfinishedStoppageAsync(new()
			{
				TenantId = reading.TenantId,
				InstanceId = reading.InstanceId,
				UnitUid = reading.UnitUid,
				ReadingDefUid = reading.ReadingDefUid,
			}, cancellationToken);

			if (stoppage != null)
			{
				_log.LogWarning("Will not process stoppage start signal. There is already a started stoppage for this signal");
				return false;
			}

			// Unit-status stoppages are never planned, take the lowest priority and are marked
			// "USS"; the test-production flag comes from the global unit state for this reading.
			MesStoppageCreateDto createDto = new()
			{
				IsPlanned = isUnitStatusSignal ? false : reading.IsPlanned(),
				PlannedDurationMilliseconds = reading.ReadingDefExtraProps.StoppagePlannedDurationMilliseconds,
				Priority = isUnitStatusSignal ? int.MinValue : reading.ReadingDefExtraProps?.SignalPriority,
				TriggeredBy = isUnitStatusSignal ? "USS" : null,
				IsUnitOn = _isUnitOn,
				IsTestProd = MesGlobalUnitStateManager.Instance[reading]?.IsTestProd
			};

			var stoppag = await _store.CreateStoppageAsync(reading, createDto, cancellationToken);
			StoppageStarted?.Invoke(this, stoppag);

			MesUnitCriteriaDto criteria = new()
			{
				TenantId = reading.TenantId,
				InstanceId = reading.InstanceId,
				UnitUid = reading.UnitUid,
			};

			// The open slice is looked up for the whole unit, not this signal, since a unit's
			// downtime is sliced across its competing stoppages.
			var currentSlice = await _store.GetUnfinishedSliceForUnitAsync(criteria, cancellationToken);

			MesStoppageSliceCreateFromStoppageDto createSliceDto = new()
			{
				TenantId = reading.TenantId,
				InstanceId = reading.InstanceId,
				UnitUid = reading.UnitUid,
				ReadingDefUid = reading.ReadingDefUid,

				StoppageId = stoppag.Id,

				IsUnitOn = _isUnitOn,

				StartedOnUtc = currentSlice != null ? receivedOnUtc : null,
				StartedOnSystemTimeUtc = currentSlice != null ? TimeService.NwTimeService.UtcNow : null,

				IsTestProd = MesGlobalUnitStateManager.Instance[reading]?.IsTestProd,

				ExcludeFromOee = reading.ReadingDefExtraProps?.ExcludeFromOee ?? false
			};

			if (currentSlice == null)
			{
				_log.LogDebug("Will create new stoppage slice");
				var stoppageSlice = await _store.CreateSliceFromStoppageAsync(createSliceDto, cancellationToken);
				if (stoppageSlice == null)
				{
					_log.LogWarning("Stoppage slice can not be created");
					return false;
				}

				SliceStarted?.Invoke(this, stoppageSlice);
			}
			else if (stoppag.HasHigherPriorityThan(currentSlice))
			{
				_log.LogDebug("Will finish continuing stoppage slice and start a new slice");

				if (await EndSliceAsync(currentSlice, receivedOnUtc))
				{
					SliceEnded?.Invoke(this, currentSlice);
				}

				var stoppageSlice = await _store.CreateSliceFromStoppageAsync(createSliceDto, cancellationToken);
				if (stoppageSlice == null)
				{
					_log.LogWarning("Stoppage slice can not be created");
					return false;
				}

				SliceStarted?.Invoke(this, stoppageSlice);
			}
			else
			{
				// The stoppage is recorded without a slice; ProcessStoppageEndAsync can give it
				// one later through GetNextStoppageAsync when the open stoppage ends.
				_log.LogWarning("No stoppage slices created or processed");
			}

			return true;
		}

		/// <summary>
		/// Returns false when no unfinished stoppage matches the signal, the end precedes the
		/// start, or a stoppage with no slice fails to end; otherwise true.
		/// </summary>
		public async Task<bool> ProcessStoppageEndAsync(ReadingPayload reading, CancellationToken cancellationToken = default)
		{
			var readingReceivedOn = reading.ReceivedOnUtc;
			var isUnitStatusSignal = reading.IsUnitStatus();

			var stoppage = await _store.GetUnfinishedStoppageAsync(new MesStoppageGetUnfinishedDto
			{
				TenantId = reading.TenantId,
				InstanceId = reading.InstanceId,
				UnitUid = reading.UnitUid,
				ReadingDefUid = reading.ReadingDefUid,
			}, cancellationToken: cancellationToken);

			if (stoppage == null)
			{
				_log.LogWarning("Do not process stoppage end signal. Start signal not found");
				return false;
			}
			else if (stoppage.StartedOnUtc > readingReceivedOn)
			{
				_log.LogWarning($"Do not process stoppage end signal. Stoppage.StartedOnUtc='{stoppage.StartedOnUtc}' is greater than reading.ReceivedOnUtc='{readingReceivedOn}'");
				return false;
			}

			// The unit is marked on again when its unit-status stoppage ends, before the next slice
			// is created, so that slice carries the new state.
			if (isUnitStatusSignal)
			{
				if (reading.IsSignalEnded())
				{
					_isUnitOn = true;
				}
			}

			MesStoppageGetUnfinishedSliceDto unfinishedSliceDto = new()
			{
				TenantId = reading.TenantId,
				InstanceId = reading.InstanceId,
				UnitUid = reading.UnitUid,
				ReadingDefUid = reading.ReadingDefUid,
				ReceivedOnUtc = readingReceivedOn
			};
			// The slice is looked up for this signal with the reading time, unlike the unit-wide
			// lookup on start.
			var slice = await _store.GetUnfinishedSliceAsync(unfinishedSliceDto, cancellationToken);

			// A stoppage without an open slice, such as one waiting behind a higher priority
			// slice, is just ended.
			if (slice == null)
			{
				_log.LogDebug("No stoppage slice to end. Will end signal and return");
				var endedStoppageSlice = await EndStoppageAsync(stoppage, readingReceivedOn, cancellationToken);

				if (endedStoppageSlice == null)
				{
					return false;
				}

				StoppageEnded?.Invoke(this, endedStoppageSlice);
				return true;
			}

			_log.LogDebug("Will end stoppage slice and end stoppage");
			// The stoppage is passed in, so EndSliceAsync does not save it; EndStoppageAsync below
			// stores the used allowance and end time in one update.
			if (await EndSliceAsync(slice, readingReceivedOn, stoppage))
			{
				SliceEnded?.Invoke(this, slice);
			}

			var endedStoppagee = await EndStoppageAsync(stoppage, readingReceivedOn, cancellationToken);
			if (endedStoppagee != null)
			{
				StoppageEnded?.Invoke(this, stoppage);
			}

			// Check for next or continuing stoppages
			MesStoppageGetNextDto nextSlice = new()
			{
				TenantId = reading.TenantId,
				InstanceId = reading.InstanceId,
				UnitUid = reading.UnitUid
			};
			// After this stoppage closes, the store picks the unit's next unfinished stoppage, and
			// its slice starts at this reading's time.
			var nextStoppage = await _store.GetNextStoppageAsync(nextSlice, cancellationToken);

			if (nextStoppage != null)
			{
				_log.LogDebug("Next unfinished stoppage found. Will create slice for this stoppage");

				MesStoppageSliceCreateFromStoppageDto createSliceDto = new()
				{
					TenantId = reading.TenantId,
					InstanceId = reading.InstanceId,
					UnitUid = reading.UnitUid,

					StoppageId = nextStoppage.Id,
					ReadingDefUid = nextStoppage.ReadingDefUid,

					IsUnitOn = _isUnitOn,
					StartedOnUtc = readingReceivedOn,
					StartedOnSystemTimeUtc = TimeService.NwTimeService.UtcNow,
					IsTestProd = MesGlobalUnitStateManager.Instance[reading]?.IsTestProd,
					ExcludeFromOee = nextStoppage.ExcludeFromOee
				};

				var nextStoppageSlice = await _store.CreateSliceFromStoppageAsync(createSliceDto, cancellationToken);
				if (nextStoppageSlice != null)
				{
					SliceStarted?.Invoke(this, nextStoppageSlice);
				}
			}
			else
			{
				_log.LogDebug("No unfinished next stoppage found. Will not create a new slice");
			}

			return true;
		}

		/// <summary>
		/// Slices are ended before stoppages because EndSliceAsync looks up each slice's unfinished
		/// stoppage, which must still be open then.
		/// </summary>
		public async Task ForceEndAsync(Guid tenantId, Guid instanceId, Guid? unitUid, CancellationToken cancellationToken = default)
		{
			var heartbeatOn = await _mesStateStore.GetLastHeartbeatAsync(tenantId, instanceId);

			await ForceEndSlicesAsync(tenantId, instanceId, unitUid, heartbeatOn, cancellationToken);
			await ForceEndStoppagesAsync(tenantId, instanceId, unitUid, heartbeatOn, cancellationToken);
		}

		private async Task ForceEndSlicesAsync(Guid tenantId, Guid instanceId, Guid? unitUid, DateTimeOffset? lastSeenOnlineOnUtc, CancellationToken cancellationToken = default)
		{
			var slices = await _store.GetUnfinishedSlicesAsync(tenantId, instanceId, unitUid, cancellationToken);
			// With no heartbeat on record the current system time is used as the last moment
			// online.
			var lastOnlineOn = lastSeenOnlineOnUtc ?? TimeService.NwTimeService.UtcNow;
			foreach (var slice in slices)
			{
				if (slice.StartedOnSystemTimeUtc != null)
				{
					// The elapsed system time is added to the reading-time start: started at
					// 10:00:00 reading time and 10:00:02 system time, a last heartbeat at 10:05:02
					// gives an end of 10:05:00. Slices without a system start time are left open.
					var endOn = slice.StartedOnUtc.AddMilliseconds((lastOnlineOn - slice.StartedOnSystemTimeUtc.Value).TotalMilliseconds);
					if (await EndSliceAsync(slice, endOn))
					{
						SliceEnded?.Invoke(this, slice);
					}
				}
			}
		}

		private async Task ForceEndStoppagesAsync(Guid tenantId, Guid instanceId, Guid? unitUid, DateTimeOffset? lastSeenOnlineOnUtc, CancellationToken cancellationToken = default)
		{
			var stoppages = await _store.GetUnfinishedStoppagesAsync(tenantId, instanceId, unitUid, cancellationToken);
			var lastOnlineOn = lastSeenOnlineOnUtc ?? TimeService.NwTimeService.UtcNow;
			foreach (var stoppage in stoppages)
			{
				if (stoppage.StartedOnSystemTimeUtc != null)
				{
					var endOn = stoppage.StartedOnUtc.AddMilliseconds((lastOnlineOn - stoppage.StartedOnSystemTimeUtc.Value).TotalMilliseconds);

					// Notify if stoppage was changed
					var updatedStoppage = await EndStoppageAsync(stoppage, endOn, cancellationToken);
					// EndStoppageAsync returns null for stoppages already ended or not saved, so
					// the event fires only for stoppages this call closed.
					if (updatedStoppage?.EndedOnUtc == endOn)
					{
						StoppageEnded?.Invoke(this, stoppage);
					}
				}
			}
		}
	}
}
