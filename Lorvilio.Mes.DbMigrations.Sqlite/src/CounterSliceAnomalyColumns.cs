/*
 * Adds three nullable anomaly columns to the SQLite counter slice table and records the whole
 * schema that results, using the EF Core migrations API. EF Core calls Up when it applies this
 * migration and Down when it reverts past it, so Down undoes exactly what Up does.
 * BuildTargetModel holds no state shared with the other two methods. It describes all six mapped
 * tables (alert, counter slice, counter status, stoppage, stoppage slice and work order) as they
 * stand once Up has run. Only the counter slice entity differs from the schema before this
 * migration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// Migration that adds three nullable anomaly columns to lorvilio_mes_counter_slice. Up and
    /// Down touch only these three columns; every other table and column is described in
    /// BuildTargetModel but left unchanged by this migration.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20221211145347_CounterSliceAnomalyColumns")]
    public class CounterSliceAnomalyColumns : Migration
    {
        /// <summary>
        /// Each column is nullable with no default, so the table needs no backfill: rows that
        /// already exist read NULL in all three columns until application code writes them. A
        /// non-nullable column here would need a default value for those rows.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The REAL type matches the double and double? value columns elsewhere on this table.
            // Together with the mapping of AnomalyPrevValue in BuildTargetModel, it keeps the
            // model and the database in step.
            migrationBuilder.AddColumn<double>(
                name: "anomaly_prev_value",
                table: "lorvilio_mes_counter_slice",
                type: "REAL",
                nullable: true);

            migrationBuilder.AddColumn<double>(
                name: "anomaly_value",
                table: "lorvilio_mes_counter_slice",
                type: "REAL",
                nullable: true);

            // SQLite has no boolean type, so the flag is stored as INTEGER. Being nullable, it has
            // three states: NULL for rows written before this migration or never set, 0 for false
            // and 1 for true.
            migrationBuilder.AddColumn<bool>(
                name: "is_potential_anomaly",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: true);
        }

        /// <summary>
        /// Reverting throws away every value stored in the three columns. Running Up again brings
        /// the columns back empty, as NULL, not with their old data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The three drops are independent of each other. Their order only mirrors Up and has
            // no effect on the result.
            migrationBuilder.DropColumn(
                name: "anomaly_prev_value",
                table: "lorvilio_mes_counter_slice");

            migrationBuilder.DropColumn(
                name: "anomaly_value",
                table: "lorvilio_mes_counter_slice");

            migrationBuilder.DropColumn(
                name: "is_potential_anomaly",
                table: "lorvilio_mes_counter_slice");
        }

        /// <summary>
        /// Entities are named by full type-name strings and properties by name and CLR type. This
        /// keeps the model independent of the current entity classes, so later changes to those
        /// classes do not alter what this migration describes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Every entity in this model follows the same pattern: a Guid key named Id in column
            // id, lower snake_case column names set explicitly with HasColumnName, and the Purge,
            // Sync, RemoteId, TenantId, UnitUid and ReadingDefUid columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key lets EF Core assign a new Guid when an
                    // entity is added with an empty key. SQLite stores it as TEXT.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // A nullable int of milliseconds can hold at most 2,147,483,647 ms, which is
                    // about 24.8 days. A duration of 25 days would not fit in this column.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    // SQLite has no date type, so DateTime values are kept as TEXT. The Utc suffix
                    // appears only in the property name: EndedOnUtc maps to ended_on and
                    // StartedOnUtc to started_on.
                    b.Property<DateTime?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    // Non-nullable bool properties become INTEGER columns that must hold a value.
                    // Nullable ones such as IsUnitOn also allow NULL.
                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // Purge and Sync are non-nullable flags present on every entity in this model.
                    // Any insert must supply a value for both.
                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    // RemoteId and TenantId are nullable Guids stored as TEXT. UnitUid and
                    // ReadingDefUid are required on every entity.
                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTime>("StartedOnUtc")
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

                    // String properties without IsRequired are nullable here, so value, like the
                    // other string columns in this model, accepts NULL. SQLite TEXT has no length
                    // limit.
                    b.Property<string>("Value")
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Table names share the lorvilio_mes_ prefix. Changing a table name here
                    // without a matching rename in a migration would make the next migration drop
                    // the table and create a new one.
                    b.ToTable("lorvilio_mes_alert");
                });

            // This is the only entity whose mapping changes in this migration: AnomalyPrevValue,
            // AnomalyValue and IsPotentialAnomaly correspond one to one to the columns added in
            // Up.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // The nullable AnomalyPrevValue and AnomalyValue sit beside the non-nullable
                    // PrevValue, CurrentValue and Value. Existing rows keep their required values
                    // while the anomaly pair stays NULL.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_value");

                    // CurrentValue, PrevValue and Value are required REAL columns, so every
                    // counter slice row must carry all three numbers.
                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // Hint, MeasureUnit, SignalType and TriggeredBy are optional TEXT columns.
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

                    b.Property<DateTime>("ReceivedOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<DateTime>("SliceOn")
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

                    // This seven-column index is not unique, so duplicate key combinations are
                    // allowed. SQLite can only seek on a leftmost prefix of its columns. For
                    // example, a filter on TenantId, UnitUid and ReadingDefUid can use it, while a
                    // filter on SliceOn alone cannot. Reordering the columns changes which queries
                    // it serves.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus shares its key columns and identifiers with CounterSlice, but it has
            // ResetOn, UpdatedOn and IsPulse where the slice has SliceOn, ReceivedOn and the
            // anomaly fields.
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

                    b.Property<DateTime>("ResetOn")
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

                    b.Property<DateTime>("UpdatedOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // These four columns are the leading prefix of the counter slice index. The
                    // index is not unique, so the schema itself allows several status rows for the
                    // same tenant, unit, reading definition and index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppage and StoppageSlice carry nearly the same columns and identical indexes.
            // Stoppage adds used_planned_duration_milliseconds, and the slice adds
            // duration_milliseconds instead.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // PlannedDurationMilliseconds and Priority may be NULL, with the same cap of
                    // about 24.8 days on the millisecond value as the other int durations.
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

                    b.Property<DateTime>("StartedOnUtc")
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

                    // Unlike the planned duration, this column is non-nullable, so every stoppage
                    // row needs a value here, even when no planned duration is set.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Leading with IsPlanned and Priority lets SQLite seek by planned flag, then
                    // by priority, and read StartedOnUtc values in order within each group. A
                    // query on StartedOnUtc alone cannot seek on this index.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // The slice table repeats the two stoppage indexes. Queries written for one table can
            // therefore use the same index prefixes on the other.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTime?>("EndedOnUtc")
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

                    b.Property<DateTime>("StartedOnUtc")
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

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // WorkOrder has no anomaly or value columns. Apart from the shared key and identifier
            // columns, it has only the order fields and the two flags IsStock and IsWorkOrder.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTime?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    // IsStock and IsWorkOrder are separate required flags. Nothing in this model
                    // links their values, so both can be set or both cleared on the same row.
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

                    b.Property<DateTime>("StartedOnUtc")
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

                    b.HasKey("Id");

                    // This index matches the tenant, unit and reading definition index on the
                    // stoppage tables and is likewise not unique.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
