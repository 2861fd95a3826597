/*
 * Moves the MySQL schema of the MES database forward by one migration step for MesDbContext. Up
 * adds a non-null boolean remove column, defaulting to false, to each of the eight tables in the
 * model. It also adds a nullable started_on_system timestamp to the work order table, and Down
 * drops those same nine columns. BuildTargetModel records the full model as it stands after Up,
 * declaring every entity by name with its columns, key, indexes and table, and emits no SQL of its
 * own.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    [DbContext(typeof(MesDbContext))]
    [Migration("20230821112842_RemoveColumnAdded")]
    public partial class RemoveColumnAdded : Migration
    {
        /// <summary>
        /// Up runs when the database is moved forward past this migration, and each AddColumn
        /// becomes one ALTER TABLE ... ADD statement. The nine steps touch separate columns and
        /// none refers to another, so their order carries no meaning. MySQL commits each ALTER
        /// TABLE on its own, so if a step fails partway the columns already added stay in place.
        /// Because the migration is then not recorded as applied, running Up again fails on the
        /// first column that already exists.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // With nullable false and a default of false, each existing work order row gets 0 when
            // the column is added. Any later INSERT that leaves the column out also gets 0.
            // tinyint(1) holds the bool as 0 or 1, the same mapping every bool in the target model
            // below uses.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_workorder",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // The work order's StartedOnSystemTimeUtc first appears in this step's target model.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_workorder",
                type: "datetime(6)",
                nullable: true);

            // The same non-null, false-by-default column goes onto the test production table,
            // which the model below maps to TestProduction.Remove. Rows created before this step
            // therefore read back with Remove equal to false.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_test_prod",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Stoppage slice table, mapped to StoppageSlice.Remove below; existing slices get 0
            // like the work orders above.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Stoppage table, mapped to Stoppage.Remove; this table already carries its own
            // started_on_system mapping in the model, and Up does not add it here.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // lorvilio_mes_status is the table of the MesStatus entity, whose C# name does not
            // follow the table name as the others do.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_status",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Counter status table, mapped to CounterStatus.Remove.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_status",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Counter slice table, mapped to CounterSlice.Remove.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_slice",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // After this last AddColumn every table in the target model has a remove column: the
            // eight calls cover the eight entities one to one.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_alert",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Down reverses Up by dropping exactly the nine columns it added, in the same order. No
        /// key or index in the target model includes remove or started_on_system, so no index has
        /// to be dropped first. Dropping discards the values the columns hold, so rolling back and
        /// reapplying resets every remove flag to false and every started_on_system to NULL.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The work order table is the only one that loses two columns in Down, this flag and
            // the timestamp below.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_workorder");

            // Stoppage and StoppageSlice also map a started_on_system column in the target model,
            // but Down leaves theirs alone because Up did not add them.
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

            // Last of the eight remove drops; after it no table keeps a column that Up created.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_alert");
        }

        /// <summary>
        /// The whole model after Up is described entity by entity with string names for types and
        /// properties. Because of that, this snapshot does not bind to the current entity classes,
        /// and renaming or deleting a class later does not break this file. Editing it changes no
        /// table, since only Up and Down produce SQL.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Relational:MaxIdentifierLength 64 matches MySQL's identifier limit, and EF shortens
            // generated names that would exceed it. For example, the work order index name, IX_
            // followed by the table name and six column names, runs well past 64 characters and is
            // truncated. The proxy annotations turn lazy-loading proxies on and change-tracking
            // proxies off; no entity here declares a navigation, so lazy loading has nothing to
            // load in this model.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alert stores Value as longtext, whereas the same-named property is a double on
            // CounterSlice and a bool on TestProduction. Code that reads Value must know which
            // entity it holds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Id is the primary key set by HasKey below. ValueGeneratedOnAdd on a Guid key
                    // lets EF Core create a new Guid on the client when an entity is added without
                    // one. char(36) holds the Guid in hyphenated text form, 32 hex digits plus 4
                    // hyphens, and every entity below declares its Id the same way.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Nullable like EndedOnUtc, so an alert without an end can also lack a
                    // duration; nothing in the model ties the two values together.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // index is a reserved word in MySQL; EF quotes the column name in the SQL it
                    // generates, but hand-written SQL has to quote it with backticks as well.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Purge, Sync and Remove are non-null tinyint(1) flags carried by every entity
                    // in this model, as are the nullable RemoteId, InstanceId and TenantId; of
                    // these only Remove is added by this step.
                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // StartedOnUtc is the only non-null timestamp in Alert, so a row can hold a
                    // start and no end. datetime(6) keeps six fractional digits, i.e.
                    // microseconds, and a MySQL datetime column stores no offset of its own.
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

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    // Only Id forms the key, so several alerts may share the same TenantId,
                    // UnitUid and ReadingDefUid.
                    b.HasKey("Id");

                    // Composite, non-unique index that MySQL can seek on when a query fixes its
                    // leading columns in order. A filter on TenantId alone, or on TenantId with
                    // UnitUid, can use it; a filter on UnitUid or ReadingDefUid without TenantId
                    // cannot seek on it. Rows whose TenantId is NULL are still indexed.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The (string)null schema selects the overload that takes a schema and leaves
                    // it unset, so the table lives in the connection's default database.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // CounterSlice is the only entity with a non-null slice time, SliceOn, and non-null
            // Value, PrevValue and CurrentValue doubles, alongside nullable anomaly values.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // ExcludeFromOee pairs ValueGeneratedOnAdd with a database default of false.
                    // When the property holds its CLR default, which for bool? is null, EF leaves
                    // it out of the INSERT and MySQL stores false; a value the code sets, true or
                    // false, is sent as it is. Example: a slice added with ExcludeFromOee null is
                    // read back as false, not null.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType are varchar(255) here, while CounterStatus maps
                    // the same-named properties to longtext. Both take part in the index declared
                    // below, and MySQL cannot index a text column without a prefix length, so
                    // making them longtext here would break that index.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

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

                    // Seven-column non-unique index ending in SliceOn. A query that fixes tenant,
                    // unit, reading definition, index, signal type and measure unit can read
                    // slices in SliceOn order through it. Leaving out an earlier column, for
                    // example Index, limits the seek to the columns before that gap.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // CounterStatus has no slice time; its only timestamps are the nullable ResetOn and
            // UpdatedOn. Its index has four columns, and because MeasureUnit and SignalType are
            // longtext here, neither could join it without a prefix length.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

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

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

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

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // MesStatus has no UnitUid or ReadingDefUid, so unlike the other entities its rows are
            // scoped only by TenantId and time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc appears on no other entity; like EndedOnUtc it is nullable
                    // and stored as datetime(6).
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Tenant first, then StartedOnUtc, then EndedOnUtc: a query such as tenant_id
                    // = X AND started_on >= T can seek on it. Once StartedOnUtc is used as a
                    // range, EndedOnUtc no longer narrows the seek, though MySQL can still check
                    // it against the index entries.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Stoppage and StoppageSlice share most columns, both indexes and the nullable
            // started_on_system column. They differ in one duration column: Stoppage has a
            // non-null UsedPlannedDurationMilliseconds, StoppageSlice a nullable
            // DurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // Same database default of false as on CounterSlice; a stoppage added with
                    // ExcludeFromOee null is stored as false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // Mapped to started_on_system as on WorkOrder, but Up adds that column only to
                    // the work order table; this entry and the matching one on StoppageSlice
                    // describe columns this migration does not create.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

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

                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // The first index leads with the IsPlanned flag, so it serves queries that fix
                    // IsPlanned, optionally Priority, and then range over or sort by StartedOnUtc.
                    // A query on Priority alone cannot seek on it, and stoppages with a NULL
                    // Priority are still indexed.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // The second index repeats Alert's column order and serves lookups by tenant,
                    // unit and reading definition independently of the first.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Table and indexes mirror Stoppage, so a change to one of the two indexes there
            // usually has a twin to consider here.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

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

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // TestProduction has no ReadingDefUid, and its Value is a non-null bool. Its index
            // pairs tenant and unit with the nullable Index column, so rows without an index value
            // are still covered.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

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

                    b.Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // WorkOrder is the only entity with stock-related columns and with strings of fixed
            // length. Its two varchar(50) columns sit at the end of its six-column index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    // DeviceUid is a non-null Guid with a database default. When it is left at its
                    // CLR default, EF omits it from the INSERT and MySQL supplies the default
                    // declared here. It is the second index column, so all work orders stored with
                    // that default share one index prefix after their tenant.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) and varchar(50) agree. EF does not check string length on
                    // save, so a longer value reaches MySQL, which rejects or truncates it
                    // depending on its SQL mode.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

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

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // The Source property maps to the stock_source column, so the C# name and the
                    // column name differ; raw SQL must use stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("double")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_type");

                    // Same 50-character limit as ExternalId; it is the last column of the index
                    // below.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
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

                    // ExternalId and StockExternalId are nullable strings and the index is not
                    // unique. Many work orders may therefore share tenant, device, unit and
                    // reading definition with no external ids, and nothing here enforces one work
                    // order per external id.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // With this table the model covers the same eight tables Up alters.
                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
