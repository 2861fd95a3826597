/*
 * Provides helpers for MES processing of reading payloads: ranking stoppages, building a payload
 * key from a counter slice, and filtering counters and stoppages before use. The filters drop
 * readings marked MesDoNotProcess, and ApplyStoppageDiscard then removes the counters that started
 * stoppages name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.NightWatch.Models;
namespace Lorvilio.Mes.Model
{
    public static class MesExtensions
    {
        #region Stoppage priority

        /// <summary>
        /// A null Priority counts as Int32.MaxValue, so it outranks any set priority. For example,
        /// if both are planned, the first has no priority and the second has 5, the result is true.
        /// </summary>
        public static bool HasHigherPriorityThan(this MesStoppageDto first, MesStoppageSliceDto second) {
            // When only the first is planned, we look at the type of the stoppage (planned > unplanned);
            if (first.IsPlanned && !second.IsPlanned) return true;
            // When both are of the same type, we look at their priorities;
            if (first.IsPlanned == second.IsPlanned && (first.Priority ?? Int32.MaxValue) > (second.Priority ?? Int32.MaxValue)) return true;
            // When both have the same priority, we look at their order when the stoppage started;
            if (first.IsPlanned == second.IsPlanned && (first.Priority ?? Int32.MaxValue) == (second.Priority ?? Int32.MaxValue))
                return first.StartedOnUtc <= second.StartedOnUtc;
            // This is reached when only the second is planned or when the first has the lower
            // priority.
            return false;
        }
        
        #endregion

        /// <summary>
        /// Returns null for a null slice. The key uses Guid.Empty in its third slot, "" for a
        /// missing measure unit and -1 for a missing index.
        /// </summary>
        public static ReadingPayloadKey Key(this MesCounterSliceDto value) {
            return value == null ? null : new ReadingPayloadKey(
                value.TenantId, 
                value.InstanceId, 
                Guid.Empty, 
                value.UnitUid, 
                value.ReadingDefUid, 
                value.MeasureUnit ?? "",
                value.Index ?? -1
            );
        }
        
        /// <summary>
        /// Never returns null: a null source yields an empty list.
        /// </summary>
        public static List<ReadingPayload> FilterCounters(
            this IEnumerable<ReadingPayload> readings, 
            Func<ReadingPayload, bool> filter = null
        ) => readings
            ?.Where(r => r.IsAnyCounter() && (filter == null || filter.Invoke(r)))
            ?.Where(r => !(r.ReadingDefExtraProps?.MesDoNotProcess ?? false))
            ?.ToList()
            ?? new List<ReadingPayload>();
        
        public static List<ReadingPayload> FilterStoppages(
            this IEnumerable<ReadingPayload> readings, 
            Func<ReadingPayload, bool> filter = null
        ) => readings
            ?.Where(r => r.IsStoppage() && (filter == null || filter.Invoke(r)))
            ?.Where(r => !(r.ReadingDefExtraProps?.MesDoNotProcess ?? false))
            ?.ToList()
            ?? new List<ReadingPayload>();

        public static List<ReadingPayload> ApplyStoppageDiscard(
            this IEnumerable<ReadingPayload> counters, 
            IEnumerable<ReadingPayload> stoppages
        ) {
            // Null means there are no counters to pass on, both for empty input and when any
            // started stoppage discards all counters.
            if ((counters?.Count() ?? 0) <= 0) return null;
            if (stoppages?.Any(x => 
                    x.IsStoppage() && 
                    x.IsSignalStarted() && 
                    (x.ReadingDefExtraProps?.DiscardAllCounters ?? false)) ?? false
                ) return null;

            // Collects the counter reading-definition uids listed by every started stoppage.
            // Duplicates do no harm because the list is only used with Contains.
            var discardedUids = stoppages?
                .Where(r => r.IsStoppage() && r.IsSignalStarted())
                .Where(r => (r.ReadingDefExtraProps?.DiscardCounterUids?.Count ?? 0) > 0)
                .SelectMany(r => r.ReadingDefExtraProps.DiscardCounterUids)
                .ToList();
            
            if (discardedUids?.Count > 0) 
                return counters.Where(r => !discardedUids.Contains(r.ReadingDefUid)).ToList();
            
            return counters.ToList();
        }
        
    }
}
