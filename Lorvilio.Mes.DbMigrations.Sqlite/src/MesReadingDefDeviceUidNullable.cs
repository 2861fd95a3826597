/*
 * Makes device_uid on lorvilio_mes_reading_def nullable in a SQLite database through EF Core
 * Migrations, and Down puts the NOT NULL rule back. The migrator calls Up when moving the database
 * forward past this migration and Down when rolling back past it, adding or removing this
 * migration's ID in its history table. BuildTargetModel describes the whole model as it stands
 * once Up has run: eleven entity types with their columns, keys, indexes and table names. Up and
 * Down carry only the one column change, while the target model gives the migrator the full shape
 * of each table, which the SQLite table rebuild draws on for the columns and indexes it has to
 * recreate.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to MesDbContext, so only that context's
    /// migrator picks it up. The Migration attribute's ID is what EF Core sorts by to decide the
    /// order in which migrations run, and it is the key written to the history table. Renaming it
    /// would make a database that already ran this migration see it as new and unapplied.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825145016_MesReadingDef_DeviceUid_Nullable")]
    public class MesReadingDefDeviceUidNullable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the NOT NULL rule is relaxed and the type stays TEXT. Existing rows keep their
            // values, and only new or updated rows can store null. SQLite cannot change a column's
            // nullability in place, so EF Core does this by rebuilding lorvilio_mes_reading_def:
            // it creates a new table, copies the rows, drops the old table and renames the new
            // one. The index that includes device_uid is recreated as part of that rebuild.
            migrationBuilder.AlterColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(Guid),
                oldType: "TEXT");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up by putting the NOT NULL rule back on device_uid, again through a SQLite
            // table rebuild. The oldNullable and oldType arguments must describe the column
            // exactly as Up leaves it, or the rebuild works from the wrong starting shape. Because
            // the column turns NOT NULL again, it gets a declared default value here; the type
            // stays TEXT, as it does in Up.
            migrationBuilder.AlterColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                oldClrType: typeof(Guid),
                oldType: "TEXT",
                oldNullable: true);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Entities are named here by string and not by CLR type, so this snapshot stays fixed
            // even if the entity classes change later. Alert rows map to lorvilio_mes_alert. Each
            // alert carries the unit and reading definition it belongs to, a required start time
            // and optional end, index and duration values.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // Every entity in this model has a Guid Id marked ValueGeneratedOnAdd and
                    // stored as TEXT. When an entity is added with an unset key, EF Core creates
                    // the Guid on the client, so no SQLite rowid or AUTOINCREMENT is involved.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Stored as REAL and nullable, so a row can exist before any duration has been
                    // worked out for it.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    // The property name ends in Utc but the column is ended_on, so raw SQL has to
                    // use the column names from HasColumnName and not the property names. The same
                    // pairing holds for StartedOnUtc and started_on throughout this model.
                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    // A nullable int for the index column. SQL equality never matches NULL, so a
                    // query for rows with no index has to use IS NULL.
                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    // InstanceId, RemoteId and TenantId are nullable Guids on every entity in this
                    // model, each stored as TEXT.
                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // SQLite has no boolean type, so bool properties are stored as INTEGER: false
                    // as 0 and true as 1.
                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    // Unlike IsArray, this flag is nullable, so the column can hold 0, 1 or NULL.
                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync are non-nullable bools on every entity in this model,
                    // so each inserted row writes 0 or 1 into all three.
                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    // ReadingDefUid and UnitUid are required Guids on alerts and are the second
                    // and third columns of the index below.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // Required, unlike ended_on, so every alert row stores a start value as a
                    // 64-bit INTEGER.
                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    // Here Value is a string stored as TEXT, while counter slices use a double and
                    // test production rows use a bool under the same column name.
                    b.Property<string>("Value")
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    // Id is the primary key, so lookups by id go through the key index and
                    // duplicate ids are rejected by the database.
                    b.HasKey("Id");

                    // A non-unique composite index, so duplicate key combinations are allowed.
                    // SQLite can use it for filters on a leading run of columns: tenant_id, then
                    // tenant_id with unit_uid, then all three. A filter on reading_def_uid alone
                    // cannot seek through it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // Binds the entity to its table name, which the Up and Down operations and any
                    // raw SQL must match.
                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slice rows map to lorvilio_mes_counter_slice. Each one holds a current and
            // previous reading, the difference-style Value and optional anomaly fields, keyed to a
            // unit, reading definition and slice time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Both anomaly values are nullable REALs, so a slice that holds no anomaly
                    // stores NULL in each.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_value");

                    // CurrentValue, PrevValue and Value are required doubles, so an insert must
                    // supply a number for each and cannot leave them NULL.
                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // A nullable bool with database default false that is also value-generated on
                    // add. On insert EF Core leaves the column out when the property is null, so
                    // SQLite fills in 0. For example, adding a slice with ExcludeFromOee null
                    // stores 0 and reads back false, while true stores 1. The same setup is used
                    // for counter status, reading definitions, stoppages and stoppage slices.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("Hint")
                        .HasColumnType("TEXT")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // Nullable, so "not flagged" can be 0 or NULL; a filter on
                    // is_potential_anomaly = 0 leaves out the NULL rows.
                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType are free TEXT with no length set, and both are
                    // part of the seven-column index below.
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

                    // ReceivedOn and SliceOn are required 64-bit INTEGERs. SliceOn is the last
                    // column of the composite index, so it can serve as a range or sort only after
                    // the six columns before it are fixed by equality.
                    b.Property<long>("ReceivedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<long>("SliceOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    // Free TEXT with no constraint; null is allowed because the property is a
                    // reference type and nothing marks it required.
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

                    // Seven columns in this order. A lookup that fixes tenant_id, unit_uid,
                    // reading_def_uid, index, signal_type and measure_unit can then range over
                    // slice_on through the index. Skipping a middle column, such as index, stops
                    // the seek at the columns before the gap. A NULL index only matches through IS
                    // NULL.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status rows map to lorvilio_mes_counter_status and hold the current and
            // previous reading of a counter with optional reset and update times. Unlike slices,
            // there is no slice time or anomaly data.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // A required flag stored as 0 or 1, present only on counter status in this
                    // model.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // ResetOn and UpdatedOn are nullable 64-bit INTEGERs, so a status row can
                    // exist before either has been set.
                    b.Property<long?>("ResetOn")
                        .HasColumnType("INTEGER")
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

                    b.Property<long?>("UpdatedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // Non-unique, so the database does not stop two status rows for the same
                    // tenant, unit, reading definition and index. Only the four leading columns
                    // are indexed; signal_type and measure_unit lookups are not covered here.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Device rows map to lorvilio_mes_device. Each row has its own Id key and a separate
            // required Uid, together with naming, external reference and collector type fields.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    // The property DataCollectorType maps to the column collector_type and is
                    // stored as a nullable int. The name beside it maps to collector_type_name.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("TEXT")
                        .HasColumnName("collector_type_name");

                    b.Property<string>("DisplayText")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_text");

                    // ExternalGroupCode and ExternalId are unlimited TEXT on devices, unlike the
                    // work order columns that carry a maximum length.
                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    // Required 64-bit INTEGER, so every device insert writes a value.
                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    // Uid is required but is not the key, and the only index covering it is
                    // non-unique. Two device rows may share a uid as far as the database is
                    // concerned.
                    b.Property<Guid>("Uid")
                        .HasColumnType("TEXT")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Ordered tenant_id, instance_id, uid. A lookup by uid alone cannot seek here;
                    // it needs tenant_id and instance_id fixed first.
                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device");
                });

            // Reading definition rows map to lorvilio_mes_reading_def, the table that Up and Down
            // change.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    // Now a nullable Guid, matching what Up leaves in the database. This snapshot
                    // and the database must agree, or the next migration added for this context
                    // would try to change the column again.
                    b.Property<Guid?>("DeviceUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_text");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    // FormulaName is free TEXT and the sixth column of the reading definition
                    // index.
                    b.Property<string>("FormulaName")
                        .HasColumnType("TEXT")
                        .HasColumnName("formula_name");

                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // The property MeasurementUnit maps to the column si_unit, and raw SQL or
                    // index names use si_unit.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("si_unit");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // SignalCategory and SignalType are free TEXT; only the other fields take part
                    // in the index below.
                    b.Property<string>("SignalCategory")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    // Uid and UnitUid are required, while DeviceUid beside them is now optional. A
                    // reading definition always has a unit but may have no device.
                    b.Property<Guid>("Uid")
                        .HasColumnType("TEXT")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // A seven-column non-unique index with device_uid third. SQLite indexes NULL
                    // values too, so rows with no device are still reachable through it with
                    // device_uid IS NULL after tenant_id and instance_id are fixed. The SQLite
                    // rebuild in Up has to recreate this index because device_uid is part of it.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            // Stoppage rows map to lorvilio_mes_stoppage. Each row has a required start, an
            // optional end, planning and priority fields, and links to a unit and reading
            // definition.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsPlanned is required here and on stoppage slices, but nullable on system
                    // status rows.
                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // The planned duration is nullable while the used planned duration below is
                    // required, so inserts must always give a used value even when no plan exists.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("REAL")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // StartedOnSystemTimeUtc maps to started_on_system and is nullable, kept apart
                    // from the required started_on.
                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Stoppages have two separate non-unique indexes. The first orders by
                    // is_planned, priority, then started_on, so a query fixing is_planned and
                    // priority can walk started_on in order. The second serves tenant, unit and
                    // reading definition lookups like the alert index.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Stoppage slice rows map to lorvilio_mes_stoppage_slice. They have the same columns
            // as stoppages except that a nullable duration_milliseconds replaces the required used
            // planned duration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Nullable, so a slice without an end can leave its duration NULL.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("planned_duration_milliseconds");

                    // Priority is a nullable int and the second column of the first index, so rows
                    // with NULL priority only match through IS NULL.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    // Same pair of indexes as on stoppages. Changing one table's indexes does not
                    // change the other's.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // System status rows map to lorvilio_mes_status, a table name that does not follow the
            // entity name. These rows carry no unit or reading definition, only online state,
            // planning and timing.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc maps to heartbeat_on and is nullable, separate from
                    // started_on and ended_on.
                    b.Property<long?>("HeartbeatOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsOnline is required, while IsPlanned below is nullable here, unlike on
                    // stoppages.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Ordered tenant_id, started_on, ended_on. A query fixing tenant_id can range
                    // over started_on through the index; ended_on only narrows rows once
                    // started_on is fixed by equality.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Test production rows map to lorvilio_mes_test_prod. They are keyed to a unit, with
            // an optional index, and hold a required boolean Value.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    // Value is a bool stored as 0 or 1, unlike the string Value on alerts and the
                    // double on counter slices.
                    b.Property<bool>("Value")
                        .HasColumnType("INTEGER")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Ordered tenant_id, unit_uid, index; there is no reading definition column on
                    // this entity.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // Unit rows map to lorvilio_mes_unit and link each unit to a device through DeviceUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    // Still a required Guid here. Only reading definitions had device_uid made
                    // nullable by this migration.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    // Like devices, units keep a required Uid apart from the Id key, and no unique
                    // index enforces it.
                    b.Property<Guid>("Uid")
                        .HasColumnType("TEXT")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Ordered tenant_id, instance_id, device_uid, uid, so listing one device's
                    // units needs tenant_id and instance_id fixed first to seek.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit");
                });

            // Work order rows map to lorvilio_mes_workorder. They hold order and stock details
            // along with device, unit and reading definition links, and carry both work order and
            // stock flags.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // A required Guid with a database default that is also value-generated on add,
                    // so on insert EF Core can leave the column to SQLite's declared default. It
                    // stays non-nullable, unlike device_uid on reading definitions.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    // SQLite does not enforce lengths on TEXT columns, so the 50 here is kept in
                    // the model but not checked by the database. The same applies to
                    // stock_external_id.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsStock and IsWorkOrder are two separate required flags, so the database
                    // itself allows both to be 1 or both to be 0 on one row.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // The property Source maps to the column stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_source");

                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    // StockCycle is a nullable REAL, and its two describing type fields are free
                    // TEXT.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("REAL")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_type");

                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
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

                    // Six columns in this order. device_uid comes second here, right after
                    // tenant_id, so filtering by tenant and device can seek without knowing unit
                    // or reading definition. external_id and stock_external_id only narrow once
                    // the four columns before them are fixed.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
