/*
 * Changes eight duration columns across six MySQL tables from int to double, and back again. Up
 * widens each column in place, Down narrows the same columns in the same table order, and
 * BuildTargetModel records the full mapped model as it stands once Up has run, with every changed
 * duration property typed double. The DbContext attribute binds the migration to MesDbContext, and
 * EF Core orders and records applied migrations by the id in the Migration attribute. Only column
 * types change; no rows are added or removed, and the seven nullable columns keep their NULLs.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations;

/// <inheritdoc />
[DbContext(typeof(MesDbContext))]
[Migration("20230811151411_DurationMillisecondsDouble")]
public class DurationMillisecondsDouble: Migration {
    /// <summary>
    /// Each AlterColumn call becomes an ALTER TABLE on MySQL, so existing integer values are
    /// converted in place. Widening loses nothing: a double holds every integer up to 2^53 exactly,
    /// so the largest int, 2147483647, reads back unchanged after Up.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder) {
        // The old* arguments describe the column as it is now, and the provider builds the change
        // from the old and new definitions together, so they have to match the live schema.
        // Because nullable and oldNullable are both true, rows without a duration stay NULL rather
        // than being forced to a number.
        migrationBuilder.AlterColumn<double>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_workorder",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);

        // This is the same widening for the test_prod table, whose DurationMilliseconds property
        // is typed double? in the TestProduction snapshot below.
        migrationBuilder.AlterColumn<double>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_test_prod",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);

        // stoppage_slice has two duration columns, and both change here. This keeps the table in
        // line with the two double? properties on StoppageSlice in the target model.
        migrationBuilder.AlterColumn<double>(
            name: "planned_duration_milliseconds",
            table: "lorvilio_mes_stoppage_slice",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);

        // This is the second stoppage_slice column. It is altered separately because each
        // AlterColumn operation targets exactly one column.
        migrationBuilder.AlterColumn<double>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_stoppage_slice",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);

        // This is the only non-nullable column in the set. oldNullable is left out, so it takes
        // its default of false, which matches the existing NOT NULL definition; with nullable
        // false as well, every row keeps a numeric value after the type change.
        migrationBuilder.AlterColumn<double>(
            name: "used_planned_duration_milliseconds",
            table: "lorvilio_mes_stoppage",
            type: "double",
            nullable: false,
            oldClrType: typeof(int),
            oldType: "int");

        // On the same table, planned_duration_milliseconds stays nullable while
        // used_planned_duration_milliseconds above does not, so a stoppage can have no planned
        // duration but always has a used one.
        migrationBuilder.AlterColumn<double>(
            name: "planned_duration_milliseconds",
            table: "lorvilio_mes_stoppage",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);

        // lorvilio_mes_status is the table mapped by the MesStatus entity, so the snapshot's
        // DurationMilliseconds there is double? as well.
        migrationBuilder.AlterColumn<double>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_status",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);

        // The alert table is the last of the eight changes; Down starts again from the workorder
        // table and follows the same order.
        migrationBuilder.AlterColumn<double>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_alert",
            type: "double",
            nullable: true,
            oldClrType: typeof(int),
            oldType: "int",
            oldNullable: true);
    }

    /// <summary>
    /// Down restores int for the same eight columns with old and new types swapped. Narrowing
    /// cannot keep fractional milliseconds, so a value such as 1500.75 stored after Up does not
    /// come back exactly. Values above 2147483647 do not fit in int, and how MySQL treats them
    /// depends on the server's SQL mode.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder) {
        // Here oldClrType and oldType name double, because that is the column type Up left behind;
        // nullability is unchanged.
        migrationBuilder.AlterColumn<int>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_workorder",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);

        migrationBuilder.AlterColumn<int>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_test_prod",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);

        // Both stoppage_slice columns are narrowed again, mirroring the pair widened in Up.
        migrationBuilder.AlterColumn<int>(
            name: "planned_duration_milliseconds",
            table: "lorvilio_mes_stoppage_slice",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);

        migrationBuilder.AlterColumn<int>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_stoppage_slice",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);

        // As in Up, oldNullable is left out and so is false, matching the NOT NULL column. NULL
        // cannot appear here, so only fractional or oversized values are affected by the
        // narrowing.
        migrationBuilder.AlterColumn<int>(
            name: "used_planned_duration_milliseconds",
            table: "lorvilio_mes_stoppage",
            type: "int",
            nullable: false,
            oldClrType: typeof(double),
            oldType: "double");

        // The nullable planned duration on lorvilio_mes_stoppage keeps NULL rows as NULL when it
        // returns to int.
        migrationBuilder.AlterColumn<int>(
            name: "planned_duration_milliseconds",
            table: "lorvilio_mes_stoppage",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);

        migrationBuilder.AlterColumn<int>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_status",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);

        // The alert column is narrowed last. After Down, the schema again matches the model from
        // before this migration for these eight columns.
        migrationBuilder.AlterColumn<int>(
            name: "duration_milliseconds",
            table: "lorvilio_mes_alert",
            type: "int",
            nullable: true,
            oldClrType: typeof(double),
            oldType: "double",
            oldNullable: true);
    }

    /// <summary>
    /// Describes the entire model after Up, not only the changed columns. Entities are named by
    /// string rather than by CLR type, and each property states its CLR type, column type and
    /// column name explicitly, so this description does not read them from the entity classes.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder) {
        // MaxIdentifierLength 64 matches MySQL's 64-character limit on table, column and index
        // names. The proxy annotations record lazy-loading proxies as on and change-tracking
        // proxies as off for this context.
        modelBuilder
            .HasAnnotation("ProductVersion", "7.0.0")
            .HasAnnotation("Proxies:ChangeTracking", false)
            .HasAnnotation("Proxies:CheckEquality", false)
            .HasAnnotation("Proxies:LazyLoading", true)
            .HasAnnotation("Relational:MaxIdentifierLength", 64);

        // Alert maps to lorvilio_mes_alert. Its DurationMilliseconds is double? here, in line with
        // the last AlterColumn in Up.
        modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b => {
            // A Guid is stored as its text form in char(36): 32 hex digits plus 4 hyphens make 36
            // characters. ValueGeneratedOnAdd marks the key as generated when an entity is added.
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<double?>("DurationMilliseconds")
                .HasColumnType("double")
                .HasColumnName("duration_milliseconds");

            // datetime(6) keeps six fractional-second digits, which is microsecond precision. The
            // column name drops the Utc suffix of the property, so ended_on backs EndedOnUtc.
            b.Property<DateTimeOffset?>("EndedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("ended_on");

            b.Property<int?>("Index")
                .HasColumnType("int")
                .HasColumnName("index");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("char(36)")
                .HasColumnName("instance_id");

            // Booleans map to tinyint(1), MySQL's usual boolean column, holding 0 or 1.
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

            // Alert's Value is free text in longtext, unlike CounterSlice, whose Value is a
            // double.
            b.Property<string>("Value")
                .HasColumnType("longtext")
                .HasColumnName("value");

            b.HasKey("Id");

            // This composite index serves lookups on its leftmost columns. For example, it helps a
            // query on TenantId alone or on TenantId and UnitUid, but not a query on UnitUid
            // alone.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_alert");
        });

        // CounterSlice maps to lorvilio_mes_counter_slice. It has no duration column, so nothing
        // here is touched by Up or Down.
        modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b => {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            // Both anomaly values are nullable doubles, while CurrentValue, PrevValue and Value
            // below are required doubles.
            b.Property<double?>("AnomalyPrevValue")
                .HasColumnType("double")
                .HasColumnName("anomaly_prev_value");

            b.Property<double?>("AnomalyValue")
                .HasColumnType("double")
                .HasColumnName("anomaly_value");

            b.Property<double>("CurrentValue")
                .HasColumnType("double")
                .HasColumnName("current_value");

            // Because of the database default, a row inserted with ExcludeFromOee left null gets
            // false from MySQL: EF Core omits a property still at its CLR default when a store
            // default exists.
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

            // Being varchar(255) rather than longtext, as in CounterStatus, lets MeasureUnit take
            // part in the composite index below. MySQL will not index a longtext column without a
            // prefix length.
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

            // SignalType is varchar(255) for the same reason: it is one of the seven columns of
            // the CounterSlice index.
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

            // This seven-column index begins with the same three columns as the Alert index. A
            // lookup can use it as far as its leading columns are fixed by equality, up to SliceOn
            // at the end.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

            b.ToTable("lorvilio_mes_counter_slice");
        });

        // CounterStatus keeps one row per counter reading, with current and previous values; its
        // index covers only the four columns that identify the reading.
        modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b => {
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

            // Unlike CounterSlice, MeasureUnit and SignalType are longtext here, which fits with
            // neither being part of this entity's index.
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

            // ResetOn and UpdatedOn are nullable, so a status that has never been reset or updated
            // holds NULL in them.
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

            b.ToTable("lorvilio_mes_counter_status");
        });

        // MesStatus maps to lorvilio_mes_status, the table whose duration_milliseconds Up widens.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b => {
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

            // HeartbeatOnUtc is a nullable datetime(6) alongside StartedOnUtc and EndedOnUtc. It
            // is the only heartbeat column in the model.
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

            // The index leads with TenantId, then the start and end times. A query with a fixed
            // tenant and a StartedOnUtc range can seek through it; columns after a range condition
            // are not used for seeking.
            b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

            b.ToTable("lorvilio_mes_status");
        });

        // Stoppage carries both duration columns that Up changes on lorvilio_mes_stoppage: a
        // nullable planned one and a required used one.
        modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b => {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<DateTimeOffset?>("EndedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("ended_on");

            // ExcludeFromOee has the same false database default as on CounterSlice, so a null
            // value on insert becomes false.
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

            // PlannedDurationMilliseconds is double? to match the nullable column Up produces.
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

            // StartedOnSystemTimeUtc maps to started_on_system and is nullable, alongside the
            // required StartedOnUtc.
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

            // UsedPlannedDurationMilliseconds is a non-nullable double, matching the NOT NULL
            // double column from Up; reading a row therefore always yields a number.
            b.Property<double>("UsedPlannedDurationMilliseconds")
                .HasColumnType("double")
                .HasColumnName("used_planned_duration_milliseconds");

            b.HasKey("Id");

            // Two indexes serve different lookups: one by planned flag, priority and start time,
            // and one by tenant, unit and reading definition.
            b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_stoppage");
        });

        // StoppageSlice has the same columns as Stoppage, except that it has DurationMilliseconds
        // in place of UsedPlannedDurationMilliseconds. It carries both stoppage_slice columns that
        // Up widens.
        modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b => {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            // DurationMilliseconds here is double?, matching the second stoppage_slice
            // AlterColumn.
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

            // PlannedDurationMilliseconds is double?, matching the first stoppage_slice
            // AlterColumn; both stay nullable.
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

            // These indexes match Stoppage's two indexes column for column, so queries over either
            // table can use the same index layout.
            b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_stoppage_slice");
        });

        // TestProduction maps to lorvilio_mes_test_prod, the table whose duration column Up widens
        // second.
        modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b => {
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

            // Value is a required boolean stored in tinyint(1), unlike the text or double Value
            // columns of Alert and CounterSlice.
            b.Property<bool>("Value")
                .HasColumnType("tinyint(1)")
                .HasColumnName("value");

            b.HasKey("Id");

            // Index appears here as an index column after TenantId and UnitUid, with no
            // ReadingDefUid, since this entity has no such property.
            b.HasIndex("TenantId", "UnitUid", "Index");

            b.ToTable("lorvilio_mes_test_prod");
        });

        // WorkOrder maps to lorvilio_mes_workorder, the first table Up and Down alter.
        modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b => {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<string>("Description")
                .HasColumnType("longtext")
                .HasColumnName("description");

            b.Property<Guid>("DeviceUid")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("device_uid")
                .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

            b.Property<string>("DisplayName")
                .HasColumnType("longtext")
                .HasColumnName("display_name");

            // DurationMilliseconds is double?, matching the first AlterColumn in Up.
            b.Property<double?>("DurationMilliseconds")
                .HasColumnType("double")
                .HasColumnName("duration_milliseconds");

            b.Property<DateTimeOffset?>("EndedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("ended_on");

            b.Property<string>("ExternalGroupCode")
                .HasColumnType("longtext")
                .HasColumnName("external_group_code");

            // ExternalId is capped at 50 characters both in the model and in the varchar(50)
            // column. StockExternalId below has the same cap, and both columns sit in this
            // entity's index.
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

            // The property name and the column name differ here: Source is stored in stock_source,
            // so SQL against the table must use the column name.
            b.Property<string>("Source")
                .HasColumnType("longtext")
                .HasColumnName("stock_source");

            b.Property<DateTimeOffset>("StartedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on");

            // StockCycle was already double before this migration, and neither Up nor Down touches
            // it.
            b.Property<double?>("StockCycle")
                .HasColumnType("double")
                .HasColumnName("stock_cycle");

            b.Property<string>("StockCycleDurationType")
                .HasColumnType("longtext")
                .HasColumnName("stock_cycle_duration_type");

            b.Property<string>("StockCycleType")
                .HasColumnType("longtext")
                .HasColumnName("stock_cycle_type");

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

            // This six-column index runs from TenantId through DeviceUid, UnitUid and
            // ReadingDefUid to the two external ids. Its varchar(50) id columns can be indexed
            // directly, which longtext columns cannot.
            b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

            b.ToTable("lorvilio_mes_workorder");
        });
    }
}
