/*
 * Moves the test-production flag out of the work-order and counter-slice tables and into a table
 * of its own, lorvilio_mes_test_prod. Each row of that table holds a unit, a start time, an
 * optional end and duration, and a boolean value. Up drops the two is_test_prod columns and then
 * creates the table; Down reverses this, dropping the table before adding the columns back.
 * BuildTargetModel describes the whole entity model as it stands once Up has run, and Entity
 * Framework Core compares that description with the current model when the next migration is
 * created. The DbContext attribute ties the migration to MesDbContext, and EF orders migrations by
 * the identifier in the Migration attribute, so that identifier must stay unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations;

/// <inheritdoc />
[DbContext(typeof(MesDbContext))]
[Migration("20230220115557_TestProduction_Create_Table")]
public class TestProductionCreateTable : Migration {
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder) {
        // Dropping the column discards every is_test_prod value stored in the work-order table.
        // Nothing in Up copies those values into the new table, so lorvilio_mes_test_prod starts
        // out empty.
        migrationBuilder
            .DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder");

        // The same drop for counter slices. The stoppage and stoppage-slice tables keep their
        // is_test_prod column, which is why the model below still maps IsTestProd on Stoppage and
        // StoppageSlice but not on CounterSlice or WorkOrder.
        migrationBuilder
            .DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice");

        // Column names come from the anonymous type's member names, so index and value appear in
        // lower case exactly as in the database; index is a reserved word in MySQL, so
        // hand-written SQL must quote it. Guid columns are char(36), which is 32 hex digits plus
        // four hyphens. datetime(6) keeps microseconds but stores no UTC offset. Only id,
        // unit_uid, started_on, value, sync and purge are NOT NULL; tenant_id, ended_on, index,
        // duration_milliseconds and remote_id may be null.
        migrationBuilder
            .CreateTable(
                name: "lorvilio_mes_test_prod",
                columns: table => new {
                    id = table
                        .Column<Guid>(
                            type: "char(36)",
                            nullable: false,
                            collation: "ascii_general_ci"),
                    tenant_id = table
                        .Column<Guid>(
                            type: "char(36)",
                            nullable: true,
                            collation: "ascii_general_ci"),
                    unit_uid = table
                        .Column<Guid>(
                            type: "char(36)",
                            nullable: false,
                            collation: "ascii_general_ci"),
                    started_on = table
                        .Column<DateTimeOffset>(
                            type: "datetime(6)",
                            nullable: false),
                    ended_on = table
                        .Column<DateTimeOffset>(
                            type: "datetime(6)",
                            nullable: true),
                    index = table
                        .Column<int>(
                            type: "int",
                            nullable: true),
                    value = table
                        .Column<bool>(
                            type: "tinyint(1)",
                            nullable: false),
                    duration_milliseconds = table
                        .Column<int>(
                            type: "int",
                            nullable: true),
                    remote_id = table
                        .Column<Guid>(
                            type: "char(36)",
                            nullable: true,
                            collation: "ascii_general_ci"),
                    sync = table
                        .Column<bool>(
                            type: "tinyint(1)",
                            nullable: false),
                    purge = table
                        .Column<bool>(
                            type: "tinyint(1)",
                            nullable: false),
                },
                constraints: table => {
                    // The primary key on id is the table's only index. Unlike the stoppage and
                    // counter tables, no composite index on tenant, unit or time is created here
                    // or declared in the model below. The utf8mb4 annotation sets the table's
                    // default character set, while each Guid column keeps the ASCII collation
                    // given to it.
                    table.PrimaryKey(
                        name: "PK_lorvilio_mes_test_prod",
                        x => x.id);
                })
            .Annotation(
                "MySql:CharSet",
                "utf8mb4");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder) {
        // Down runs in the reverse order of Up. The table goes first, and with it every
        // test-production row, since none of that data is copied back into the restored columns.
        migrationBuilder
            .DropTable(
                name: "lorvilio_mes_test_prod");

        // The restored column is a nullable tinyint(1), and Up kept no copy of the old values.
        // After Down, every existing work-order row therefore has NULL here instead of its former
        // flag.
        migrationBuilder
            .AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "tinyint(1)",
                nullable: true);

        // The same restore for counter slices; existing rows likewise get NULL.
        migrationBuilder
            .AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "tinyint(1)",
                nullable: true);
    }

    /// <summary>
    /// Entities and properties are named by strings with explicit CLR types instead of by the
    /// entity classes, so this description does not depend on how those classes look later. Each of
    /// the seven entities maps to a table with the lorvilio_mes_ prefix and has a Guid Id key
    /// stored as char(36). Later migrations are worked out from this description and not from the
    /// database, so it has to agree with what Up leaves in the schema.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder) {
        // These are model-wide settings. Lazy-loading proxies are on, while change-tracking
        // proxies and their equality check are off. A MaxIdentifierLength of 64 matches MySQL's
        // limit on identifier length, so table, key and index names such as
        // PK_lorvilio_mes_test_prod must fit within 64 characters.
        modelBuilder
            .HasAnnotation("ProductVersion", "7.0.0")
            .HasAnnotation(
                "Proxies:ChangeTracking",
                false)
            .HasAnnotation(
                "Proxies:CheckEquality",
                false)
            .HasAnnotation(
                "Proxies:LazyLoading",
                true)
            .HasAnnotation(
                "Relational:MaxIdentifierLength",
                64);

        // Alert stores Value as longtext, whereas TestProduction uses the same column name for a
        // boolean. It carries IsArray and IsUnitOn flags, and the key is its only index.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.Alert",
                b => {
                    // With ValueGeneratedOnAdd, EF supplies the key when an entity is added with
                    // an unset Id, so callers need not assign one. Every entity below starts with
                    // the same Id mapping.
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // A nullable duration sits alongside the nullable EndedOnUtc, so an open alert
                    // can have neither set.
                    b
                        .Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // Properties ending in Utc map to columns without that suffix, so EndedOnUtc
                    // reads and writes ended_on. StartedOnUtc and started_on follow the same rule,
                    // here and in the other entities.
                    b
                        .Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // Index is a nullable int wherever it appears. Its column name is the MySQL
                    // reserved word noted in Up.
                    b
                        .Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b
                        .Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b
                        .Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Purge, Sync, RemoteId, TenantId and UnitUid appear on every entity in this
                    // model. Purge and Sync are non-null tinyint(1) flags, RemoteId and TenantId
                    // are nullable Guids, and UnitUid is a required Guid.
                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b
                        .Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Value is unbounded text here, so it carries no length limit and cannot take
                    // part in an index without a prefix length.
                    b
                        .Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.ToTable("lorvilio_mes_alert");
                });

        // CounterSlice lost its IsTestProd column in Up, so no property for it appears in this
        // entity.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.CounterSlice",
                b => {
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // The anomaly values are nullable doubles, while Value, CurrentValue and
                    // PrevValue are required. A slice therefore always has its readings, and
                    // anomaly data only when it was recorded.
                    b
                        .Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b
                        .Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b
                        .Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b
                        .Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b
                        .Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b
                        .Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b
                        .Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType are varchar(255) here, not longtext as in
                    // CounterStatus. Both are key parts of the composite index below, and MySQL
                    // cannot index a longtext column without a prefix length.
                    b
                        .Property<string>("MeasureUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("measure_unit");

                    b
                        .Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    // ReceivedOn and SliceOn are separate required timestamps; only SliceOn is
                    // part of the index below.
                    b
                        .Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("received_on");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b
                        .Property<string>("SignalType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("signal_type");

                    b
                        .Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("slice_on");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b
                        .Property<double>("Value")
                        .HasColumnType("double")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The index puts TenantId, UnitUid and ReadingDefUid first. A lookup on tenant
                    // alone, on tenant and unit, or on all three can use it, but a query that
                    // skips TenantId cannot seek on it. SliceOn comes last, after Index,
                    // SignalType and MeasureUnit, so the index narrows a time range only once all
                    // six columns before it are fixed by equality.
                    b
                        .HasIndex(
                            "TenantId",
                            "UnitUid",
                            "ReadingDefUid",
                            "Index",
                            "SignalType",
                            "MeasureUnit",
                            "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

        // CounterStatus keeps CurrentValue and PrevValue, optional ResetOn and UpdatedOn times and
        // an IsPulse flag. Its MeasureUnit and SignalType are longtext, so they stay out of its
        // index.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.CounterStatus",
                b => {
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b
                        .Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b
                        .Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b
                        .Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    b
                        .Property<string>("MeasureUnit")
                        .HasColumnType("longtext")
                        .HasColumnName("measure_unit");

                    b
                        .Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b
                        .Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("reset_on");

                    b
                        .Property<string>("SignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_type");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b
                        .Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index has the same four leading columns as the counter-slice index. It
                    // is not unique, so the database does not prevent two status rows with the
                    // same tenant, unit, reading definition and index.
                    b.HasIndex("TenantId",
                        "UnitUid",
                        "ReadingDefUid",
                        "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

        // Stoppage keeps its IsTestProd column, because Up drops that column only from work orders
        // and counter slices.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.Stoppage",
                b => {
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b
                        .Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b
                        .Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    // This is a nullable flag left in place by this migration. None of its values
                    // are copied into lorvilio_mes_test_prod.
                    b
                        .Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b
                        .Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // The planned duration is nullable, while UsedPlannedDurationMilliseconds
                    // further down is a non-null int. Every stoppage row therefore stores a used
                    // amount, which is 0 when nothing was assigned.
                    b
                        .Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b
                        .Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // StartedOnSystemTimeUtc maps to started_on_system and is nullable, unlike
                    // StartedOnUtc, which every row needs.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                         .HasColumnType("datetime(6)")
                         .HasColumnName("started_on_system");

                    b
                        .Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // The snapshot names this property by a fixed string, as it does the others.
                    b
                        .Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // The first index leads with IsPlanned and Priority and then StartedOnUtc, so
                    // it serves queries that fix both flags and then range or sort on start time.
                    // The second index serves lookups by tenant, unit and reading definition.
                    b.HasIndex("IsPlanned",
                        "Priority",
                        "StartedOnUtc");

                    b.HasIndex("TenantId",
                        "UnitUid",
                        "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

        // StoppageSlice repeats Stoppage's columns and both of its indexes, except that it has no
        // UsedPlannedDurationMilliseconds and adds DurationMilliseconds.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.StoppageSlice",
                b => {
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b
                        .Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b
                        .Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b
                        .Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    // This column is also kept by this migration, as on Stoppage.
                    b
                        .Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b
                        .Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b
                        .Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b
                        .Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                         .HasColumnType("datetime(6)")
                         .HasColumnName("started_on_system");

                    b
                        .Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // The key and the indexes reference properties by string names, like the other
                    // entities.
                    b.HasKey("Id");
                    b.HasIndex(
                        "IsPlanned",
                        "Priority",
                        "StartedOnUtc");

                    b.HasIndex(
                        "TenantId",
                        "UnitUid",
                        "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

        // This is the entity whose table Up creates. Its properties must agree with the
        // CreateTable columns in name, type and nullability, because later migrations are computed
        // from this description. Unlike the other entities, it has no ReadingDefUid and no
        // secondary index.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.TestProduction",
                b => {
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Durations are int milliseconds, so the largest value is 2,147,483,647, about
                    // 24.8 days (2,147,483,647 / 86,400,000 ms per day). A longer test run does
                    // not fit in this column.
                    b
                        .Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b
                        .Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b
                        .Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b
                        .Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Value is a non-null boolean stored as tinyint(1), which matches the value
                    // column Up creates. Alert uses the same column name for text.
                    b
                        .Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.ToTable("lorvilio_mes_test_prod");
                });

        // WorkOrder no longer maps IsTestProd, matching the column that Up drops from
        // lorvilio_mes_workorder.
        modelBuilder
            .Entity(
                "Lorvilio.Mes.Entities.WorkOrder",
                b => {
                    b
                        .Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b
                        .Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    // DeviceUid pairs ValueGeneratedOnAdd with a database default. When the
                    // property still holds the Guid type's default on insert, EF leaves the column
                    // out and the database fills in the declared default; any other value is
                    // written as given.
                    b
                        .Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b
                        .Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b
                        .Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b
                        .Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b
                        .Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // ExternalId and StockExternalId are limited to 50 characters by both
                    // HasMaxLength and varchar(50). That bound keeps them usable as index key
                    // parts, unlike the longtext strings of this entity.
                    b
                        .Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

                    b
                        .Property<bool>("IsStock")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_stock");

                    b
                        .Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b
                        .Property<bool>("IsWorkOrder")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_work_order");

                    b
                        .Property<string>("OrderNo")
                        .HasColumnType("longtext")
                        .HasColumnName("order_no");

                    b
                        .Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b
                        .Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b
                        .Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // The property Source maps to the column stock_source, so searches by column
                    // name will not find the property name.
                    b
                        .Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b
                        .Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b
                        .Property<double?>("StockCycle")
                        .HasColumnType("double")
                        .HasColumnName("stock_cycle");

                    b
                        .Property<string>("StockCycleDurationType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_duration_type");

                    b
                        .Property<string>("StockCycleType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_type");

                    b
                        .Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("stock_external_id");

                    b
                        .Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b
                        .Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b
                        .Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This six-column index is not unique and leads with TenantId and DeviceUid.
                    // The only strings it includes are the two varchar(50) external ids, and the
                    // longtext fields stay out of it.
                    b
                        .HasIndex(
                            "TenantId",
                            "DeviceUid",
                            "UnitUid",
                            "ReadingDefUid",
                            "ExternalId",
                            "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
    }
}
