/*
 * Maps one row of lorvilio_mes_counter_slice: one counter reading for a unit, reading definition
 * and optional index. It holds the previous, current and recorded values, optional anomaly values
 * and a hint, and the sync flags. SliceOn and ReceivedOn keep two separate times for the same row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_counter_slice")]
    public class MesCounterSliceEntity : IStateSyncEntity, IEntity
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

        [Column("triggered_by")]
        public string? TriggeredBy { get; set; }

        [Column("measure_unit")]
        public string? MeasureUnit { get; set; }

        /// <summary>
        /// PrevValue, CurrentValue and Value are non-nullable, so an entity that never sets them
        /// saves 0. The anomaly values below can stay null instead.
        /// </summary>
        [Column("prev_value")]
        public double PrevValue { get; set; }
        [Column("current_value")]
        public double CurrentValue { get; set; }
        [Column("value")]
        public double Value { get; set; }

        [Column("anomaly_prev_value")]
        public double? AnomalyPrevValue { get; set; }
        [Column("anomaly_value")]
        public double? AnomalyValue { get; set; }

        [Column("is_potential_anomaly")]
        public bool? IsPotentialAnomaly { get; set; }

        [Column("hint")]
        public string? Hint { get; set; }

        [Column("is_unit_on")]
        public bool? IsUnitOn { get; set; }

        [Column("slice_on")]
        public DateTimeOffset SliceOn { get; set; }

        [Column("received_on")]
        public DateTimeOffset ReceivedOn { get; set; }

        [Column("remote_id")]
        public Guid? RemoteId { get; set; }

        /// <summary>
        /// These are concurrency tokens, as in the other sync entities. Saving a slice fails if
        /// another writer changed any of these flags since it was loaded.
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
        /// This property is not stored. It returns SliceOn, not ReceivedOn.
        /// </summary>
        [NotMapped]
        public DateTimeOffset? Timestamp
        {
            get
            {
                return SliceOn;
            }
        }

        [Column("exclude_from_oee")]
        public bool? ExcludeFromOee { get; set; }
    }
}
