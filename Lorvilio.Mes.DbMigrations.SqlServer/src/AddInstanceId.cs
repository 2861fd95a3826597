/*
 * Adds a nullable uniqueidentifier column named instance_id to eight MES tables on SQL Server, and
 * records the full EF Core model as it stands after that change. Up adds the column to each table,
 * and Down drops the same column from the same eight tables. EF Core's migrator runs Up when it
 * applies the migration and Down when it rolls it back. BuildTargetModel describes every entity,
 * its columns and its indexes, and each of the eight entities there carries an InstanceId Guid?
 * mapped to instance_id, matching what Up creates. If a column is added in one place, the matching
 * definition belongs in the other, or the recorded model and the real schema drift apart.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <summary>
    /// DbContext ties this migration to MesDbContext, so the migrations tooling only picks it up
    /// for that context. The Migration id string sets the order in which migrations are applied and
    /// is the value written to the migrations history table once Up succeeds, so renaming it makes
    /// EF treat the migration as unapplied.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811134852_AddInstanceId")]
    public class AddInstanceId : Migration
    {
        /// <summary>
        /// Every column is added as nullable, so existing rows simply get NULL and no default value
        /// or backfill is needed. A non-nullable Guid column here would need a default for rows
        /// that already exist. The eight AddColumn calls are independent of one another, and their
        /// order has no effect on the result.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // instance_id on the work order table, mapped to WorkOrder.InstanceId in the target
            // model below. The column is not part of that table's composite index.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_workorder",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the test production table. The TenantId, UnitUid, Index lookup index
            // defined below does not include it.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_test_prod",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the stoppage slice table. Neither of that table's two indexes
            // includes it.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_stoppage_slice",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the stoppage table, which has the same column set as stoppage_slice
            // apart from the duration columns.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_stoppage",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the status table, mapped by the MesStatus entity below.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_status",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the counter status table.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_counter_status",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the counter slice table. The seven-column index on that table does
            // not include it, so filtering on it alone scans the table.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_counter_slice",
                type: "uniqueidentifier",
                nullable: true);

            // instance_id on the alert table, the last of the eight that Up touches.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_alert",
                type: "uniqueidentifier",
                nullable: true);
        }

        /// <summary>
        /// Reverts Up by dropping instance_id from the same eight tables. Any instance ids stored
        /// since Up ran are lost on rollback, and re-applying Up brings the column back with NULL
        /// in every row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each drop only removes the column added by Up; other columns and indexes on the
            // table stay as they are.
            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_test_prod");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_stoppage");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_status");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_counter_status");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_counter_slice");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_alert");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Model-wide annotations. Lazy-loading proxies are on, while change-tracking proxies
            // and the proxies' equality check are off. MaxIdentifierLength 128 matches SQL
            // Server's limit on table and column name length.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets SQL Server identity as the default value-generation strategy for numeric keys.
            // Every key in this model is a Guid, so the Guid keys rely on ValueGeneratedOnAdd
            // instead.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Alert maps to lorvilio_mes_alert. Property names differ from column names in places,
            // for example StartedOnUtc is stored as started_on, so raw SQL must use the column
            // names.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Primary key. ValueGeneratedOnAdd lets EF Core supply a new Guid on insert
                    // when the entity's Id is still the default value. No database default is
                    // declared for this column.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Nullable int milliseconds. An int tops out at 2,147,483,647, which is
                    // 2,147,483,647 / 86,400,000 ≈ 24.8 days, so longer durations cannot be stored
                    // in this column.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    // The column that Up adds. It is Guid? so rows created before the migration,
                    // and rows saved without an instance, hold NULL.
                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("bit")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    // ReadingDefUid and UnitUid are non-nullable, while TenantId is nullable, yet
                    // all three form the lookup index declared below.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    // TenantId is the leading column of the index, so NULL-tenant rows sort
                    // together in it, and a query must filter on tenant to seek on the index.
                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    // Value is free text of unbounded length. Because it is nvarchar(max), SQL
                    // Server cannot use it as an index key column.
                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    // Id is the only key column. No foreign keys are declared between any of the
                    // entities in this model.
                    b.HasKey("Id");

                    // Composite index with TenantId first. Its leftmost-prefix rule means a filter
                    // on TenantId, or on TenantId and UnitUid, can seek, but a filter on UnitUid
                    // alone cannot.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // CounterSlice maps to lorvilio_mes_counter_slice and holds numeric counter values
            // stored as SQL float, which is double precision.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // The anomaly fields are nullable floats. They stay NULL unless something sets
                    // them, unlike CurrentValue, PrevValue and Value, which are required.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // With ValueGeneratedOnAdd and a database default of false, inserting a row
                    // whose ExcludeFromOee is null omits the column, so the database stores false.
                    // An explicit true or false is sent as given.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("hint");

                    // Nullable int Index. It sits in the middle of the large index declared below,
                    // after ReadingDefUid.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("bit")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit is bounded at 450 characters, unlike the nvarchar(max) text
                    // columns, because it is an index key column and SQL Server rejects
                    // nvarchar(max) in index keys.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("float")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    // ReceivedOn and SliceOn are separate required timestamps. Only SliceOn is
                    // part of the index.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    // SignalType is also capped at 450 characters for the same reason as
                    // MeasureUnit: it is a key column of the index below.
                    b.Property<string>("SignalType")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("float")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Seven-column index ending in SliceOn. A query that fixes TenantId through
                    // MeasureUnit can seek on a SliceOn range. A query that skips a middle column,
                    // say SignalType, can only seek on the columns before it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus maps to lorvilio_mes_counter_status and shares the ExcludeFromOee
            // default rule described for CounterSlice.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

                    // Here MeasureUnit and SignalType are nvarchar(max), because neither is in
                    // this table's index. Adding either to the index would need a bounded length
                    // first.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("float")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    // ResetOn and UpdatedOn are nullable timestamps, so rows can exist without
                    // either being set.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // Four-column index on TenantId, UnitUid, ReadingDefUid and Index. It is not
                    // declared unique, so duplicate combinations are allowed.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // MesStatus maps to lorvilio_mes_status. Its property DurationInMilliseconds is stored
            // in duration_milliseconds, the same column name that other entities reach through
            // DurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Nullable int milliseconds, with the same ceiling of about 24.8 days as the
                    // other int duration columns.
                    b.Property<int?>("DurationInMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc is nullable and is stored as heartbeat_on without the Utc
                    // suffix.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // IsOnline is a required bit, while IsPlanned here is nullable, unlike the
                    // required IsPlanned on Stoppage.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("bit")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Index on TenantId, StartedOnUtc and EndedOnUtc. A query that fixes the
                    // tenant can seek on a started_on range, and ended_on is then checked within
                    // that range rather than sought.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Stoppage maps to lorvilio_mes_stoppage. Its columns match StoppageSlice except that
            // it has UsedPlannedDurationMilliseconds where the slice has DurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // Same null-to-false database default for ExcludeFromOee as on the counter
                    // tables.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // The planned duration is a nullable int, but the used planned duration
                    // further down is a required int, so every stoppage row stores a number for
                    // it.
                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    // started_on_system is a second, nullable start time kept alongside the
                    // required started_on.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    // A required int with no database default, so EF sends 0 for rows where it was
                    // never set.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Two indexes. The first leads with IsPlanned, then Priority and StartedOnUtc,
                    // for queries that filter on whether the stoppage is planned. The second
                    // serves lookups by tenant, unit and reading definition.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice maps to lorvilio_mes_stoppage_slice, with the same two indexes as
            // Stoppage and a nullable DurationMilliseconds in place of the used planned duration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // Same ExcludeFromOee default behaviour as Stoppage: a null value on insert
                    // becomes false in the database.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Identical index definitions to Stoppage, so queries written for one table
                    // can be pointed at the other.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // TestProduction maps to lorvilio_mes_test_prod. Unlike the other unit-scoped entities
            // it has no ReadingDefUid, and its index uses Index instead.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    // Value is a required bit here, where Alert stores text and CounterSlice
                    // stores a float under the same property name.
                    b.Property<bool>("Value")
                        .HasColumnType("bit")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Index on TenantId, UnitUid and Index. Rows with a NULL Index still appear in
                    // it.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // WorkOrder maps to lorvilio_mes_workorder and holds both order and stock fields,
            // flagged by the required bits IsWorkOrder and IsStock.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    // DeviceUid is required and has a database default with ValueGeneratedOnAdd,
                    // so EF omits it from inserts when the entity holds the CLR default Guid and
                    // lets the database default apply.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) matches nvarchar(50). SQL Server rejects saving a longer
                    // string with a truncation error instead of cutting it. The bound also keeps
                    // the column usable as an index key.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("bit")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("bit")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    // The Source property is stored in the stock_source column.
                    b.Property<string>("Source")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    // StockCycle is a nullable float, while the cycle type fields are unbounded
                    // text.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("float")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_cycle_type");

                    // StockExternalId has the same 50-character limit as ExternalId, and both are
                    // key columns of the index below.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Six-column index from TenantId to StockExternalId. Lookups by ExternalId can
                    // only seek here when TenantId, DeviceUid, UnitUid and ReadingDefUid are also
                    // fixed.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
