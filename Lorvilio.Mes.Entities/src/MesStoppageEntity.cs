/*
 * Maps one row of lorvilio_mes_stoppage: a stoppage of a unit recorded against a reading
 * definition. It holds a required start time, an optional second start time and an end time. It
 * also carries planned and test-production markers, a priority, planned and used planned
 * durations, an OEE exclusion flag and the sync flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_stoppage")]
    public class MesStoppageEntity : IStateSyncEntity, IEntity
    {
        [Column("id")]
        [Key]
        public Guid Id { get; set; }

        [Column("unit_uid")]
        public Guid UnitUid { get; set; }

        [Column("tenant_id")]
        public Guid? TenantId { get; set; }
        [Column("instance_id")]
        public Guid? InstanceId { get; set; }

        [Column("reading_def_uid")]
        public Guid ReadingDefUid { get; set; }

        [Column("started_on")]
        public DateTimeOffset StartedOnUtc { get; set; }

        /// <summary>
        /// This second start time is nullable, unlike StartedOnUtc, and lives in its own column.
        /// Timestamp does not use it.
        /// </summary>
        [Column("started_on_system")]
        public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }

        [Column("ended_on")]
        public DateTimeOffset? EndedOnUtc { get; set; }

        [Column("is_planned")]
        public bool IsPlanned { get; set; }

        [Column("priority")]
        public int? Priority { get; set; }

        [Column("triggered_by")]
        public string? TriggeredBy { get; set; }

        [Column("is_unit_on")]
        public bool? IsUnitOn { get; set; }

        /// <summary>
        /// The planned duration can be null. The used planned duration below is non-nullable, so it
        /// saves 0 when never set.
        /// </summary>
        [Column("planned_duration_milliseconds")]
        public double? PlannedDurationMilliseconds { get; set; }

        [Column("used_planned_duration_milliseconds")]
        public double UsedPlannedDurationMilliseconds { get; set; }

        [Column("is_test_prod")]
        public bool? IsTestProd { get; set; }

        [Column("remote_id")]
        public Guid? RemoteId { get; set; }

        /// <summary>
        /// These are concurrency tokens, as in the other sync entities. A save fails if another
        /// writer changed any of these flags after this stoppage was loaded.
        /// </summary>
        [Column("purge")]
        [ConcurrencyCheck]
        public bool Purge { get; set; }

        [Column("sync")]
        [ConcurrencyCheck]
        public bool Sync { get; set; }

        [Column("remove")]
        [ConcurrencyCheck]
        public bool Remove { get; set; }

        /// <summary>
        /// This property is not stored. It returns StartedOnUtc, so it is never null.
        /// </summary>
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
    }
}
