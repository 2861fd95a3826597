/*
 * Makes the updated_on and reset_on columns of lorvilio_mes_counter_status accept NULL in the
 * SQLite schema, and can undo that change. Entity Framework Core runs Up when applying this
 * migration and Down when reverting it. It places this step among the others by the identifier in
 * the Migration attribute. Both columns keep TEXT storage and the DateTimeOffset type; only their
 * nullability changes. BuildTargetModel records the six-table entity model as it stands once Up
 * has run, and the provider reads it as the schema for this step.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext, so only that context's
    /// migrations include it. The Migration identifier must stay unique among them, and migrations
    /// are ordered by their identifiers.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230124150340_CounterStatus_UpdateOn_ResetOn_Nullable")]
    public class
        CounterStatusUpdateOnResetOnNullable : Microsoft.EntityFrameworkCore.Migrations
                                                   .Migration
    {
        /// <summary>
        /// SQLite cannot change a column's nullability in place. The provider therefore carries out
        /// each AlterColumn by building a new table, copying the rows across and replacing the old
        /// table, so existing values come through as they were.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // oldClrType and oldType describe the column before the change. Because type and
            // storage are identical on both sides, the only difference the provider acts on is
            // dropping NOT NULL.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // Same change for reset_on on the same table. It does not depend on the updated_on
            // operation, and either column could be relaxed on its own.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");
        }

        /// <summary>
        /// Puts NOT NULL back on both columns, reversing Up. Each column also gets a default value,
        /// so inserts that leave the column out still produce a non-null value.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The default is January 1 of year 1 at midnight with a zero offset, which equals
            // DateTimeOffset.MinValue. oldNullable true tells the provider the column is leaving a
            // nullable state, so the rebuilt table carries the constraint again.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "TEXT",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // reset_on gets the same NOT NULL restoration and the same minimum-date default as
            // updated_on.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "TEXT",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);
        }

        /// <summary>
        /// Describes every entity, column, key and index as they stand after Up. The SQLite
        /// provider reads this model when it has to rebuild lorvilio_mes_counter_status, so it must
        /// match the schema Up produces. For that reason, later entity changes go in a new
        /// migration rather than here.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The proxy annotations record that lazy-loading proxies are on and change-tracking
            // proxies are off. They shape runtime behaviour only and add nothing to the schema.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Every entity below maps its CLR property names to snake_case columns through
            // HasColumnName. Renaming a property therefore leaves the database untouched, but
            // renaming a column needs a migration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
            {
                // Guid keys marked ValueGeneratedOnAdd receive a new Guid from Entity Framework
                // when inserted with the default value. No database-side generator is involved,
                // and the same holds for every Id in this model.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                // Nullable CLR types such as int? map to nullable columns. Non-nullable ones, such
                // as IsArray and StartedOnUtc, map to NOT NULL columns.
                b.Property<int?>("DurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("duration_milliseconds");

                // The SQLite provider stores DateTimeOffset as TEXT, keeping the offset. The
                // property EndedOnUtc maps to ended_on without the suffix, as StartedOnUtc maps to
                // started_on.
                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("ended_on");

                b.Property<int?>("Index")
                    .HasColumnType("INTEGER")
                    .HasColumnName("index");

                // bool maps to INTEGER holding 0 or 1, because SQLite has no boolean column type.
                b.Property<bool>("IsArray")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_array");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<DateTimeOffset>("StartedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.Property<string>("Value")
                    .HasColumnType("TEXT")
                    .HasColumnName("value");

                b.HasKey("Id");

                b.ToTable("lorvilio_mes_alert");
            });

            // Counter slices keep double readings as REAL, SQLite's 8-byte floating point, so a
            // double round-trips without loss.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<double?>("AnomalyPrevValue")
                    .HasColumnType("REAL")
                    .HasColumnName("anomaly_prev_value");

                b.Property<double?>("AnomalyValue")
                    .HasColumnType("REAL")
                    .HasColumnName("anomaly_value");

                b.Property<double>("CurrentValue")
                    .HasColumnType("REAL")
                    .HasColumnName("current_value");

                b.Property<string>("Hint")
                    .HasColumnType("TEXT")
                    .HasColumnName("hint");

                b.Property<int?>("Index")
                    .HasColumnType("INTEGER")
                    .HasColumnName("index");

                b.Property<bool?>("IsPotentialAnomaly")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_potential_anomaly");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                b.Property<string>("MeasureUnit")
                    .HasColumnType("TEXT")
                    .HasColumnName("measure_unit");

                b.Property<double>("PrevValue")
                    .HasColumnType("REAL")
                    .HasColumnName("prev_value");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<DateTimeOffset>("ReceivedOn")
                    .HasColumnType("TEXT")
                    .HasColumnName("received_on");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<string>("SignalType")
                    .HasColumnType("TEXT")
                    .HasColumnName("signal_type");

                b.Property<DateTimeOffset>("SliceOn")
                    .HasColumnType("TEXT")
                    .HasColumnName("slice_on");

                b.Property<bool>("Sync")
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<string>("TriggeredBy")
                    .HasColumnType("TEXT")
                    .HasColumnName("triggered_by");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.Property<double>("Value")
                    .HasColumnType("REAL")
                    .HasColumnName("value");

                b.HasKey("Id");

                // This non-unique index serves lookups that filter from its left end: TenantId
                // alone, then TenantId with UnitUid, and so on down to SliceOn. A query that
                // leaves out TenantId cannot seek on it. Repeated combinations and NULLs in
                // TenantId or Index are allowed.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice");
            });

            // Counter status has no SliceOn or ReceivedOn, unlike CounterSlice. Instead it carries
            // IsPulse, ResetOn and UpdatedOn.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<double>("CurrentValue")
                    .HasColumnType("REAL")
                    .HasColumnName("current_value");

                b.Property<int?>("Index")
                    .HasColumnType("INTEGER")
                    .HasColumnName("index");

                b.Property<bool>("IsPulse")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_pulse");

                b.Property<string>("MeasureUnit")
                    .HasColumnType("TEXT")
                    .HasColumnName("measure_unit");

                b.Property<double>("PrevValue")
                    .HasColumnType("REAL")
                    .HasColumnName("prev_value");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                // ResetOn is DateTimeOffset? here, matching the nullable reset_on column that Up
                // produces.
                b.Property<DateTimeOffset?>("ResetOn")
                    .HasColumnType("TEXT")
                    .HasColumnName("reset_on");

                b.Property<string>("SignalType")
                    .HasColumnType("TEXT")
                    .HasColumnName("signal_type");

                b.Property<bool>("Sync")
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                // UpdatedOn is nullable for the same reason, mirroring the updated_on change in
                // Up.
                b.Property<DateTimeOffset?>("UpdatedOn")
                    .HasColumnType("TEXT")
                    .HasColumnName("updated_on");

                b.HasKey("Id");

                // This index has the same first four columns as the CounterSlice index. A lookup
                // by tenant, unit, reading definition and index therefore has the same shape
                // against both tables.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status");
            });

            // Stoppage and StoppageSlice share most columns. Only Stoppage has the NOT NULL
            // UsedPlannedDurationMilliseconds, and only StoppageSlice has DurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("ended_on");

                b.Property<bool>("IsPlanned")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_planned");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                // Millisecond durations are int, so the largest value is 2,147,483,647 ms, about
                // 24.8 days.
                b.Property<int?>("PlannedDurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("planned_duration_milliseconds");

                b.Property<int?>("Priority")
                    .HasColumnType("INTEGER")
                    .HasColumnName("priority");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<DateTimeOffset>("StartedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<string>("TriggeredBy")
                    .HasColumnType("TEXT")
                    .HasColumnName("triggered_by");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                // Being a non-nullable int, this column is NOT NULL. Inserts must supply a value,
                // with 0 being the CLR default.
                b.Property<int>("UsedPlannedDurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // Filters on planned or unplanned stoppages, then on priority, can seek on this
                // index. Matching rows are then read in start order.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                // This second index serves lookups by tenant, unit and reading definition,
                // independent of the planned and priority index.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage");
            });

            // Stoppage slices use the same two index shapes as Stoppage, so queries written for
            // one table seek the same way on the other.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<int?>("DurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("duration_milliseconds");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("ended_on");

                b.Property<bool>("IsPlanned")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_planned");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                b.Property<int?>("PlannedDurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("planned_duration_milliseconds");

                b.Property<int?>("Priority")
                    .HasColumnType("INTEGER")
                    .HasColumnName("priority");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<DateTimeOffset>("StartedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<string>("TriggeredBy")
                    .HasColumnType("TEXT")
                    .HasColumnName("triggered_by");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.HasKey("Id");

                // The column order matches the Stoppage index, so IsPlanned must be part of the
                // filter before Priority or StartedOnUtc can narrow the seek.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage_slice");
            });

            // Work orders combine order fields such as OrderNo with stock fields. All of the stock
            // columns except is_stock are nullable.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<int?>("DurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("duration_milliseconds");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("ended_on");

                b.Property<bool>("IsStock")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_stock");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                b.Property<bool>("IsWorkOrder")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_work_order");

                b.Property<string>("OrderNo")
                    .HasColumnType("TEXT")
                    .HasColumnName("order_no");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                // The property Source maps to the column stock_source, one of the places where the
                // CLR and column names differ beyond casing. Raw SQL must use stock_source.
                b.Property<string>("Source")
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_source");

                b.Property<DateTimeOffset>("StartedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("started_on");

                b.Property<double?>("StockCycle")
                    .HasColumnType("REAL")
                    .HasColumnName("stock_cycle");

                b.Property<string>("StockCycleType")
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_cycle_type");

                // HasMaxLength(255) is recorded in the model, but SQLite does not enforce lengths
                // on TEXT. Longer strings are stored as given unless the application checks them.
                b.Property<string>("StockExternalId")
                    .HasMaxLength(255)
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_external_id");

                b.Property<bool>("Sync")
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.HasKey("Id");

                // This index supports finding a work order by its external id within a tenant. It
                // is not unique, so two rows may hold the same pair, and rows with NULL in either
                // column are indexed too.
                b.HasIndex("TenantId", "StockExternalId");

                // Same tenant, unit and reading definition index shape as Stoppage and
                // StoppageSlice.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                // Table names all share the lorvilio_mes_ prefix. Here the name is workorder,
                // written as one word, unlike stoppage_slice and counter_status.
                b.ToTable("lorvilio_mes_workorder");
            });
        }
    }
}
