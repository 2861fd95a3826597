/*
 * Adds a non-nullable `remove` bit column to eight MES tables and a nullable `started_on_system`
 * datetimeoffset column to the work order table; Down drops the same nine columns.
 * BuildTargetModel records the full EF Core model as it stands after this step. EF Core compares
 * that model with the next migration's model to work out later schema changes. The DbContext
 * attribute ties the migration to MesDbContext. The Migration attribute's ID sets its place in the
 * ordered migration history, so Up runs when the database moves forward past this ID and Down runs
 * when it is reverted below it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MesDbContext))]
    [Migration("20230821112828_RemoveColumnAdded")]
    public class RemoveColumnAdded : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so the default of false is required. SQL Server cannot add a
            // NOT NULL column without a default to a table that already holds rows, and the
            // default also fills every existing row with false. The AddColumn calls are
            // independent of each other, so their order does not matter.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_workorder",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The work order's StartedOnSystemTimeUtc first appears in this step's target model.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_workorder",
                type: "datetimeoffset",
                nullable: true);

            // lorvilio_mes_test_prod is mapped by the TestProduction entity in the target model,
            // whose Remove property is a non-nullable bool backed by this bit column.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_test_prod",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // lorvilio_mes_stoppage_slice is mapped by the StoppageSlice entity; its Remove
            // property must stay non-nullable to match this NOT NULL column.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // lorvilio_mes_stoppage is mapped by the Stoppage entity, which carries the same
            // Remove bool as the slice table above.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The table name differs from the entity name here: lorvilio_mes_status is mapped by
            // the MesStatus entity in the target model.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_status",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // lorvilio_mes_counter_status is mapped by the CounterStatus entity; its Remove
            // property is a plain bool.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_status",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // lorvilio_mes_counter_slice is mapped by the CounterSlice entity. This is the last of
            // the slice and status tables to get the flag.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_slice",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // lorvilio_mes_alert is mapped by the Alert entity, which completes the eight tables
            // that receive `remove`.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_alert",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses every AddColumn in Up, and the drops are independent, so their order
            // does not matter. Dropping discards the stored values. If Up is applied again, every
            // existing row gets `remove` = false and `started_on_system` = null rather than the
            // values it held before.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_workorder");

            // Only the work order table loses `started_on_system` here, because Up added it only
            // to that table. The Stoppage and StoppageSlice entities also map a started_on_system
            // column in the target model, but this step leaves those tables untouched.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_test_prod");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_stoppage");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_status");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_counter_status");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_counter_slice");

            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_alert");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These annotations describe the model as a whole. Relational:MaxIdentifierLength 128
            // is SQL Server's identifier length limit, and EF Core uses it to shorten generated
            // names such as index names that would exceed it. The Proxies entries record the
            // lazy-loading and change-tracking proxy settings that the context was configured
            // with.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets IDENTITY(1,1) as the default value-generation strategy for integer key columns.
            // Every entity below keys on a Guid Id, so no column in this model actually gets an
            // IDENTITY.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder, 1L, 1);

            // Like every entity in this model, Alert carries non-nullable Purge, Remove and Sync
            // bits alongside nullable TenantId, InstanceId and RemoteId columns. Entities are
            // named by type string, and EF Core matches those strings to CLR types by full name.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // A Guid key marked ValueGeneratedOnAdd is filled by EF Core on the client
                    // when the entity is added. The SQL Server provider uses sequential Guids for
                    // this, which keeps inserts into the key index close to append order.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // The SQL Server type `float` with no precision is an 8-byte double, so it
                    // round-trips a .NET double exactly; the nullable type allows alerts without a
                    // duration.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // Index is nullable here, so rows may omit it. The next column, InstanceId, is
                    // also nullable.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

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

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    // This is the property backed by the column Up adds. The model declares no
                    // default for it, so EF Core writes the entity's value on every insert. The
                    // database default from Up fills only rows that existed when the column was
                    // added, or rows inserted outside EF without naming the column.
                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // StartedOnUtc is required while EndedOnUtc and DurationMilliseconds are
                    // nullable, so a row can be stored before its end time is known.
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

                    // The same `value` column name has a different type per table: nvarchar(max)
                    // text here, float in CounterSlice and bit in TestProduction. Code that reads
                    // `value` across tables must handle each type separately.
                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // A non-unique composite index. SQL Server can seek on it for filters on
                    // TenantId, on TenantId plus UnitUid, or on all three columns. A filter on
                    // UnitUid or ReadingDefUid alone cannot use the leading key and falls back to
                    // scanning.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The null second argument is the schema, so the table goes into the database
                    // user's default schema. The cast picks the ToTable overload that takes a
                    // schema string.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // CounterSlice stores a counter reading at a SliceOn time together with its previous
            // and current values. Anomaly values and the potential-anomaly flag are nullable
            // because most slices have none.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // ValueGeneratedOnAdd plus a database default of false changes what an insert
                    // stores. With ExcludeFromOee left null, EF Core omits the column from the
                    // INSERT, the database stores false, and EF reads false back into the entity.
                    // With the property set to true or false, the value is sent as given, because
                    // only null is the CLR default for bool?.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("Hint")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("hint");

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

                    // MeasureUnit and SignalType are capped at nvarchar(450) here because they are
                    // key columns of the index below. At 900 bytes each, they fit SQL Server's
                    // index key limit individually, which nvarchar(max) cannot do.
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

                    // ReceivedOn and SliceOn are both required timestamps. Only SliceOn takes part
                    // in the index.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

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

                    // A seven-column index whose column order matters. Equality filters on the
                    // leading six columns followed by a range on SliceOn can seek. For example, a
                    // query on one tenant, unit, reading definition, index, signal type and
                    // measure unit for a time window uses the whole key. Skipping a middle column
                    // stops the seek at that column.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // CounterStatus holds a counter's current and previous value with optional ResetOn and
            // UpdatedOn times. Its MeasureUnit and SignalType are nvarchar(max) because neither is
            // in this entity's index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // Same default rule as CounterSlice: a null ExcludeFromOee on insert is stored
                    // as false by the database and read back into the entity.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // IsPulse is a required bit, so every counter status row must state it
                    // explicitly when inserted through EF.
                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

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

                    // The index stops at Index, so lookups by tenant, unit, reading definition and
                    // index can seek. Filters on the string columns cannot use it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // MesStatus is the only entity here without UnitUid or ReadingDefUid. Its rows are
            // scoped by TenantId and time range alone, and it records online state and heartbeat
            // times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    // EndedOnUtc is nullable and is the last index column. SQL Server sorts nulls
                    // first, so rows without an end time come before ended rows that share a
                    // tenant and start time.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc is nullable, so a status row may never record one.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("bit")
                        .HasColumnName("is_online");

                    // IsPlanned is nullable on MesStatus but a required bool on Stoppage and
                    // StoppageSlice. Code sharing logic between them must handle null here.
                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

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

                    // Supports seeking by tenant and then by a start-time range. EndedOnUtc is
                    // stored in the key, so a filter on it can be checked inside the index without
                    // reading the table row.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Stoppage has two separate indexes: one for planned-state, priority and start-time
            // lookups that ignore the tenant, and one for tenant, unit and reading-definition
            // lookups.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // A null ExcludeFromOee on insert becomes false through the database default,
                    // as in the counter entities.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    // PlannedDurationMilliseconds is nullable, but UsedPlannedDurationMilliseconds
                    // further down is a required double, so inserts must always supply the used
                    // amount.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("planned_duration_milliseconds");

                    // Priority is nullable and is the second key of the first index, so rows
                    // without a priority sort first within each IsPlanned group.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // StartedOnSystemTimeUtc maps to started_on_system, next to the required
                    // StartedOnUtc (started_on). Both are datetimeoffset, so each keeps its own
                    // UTC offset.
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

                    // A non-nullable float, so every Stoppage row must carry this value even when
                    // PlannedDurationMilliseconds is null.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // IsPlanned leads the key, so this index seeks only when a query fixes
                    // IsPlanned first. Priority and then StartedOnUtc refine the order within each
                    // group.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // StoppageSlice maps the same columns and indexes as Stoppage, except that it has a
            // nullable DurationMilliseconds in place of the required
            // UsedPlannedDurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // The same null-to-false database default applies on insert.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("float")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // Maps to started_on_system, as on Stoppage and WorkOrder. All three entities
                    // share the column name.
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

                    // Same planned, priority and start-time index as Stoppage, with the same rule
                    // that IsPlanned must be fixed for a seek.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // TestProduction has UnitUid but no ReadingDefUid, and its Value is a required bit
            // rather than text or a number.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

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

                    // Value is a non-nullable bool, so every row must state true or false.
                    b.Property<bool>("Value")
                        .HasColumnType("bit")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The third key is the nullable Index, so lookups by tenant and unit can
                    // narrow further by index.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // WorkOrder is the widest entity. It mixes order fields, stock fields and the shared
            // sync columns, and it is the only entity in this table set to carry a DeviceUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    // DeviceUid has a database default and is marked ValueGeneratedOnAdd. EF Core
                    // may therefore leave it out of an INSERT and read back the value the database
                    // stores. It is also the second key column of the index below.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) gives nvarchar(50). SQL Server rejects an insert or update
                    // whose value is longer, and the bounded length lets the column sit in the
                    // index below.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // The property is named Source but the column is stock_source. Renaming either
                    // one alone breaks the mapping, so a rename must update both.
                    b.Property<string>("Source")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_source");

                    // This is the property behind the column Up adds to lorvilio_mes_workorder. It
                    // is nullable, so rows that existed before this migration hold null.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    // StockCycle and the two cycle-type strings are all nullable, so work orders
                    // without stock data leave them empty.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("float")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_cycle_type");

                    // Like ExternalId, this column is capped at 50 characters and is the last key
                    // of the index below.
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

                    // A six-column index that seeks on tenant, device, unit, reading definition
                    // and then the two external IDs, in that order. Both external IDs are
                    // nvarchar(50), which keeps the combined key small. A lookup by ExternalId
                    // alone cannot seek on it.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
        }
    }
}
