using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    [DbContext(typeof(MesDbContext))]
    [Migration("20230124150344_CounterStatus_UpdateOn_ResetOn_Nullable")]
    partial class CounterStatusUpdateOnResetOnNullable
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Snapshot of the whole model after this migration; EF Core compares the next
            // migration against it, so it must match the entity mappings exactly.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Guid keys are stored as 36-character text in char(36), not as binary.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Nullable while the alert is still open; ended_on is nullable for the same
                    // reason.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    // bool? keeps three states, so "unit state unknown" stays distinct from off.
                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    // Alerts have no index on tenant, unit or reading definition, unlike the other
                    // tables, so lookups by those columns scan the table.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // longtext columns cannot be indexed without a prefix length, so this value is
                    // not part of any key.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.ToTable("lorvilio_mes_alert");
                });

            // One counter reading at a point in time, kept per slice alongside the single running
            // row in counter status.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Filled only when a reading looks anomalous; otherwise NULL.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Mapped as varchar(255) here, rather than longtext as in counter status, so
                    // it can sit in the composite index below.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<string>("SignalType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("double")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Column order matters: queries must filter on tenant first and then the
                    // following columns, left to right, to use this index; slice_on is last so a
                    // time range works after the equality filters.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Holds the running state of one counter; reset_on and updated_on below are nullable
            // as of this migration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    // Here measure_unit and signal_type are longtext, which is why they are left
                    // out of this table's index.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("longtext")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // NULL means the counter has never been reset; after a rollback such rows hold
                    // the minimum date instead.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // NULL means no update has been recorded yet.
                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // Index is nullable, so rows differing only by a NULL index are not told apart
                    // by equality lookups on this index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // A stoppage interval for a unit; ended_on stays NULL while it is ongoing.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Not nullable, unlike the planned duration, so the row always carries a count
                    // of planned time already used, starting from zero.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Serves lookups of planned or unplanned stoppages by priority, ordered by
                    // start time.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Same columns and indexes as stoppage without the used planned duration, plus
            // duration_milliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Milliseconds in a signed int cap one duration at about 24.8 days
                    // (2,147,483,647 ms).
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsStock")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("longtext")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // The property is named Source but the column is stock_source; renaming either
                    // side changes the mapping.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("double")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_type");

                    // The explicit 255 length keeps this column indexable for the tenant lookup
                    // below.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(255)
                        .HasColumnType("varchar(255)")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Supports finding a stock item by tenant and external id; it is not unique,
                    // so duplicates are allowed.
                    b.HasIndex("TenantId", "StockExternalId");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
