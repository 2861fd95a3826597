/*
 * Maps one row of lorvilio_mes_counter_status: a counter's previous and current values for a unit,
 * reading definition and optional index. It also holds a pulse flag, optional update and reset
 * times, an OEE exclusion flag and the sync flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_counter_status")]
    public class MesCounterStatusEntity : IStateSyncEntity, IEntity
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

        [Column("index")]
        public int? Index { get; set; }

        [Column("signal_type")]
        public string? SignalType { get; set; }

        [Column("measure_unit")]
        public string? MeasureUnit { get; set; }

        /// <summary>
        /// Both values are non-nullable, so a status that never sets them saves 0 for each.
        /// </summary>
        [Column("prev_value")]
        public double PrevValue { get; set; }
        [Column("current_value")]
        public double CurrentValue { get; set; }

        [Column("is_pulse")]
        public bool IsPulse { get; set; }

        [Column("updated_on")]
        public DateTimeOffset? UpdatedOn { get; set; }

        [Column("reset_on")]
        public DateTimeOffset? ResetOn { get; set; }

        [Column("remote_id")]
        public Guid? RemoteId { get; set; }

        /// <summary>
        /// These are concurrency tokens, as in the other sync entities. Updating a status whose
        /// flags another writer changed raises a concurrency exception on save.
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


        [Column("exclude_from_oee")]
        public bool? ExcludeFromOee { get; set; }


        /// <summary>
        /// Returns UpdatedOn, which is nullable. Unlike the alert, stoppage and slice entities,
        /// this Timestamp is null for a row that has no update time.
        /// </summary>
        [NotMapped]
        public DateTimeOffset? Timestamp
        {
            get
            {
                return UpdatedOn;
            }
        }
    }
}
