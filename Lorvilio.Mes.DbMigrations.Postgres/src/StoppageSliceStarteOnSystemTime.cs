/*
 * Adds a nullable started_on_system column of type timestamp with time zone to both the stoppage
 * and stoppage-slice tables, and drops both columns again on rollback. EF Core's migration runner
 * executes Up and Down against PostgreSQL. BuildTargetModel is never run as SQL: it records the
 * full MesDbContext model as it stands once this migration is applied, and the tooling compares
 * that snapshot with the current model to work out the next migration. In the snapshot, Stoppage
 * and StoppageSlice each carry a StartedOnSystemTimeUtc property mapped to the new column, so the
 * three methods must agree.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext. The identifier in the Migration
    /// attribute sorts with the other migrations' identifiers, and that order decides when EF Core
    /// applies this one.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230126102040_Stoppage_Slice_StarteOn_SystemTime")]
    public class StoppageSliceStarteOnSystemTime : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing slice rows get NULL and no default value or
            // backfill is needed for the column to be added.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice",
                type: "timestamp with time zone",
                nullable: true);

            // This is the same column on the parent stoppage table, with the same type and
            // nullability, so both tables map to the shared StartedOnSystemTimeUtc property shape
            // recorded in the target model.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage",
                type: "timestamp with time zone",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values already written to this column. The two drops are
            // independent: no index or key in the target model uses started_on_system, so nothing
            // has to be removed first.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice");

            // This drop mirrors the second AddColumn in Up. Together the two drops return both
            // tables to their schema from before this migration.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // These annotations describe the model, not the schema. The proxy flags record
            // lazy-loading proxies on and change-tracking proxies off. The identifier limit of 63
            // matches PostgreSQL's maximum identifier length, which EF Core uses when it generates
            // names for keys and indexes.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // This records the Npgsql convention that integer keys become identity-by-default
            // columns. Every key shown here is a uuid, so no column in this snapshot picks up that
            // convention.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Each Entity block maps a CLR type by its full name, with no compile-time reference
            // to the class. The snapshot therefore still builds if the entity type is later
            // renamed or changed.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd marks the key as generated when an entity is first
                    // added. For a Guid key left empty, EF Core fills in a value itself before the
                    // insert.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Durations are stored as a 32-bit integer of milliseconds. The largest
                    // storable value is 2,147,483,647 ms, roughly 24.8 days, and NULL is allowed.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    // The CLR name carries a Utc suffix but the column is plain ended_on. It is
                    // nullable, so a row can exist with a start time but no end time yet.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<bool>("IsArray")
                        .HasColumnType("boolean")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    // No IsRequired call appears, so this text column accepts NULL, like every
                    // string column in this snapshot.
                    b.Property<string>("Value")
                        .HasColumnType("text")
                        .HasColumnName("value");

                    // Id is the only key. Apart from it, the alert table has no index in this
                    // model.
                    b.HasKey("Id");

                    // This is the physical table name. Each entity here follows the lorvilio_mes_
                    // prefix with a snake_case name.
                    b.ToTable("lorvilio_mes_alert");
                });

            // The counter-slice mapping keeps both the current and previous reading, plus optional
            // anomaly values, in one row per slice.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Both anomaly columns are nullable doubles, so a slice with no anomaly data
                    // simply leaves them NULL.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    b.Property<string>("Hint")
                        .HasColumnType("text")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("boolean")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("text")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("text")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("double precision")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // This composite index is non-unique, and its column order matters. A query
                    // filtering on TenantId and UnitUid, or those plus ReadingDefUid, can use it
                    // as a leading prefix. A query filtering only on SliceOn cannot seek on it,
                    // because SliceOn comes last.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // The counter-status mapping holds one current/previous value pair per reading, along
            // with a nullable reset time and a nullable last-update time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("boolean")
                        .HasColumnName("is_pulse");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("text")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // ResetOn is nullable, so a status row that has never been reset keeps NULL
                    // here.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index covers the first four columns of the counter-slice index, in the
                    // same order, so lookups by tenant, unit, reading definition and index share
                    // one access pattern across both tables.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // The Stoppage mapping holds the stoppage's own start and end times, planned-duration
            // columns, and the new system start time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("integer")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // This property is the model side of the column added in Up. Its nullable
                    // DateTimeOffset matches nullable: true there, and removing either side
                    // without the other would make the next migration diff non-empty.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("text")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    // Unlike the nullable planned duration above it, this integer is non-nullable,
                    // so every stoppage row needs a value, and the same 2,147,483,647 ms ceiling
                    // applies.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Leading with IsPlanned and Priority lets queries that first filter planned
                    // versus unplanned and by priority seek directly and then range over
                    // StartedOnUtc. Since Priority is nullable, rows without a priority are
                    // indexed too.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // This index serves lookups scoped to a tenant, unit and reading definition,
                    // and the same index exists on the slice table.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice repeats most of Stoppage's columns but adds a nullable duration and
            // has no used-planned-duration column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("integer")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // This is the slice-table counterpart of the new column, mapped to the same
                    // column name as on Stoppage so both tables stay aligned with Up.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("text")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // These two indexes repeat the stoppage table's indexes column for column, so
                    // equivalent queries on slices get the same access paths.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // The WorkOrder mapping covers both orders and stock entries in one table, told apart
            // by the IsWorkOrder and IsStock flags.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsStock")
                        .HasColumnType("boolean")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("boolean")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("text")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // The CLR property Source maps to the column stock_source. Queries written in
                    // raw SQL must use the column name, not the property name.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("double precision")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_type");

                    // HasMaxLength(255) together with character varying(255) makes PostgreSQL
                    // reject any value longer than 255 characters on insert or update.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This non-unique index supports looking up work orders by external stock
                    // identifier within a tenant. Because it is not unique, duplicate external ids
                    // are still allowed.
                    b.HasIndex("TenantId", "StockExternalId");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // This is the last entity in the snapshot. The warnings restored after it are
                    // obsolete-member warnings, which are suppressed only for this generated model
                    // code.
                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
