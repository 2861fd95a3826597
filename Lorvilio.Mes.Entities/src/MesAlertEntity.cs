/*
 * Maps one row of lorvilio_mes_alert: an alert for a unit and reading definition. It holds a start
 * time, an optional end time, the value and duration, and the Purge, Sync and Remove flags shared
 * by the other sync entities.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_alert")]
    public class MesAlertEntity : IStateSyncEntity, IEntity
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

        [Column("ended_on")]
        public DateTimeOffset? EndedOnUtc { get; set; }

        [Column("index")]
        public int? Index { get; set; }

        [Column("is_array")]
        public bool IsArray { get; set; }

        [Column("is_unit_on")]
        public bool? IsUnitOn { get; set; }

        [Column("value")]
        public string? Value { get; set; }

        [Column("duration_milliseconds")]
        public double? DurationMilliseconds { get; set; }

        [Column("remote_id")]
        public Guid? RemoteId { get; set; }

        /// <summary>
        /// Purge, Sync and Remove are concurrency tokens. EF Core puts their loaded values in the
        /// WHERE clause of updates and deletes, so a save fails with a concurrency exception if
        /// another writer changed any of them first.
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
        /// This property is not stored. It returns StartedOnUtc, so for an alert it is never null
        /// even though its type is nullable.
        /// </summary>
        [NotMapped]
        public DateTimeOffset? Timestamp
        {
            get
            {
                return StartedOnUtc;
            }
        }
    }
}
