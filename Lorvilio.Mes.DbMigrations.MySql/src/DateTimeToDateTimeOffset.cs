/*
 * Declares a schema migration for the MySQL database used through MesDbContext, together with a
 * snapshot of the entity model as it stands after the migration. The Up and Down methods hold no
 * operations, so applying or reverting it leaves every table unchanged, and the only effect is the
 * migration's row in the migrations history. BuildTargetModel describes six entity types and their
 * tables: alerts, counter slices, counter status, stoppages, stoppage slices and work orders. Each
 * entity maps .NET property types to MySQL column types, names each column in snake case, keys on
 * a Guid, and, except alerts, declares composite indexes.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// Binds this migration to MesDbContext so the tooling applies it only for that context; EF
    /// orders migrations by the id string in the Migration attribute, so its leading digits fix
    /// where this one runs relative to the others.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20221223072926_DateTimeToDateTimeOffset")]
    public class DateTimeToDateTimeOffset : Migration
    {
        /// <summary>
        /// Empty body: no columns are altered when migrating forward, so the DateTimeOffset
        /// properties below use the same datetime(6) column type they are mapped to here.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {

        }

        /// <summary>
        /// Also empty, so rolling back past this migration issues no SQL and only removes its
        /// history entry.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }

        /// <summary>
        /// Records the full entity model as it stands after this migration, which EF uses as the
        /// known state of the model at this point instead of rebuilding it from the entity classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 64 matches MySQL's limit on identifier length, so names EF
            // builds for keys and indexes are kept within 64 characters. The proxy annotations
            // enable lazy-loading proxies while leaving change-tracking proxies off.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alert is the only entity here with no index besides its primary key, so lookups by
            // tenant, unit or reading definition scan the table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Guids are stored as char(36), the 36-character hyphenated text form (32 hex
                    // digits plus 4 hyphens), rather than as binary; every Guid column in this
                    // model uses the same type.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // A nullable int in milliseconds tops out at 2,147,483,647, which is about
                    // 24.8 days (2,147,483,647 / 1000 / 86,400), so longer durations do not fit
                    // this column.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // The property name ends in Utc but the column is named ended_on, so raw SQL
                    // must use the column name; datetime(6) keeps microseconds but the column type
                    // itself holds no time-zone offset. Being nullable, it can stay empty while
                    // the alert has not ended.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    // Booleans map to tinyint(1), MySQL's usual boolean form; non-nullable bools
                    // such as this one give NOT NULL columns, while bool? columns accept NULL.
                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // Unlike ended_on, the start time is a non-nullable DateTimeOffset, so every
                    // alert row must carry one.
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

                    // Here Value is free text stored as longtext, while CounterSlice below stores
                    // its Value as double.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The null second argument leaves the schema unset, so the table is created in
                    // the connection's default database.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // CounterSlice holds paired current and previous readings with optional anomaly
            // values, and carries the widest index in the model.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Both anomaly columns are nullable doubles, so a slice can exist without any
                    // anomaly data, unlike CurrentValue and PrevValue, which are required.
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

                    // MeasureUnit and SignalType are varchar(255) here because both appear in the
                    // index below, and MySQL can index longtext columns only with a prefix length;
                    // compare CounterStatus, where the same properties are longtext and are not
                    // indexed.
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

                    // ReceivedOn and SliceOn are separate required timestamps; only SliceOn takes
                    // part in the index.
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

                    // The seven columns are ordered from the broadest key to the timestamp, so a
                    // query fixing tenant, unit, reading definition, index, signal type and
                    // measure unit can range over SliceOn using the index; a query filtering on
                    // SliceOn alone cannot use it, since MySQL uses only a leading run of the
                    // columns.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // CounterStatus keeps one running value per counter, with current and previous values
            // plus reset and update timestamps.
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

                    // longtext columns, kept out of the index below for the same reason that
                    // CounterSlice uses varchar(255) for these properties.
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

                    // ResetOn and UpdatedOn are both required, so every status row carries both
                    // timestamps.
                    b.Property<DateTimeOffset>("ResetOn")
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

                    b.Property<DateTimeOffset>("UpdatedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index stops at the Index column; since Index is nullable, rows with no
                    // index value still share the same leading tenant, unit and reading-definition
                    // prefix.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Stoppage adds planning fields to the start/end shape used by Alert, and has two
            // indexes serving different access paths.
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

                    // PlannedDurationMilliseconds is nullable, while
                    // UsedPlannedDurationMilliseconds further down is a required int, so the used
                    // amount always has a value even when no plan is set; both share the same
                    // limit of about 24.8 days.
                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    // Priority is nullable, and it is the second column of the first index below.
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

                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Supports lookups by planned flag and priority ordered by start time; for
                    // example, a query with IsPlanned = 1 and Priority = 2 can read the matching
                    // rows in StartedOnUtc order straight from the index.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // A second index for per-tenant, per-unit, per-reading-definition lookups,
                    // independent of the planning index above.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // Maps to its own table, separate from the slice table that follows.
                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // StoppageSlice repeats most Stoppage columns and both of its indexes, but adds
            // DurationMilliseconds and has no used-planned-duration column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Nullable like Alert's duration, with the same upper limit of about 24.8 days
                    // in milliseconds.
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

                    // Same column order as the Stoppage planning index, so the same kind of query
                    // applies to slices.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // Each entity in this model maps to a table prefixed lorvilio_mes_, and the
                    // prefix shows up in the names EF generates for keys and indexes.
                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // WorkOrder pairs an order number with two flags, IsStock and IsWorkOrder, over the
            // same start/end timestamp shape.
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

                    // OrderNo is longtext and not part of any index, so searching by order number
                    // is not supported by an index.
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

                    b.HasKey("Id");

                    // The only secondary index on work orders; filters on OrderNo, IsStock or the
                    // timestamps do not use it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The table name has no underscore between work and order, unlike the other
                    // snake-case names in this model, so SQL must use it exactly as written.
                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
