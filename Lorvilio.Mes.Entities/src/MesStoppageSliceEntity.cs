/*
 * Maps one row of lorvilio_mes_stoppage_slice. It has the same fields as lorvilio_mes_stoppage
 * except the used planned duration, and adds DurationMilliseconds. ShallowCopy gives a duplicate
 * slice that carries every value except its key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_stoppage_slice")]
    public class MesStoppageSliceEntity : IStateSyncEntity, IEntity
    {
        [Column("id")]
        [Key]
        public Guid Id { get; set; }

        [Column("tenant_id")]
        public Guid? TenantId { get; set; }
        [Column("instance_id")]
        public Guid? InstanceId { get; set; }

        [Column("unit_uid")]
        public Guid UnitUid { get; set; }

        [Column("reading_def_uid")]
        public Guid ReadingDefUid { get; set; }

        [Column("started_on")]
        public DateTimeOffset StartedOnUtc { get; set; }

        [Column("started_on_system")]
        public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }

        [Column("ended_on")]
        public DateTimeOffset? EndedOnUtc { get; set; }

        [Column("is_planned")]
        public bool IsPlanned { get; set; }

        [Column("planned_duration_milliseconds")]
        public double? PlannedDurationMilliseconds { get; set; }

        [Column("priority")]
        public int? Priority { get; set; }

        [Column("triggered_by")]
        public string? TriggeredBy { get; set; }

        [Column("is_unit_on")]
        public bool? IsUnitOn { get; set; }

        /// <summary>
        /// Nullable, unlike the required start time. A slice can be saved before its duration is
        /// known.
        /// </summary>
        [Column("duration_milliseconds")]
        public double? DurationMilliseconds { get; set; }

        [Column("is_test_prod")]
        public bool? IsTestProd { get; set; }


        [Column("remote_id")]
        public Guid? RemoteId { get; set; }

        [Column("purge")]
        [ConcurrencyCheck]
        public bool Purge { get; set; }

        [Column("sync")]
        [ConcurrencyCheck]
        public bool Sync { get; set; }

        /// <summary>
        /// Purge, Sync and Remove are concurrency tokens here as well, so a stale copy of these
        /// flags makes the save fail.
        /// </summary>
        [Column("remove")]
        [ConcurrencyCheck]
        public bool Remove { get; set; }


        [NotMapped]
        public DateTimeOffset? Timestamp
        {
            get
            {
                return StartedOnUtc;
            }
        }

        [Column("exclude_from_oee")]
        public bool? ExcludeFromOee { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, including RemoteId, the Purge, Sync and Remove
        /// flags, and the times; only Id is reset. For example, a slice with DurationMilliseconds
        /// 3000 gives a copy with 3000 and Guid.Empty as its Id, and string fields share the same
        /// instances.
        /// </summary>
        public MesStoppageSliceEntity ShallowCopy()
        {
            // The cast cannot fail, because MemberwiseClone returns this instance's runtime type.
            // With lazy-loading proxies that may be a proxy subclass, which still passes the cast.
            // The ! only silences the nullable warning.
            MesStoppageSliceEntity o = (this.MemberwiseClone() as MesStoppageSliceEntity)!;
            o.Id = Guid.Empty;
            return o;
        }
    }
}
