/*
 * Makes the device_uid column of lorvilio_mes_reading_def optional and records the full entity
 * model as it stands once that change is applied. EF Core runs Up when the migration is applied
 * and Down when it is reverted; both alter the same single column and nothing else.
 * BuildTargetModel describes every entity, column and index after the change, and EF Core uses it
 * as the model state for this point in the migration history. The altered column appears there as
 * a nullable Guid, while device_uid on the unit and work order tables stays required. No rows are
 * read or rewritten by the code here; only the column definition changes.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// DbContext ties this migration to MesDbContext, so the tooling only picks it up for that
    /// context. The Migration attribute supplies the id that EF Core sorts by and records in its
    /// history table; the leading digits decide where it falls among the other migrations.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825145011_MesReadingDef_DeviceUid_Nullable")]
    public class MesReadingDefDeviceUidNullable : Migration
    {
        /// <summary>
        /// Up only relaxes a constraint. Old and new type are both uuid, so the sole change is
        /// dropping NOT NULL; existing device_uid values stay as they are, and nothing else in the
        /// table changes.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // oldNullable is left at its default of false, which tells EF Core that the column is
            // currently NOT NULL. defaultValue null means no column default is set, so a row
            // inserted without device_uid now stores NULL instead of failing.
            migrationBuilder.AlterColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "uuid",
                nullable: true,
                defaultValue: null,
                oldClrType: typeof(Guid),
                oldType: "uuid");
        }

        /// <summary>
        /// Reverting makes device_uid required again on lorvilio_mes_reading_def. The column
        /// default becomes the all-zero Guid, so inserts that leave the column out get that value
        /// instead of failing.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // oldNullable true describes the state Up leaves behind, so the generated change both
            // restores NOT NULL and sets a column default. Rows that hold NULL when this runs bear
            // on whether the revert succeeds, so check them before rolling back.
            migrationBuilder.AlterColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "uuid",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                oldClrType: typeof(Guid),
                oldType: "uuid",
                oldNullable: true);
        }

        /// <summary>
        /// Holds the target model for this migration, with the reading definition's DeviceUid now
        /// nullable. The obsolete-member warnings 612 and 618 are silenced around the body because
        /// the generated builder calls may use members marked obsolete. Editing this method changes
        /// only what EF Core believes the schema is at this point in the history, not the database.
        /// The next migration is computed from the model snapshot kept beside the migrations, so
        /// that snapshot must agree with this one.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Annotations recorded with the model. Change-tracking proxies and proxy equality
            // checks are off, and lazy-loading proxies are on. 63 matches the PostgreSQL
            // identifier length limit, which EF Core uses to shorten generated names such as index
            // names that would run longer.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Sets identity-by-default as the value-generation strategy for integer key columns.
            // Every key in this model is a uuid Id, so the setting does not shape any key column
            // shown here.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Each entity is registered under its type name as a string, so the snapshot does not
            // need the entity classes to exist in the form they had when it was built. The table
            // name comes from ToTable at the end of each block.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // ValueGeneratedOnAdd marks the key as generated when a new entity is added,
                    // so code creating an alert can leave Id unset. The same pattern opens every
                    // entity block in this model.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Nullable double, so an alert that is still open can be stored without a
                    // duration; the column accepts NULL.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    // The property name carries a Utc suffix but the column is ended_on. Raw SQL
                    // has to use the column names given by HasColumnName, not the property names.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // Non-nullable bool, so the column is NOT NULL and EF Core writes false when
                    // the property is never set.
                    b.Property<bool>("IsArray")
                        .HasColumnType("boolean")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    // Required uuid. The model declares no relationships between entities, so the
                    // database does not check that a reading_def_uid matches any row in
                    // lorvilio_mes_reading_def.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    // RemoteId, InstanceId and TenantId are nullable uuids in every entity of this
                    // model, so each of these columns accepts NULL in every table.
                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // Purge, Remove and Sync are plain NOT NULL booleans on every entity here. No
                    // defaults are configured for them, so EF Core always sends a value on insert.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    // Stored as unbounded text. The counter slice stores its Value as double
                    // precision and test production stores its Value as boolean, so code that
                    // treats Value generically must account for the column type.
                    b.Property<string>("Value")
                        .HasColumnType("text")
                        .HasColumnName("value");

                    // The uuid Id is the primary key. Uid-style columns elsewhere in the model are
                    // plain columns, not keys.
                    b.HasKey("Id");

                    // A non-unique composite B-tree index. It helps queries that filter on a
                    // leading prefix, for example TenantId alone or TenantId plus UnitUid. A query
                    // filtering only on ReadingDefUid gains little from it, and duplicate triples
                    // are allowed.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The null second argument is the schema name. None is set, so the table is
                    // created in the connection's default schema. Every entity block ends the same
                    // way.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // Counter slice rows hold a previous value, a current value and a value together with
            // anomaly fields, all mapped to double precision columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Both anomaly values are nullable doubles. They can be NULL even where
                    // IsPotentialAnomaly is set, because the model ties no constraint between
                    // these columns.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    // The column has a database default of false. Because the property is a
                    // nullable bool and ValueGeneratedOnAdd is set, EF Core leaves the column out
                    // of the INSERT when the property is null, and the row gets false. An inserted
                    // row therefore cannot receive NULL through EF Core this way, though an update
                    // can still write NULL.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("text")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("boolean")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("text")
                        .HasColumnName("measure_unit");

                    // PrevValue, CurrentValue and Value are all non-nullable doubles, so each must
                    // be present for every slice row.
                    b.Property<double>("PrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    // ReceivedOn is required, while SliceOn, the other timestamp, is also
                    // required. Both map to timestamp with time zone columns.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // SignalType and MeasureUnit are text columns that also appear in the
                    // composite index below, so their exact stored strings matter to index
                    // lookups.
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

                    // A seven-column, non-unique index in this order. A query filtering on
                    // TenantId, UnitUid and ReadingDefUid can use its leading part. A query
                    // filtering only on SliceOn cannot use the leading columns and gets little
                    // benefit.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // Counter status holds one row per counter with its current and previous values. Its
            // ExcludeFromOee column follows the same default-on-insert rule as the counter slice.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    // Same rule as the other ExcludeFromOee columns: a null value on insert
                    // becomes false in the database through the column default.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // IsPulse is a required bool, so it is written false when left unset.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // ResetOn and UpdatedOn are both nullable, so a status row can exist before
                    // either time is known.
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

                    // The leading three columns match the alert index, with Index added as a
                    // fourth. Index is nullable, and PostgreSQL B-tree indexes still include rows
                    // where it is NULL.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Device rows carry their own Uid next to the Id key, and these Uid values are what
            // the *_uid columns in other tables hold.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // The property is DataCollectorType but the column is collector_type. Its
                    // companion text name maps to collector_type_name.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("integer")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("text")
                        .HasColumnName("collector_type_name");

                    b.Property<string>("DisplayText")
                        .HasColumnType("text")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("text")
                        .HasColumnName("external_id");

                    // InsertedOn is a required timestamp. Device, reading definition and unit
                    // share this column.
                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    // Uid is required but carries no unique constraint, and the index below is
                    // non-unique. Two device rows may therefore share a Uid as far as the schema
                    // is concerned.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Index ordered tenant, instance, then Uid, which suits lookups scoped to a
                    // tenant before narrowing to a device.
                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device", (string)null);
                });

            // This is the entity whose device_uid column Up changes. The rest of its mapping is
            // unaffected by this migration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // Now Guid? with a nullable uuid column, matching Up. Code reading this
                    // property must handle null, and so must any mapping that copies it into the
                    // non-nullable DeviceUid of the unit or work order.
                    b.Property<Guid?>("DeviceUid")
                        .HasColumnType("uuid")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("text")
                        .HasColumnName("display_text");

                    // Same default-on-insert rule as in the counter tables: a null ExcludeFromOee
                    // on insert is stored as false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("text")
                        .HasColumnName("external_id");

                    // FormulaName is free text and is part of the composite index below.
                    b.Property<string>("FormulaName")
                        .HasColumnType("text")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // The property is MeasurementUnit but the column is si_unit. Note that the
                    // counter tables use a MeasureUnit property mapped to measure_unit.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("text")
                        .HasColumnName("si_unit");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<string>("SignalCategory")
                        .HasColumnType("text")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    // Uid and UnitUid stay required on this table. Only DeviceUid became optional,
                    // so a reading definition still needs a unit reference even without a device.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Seven-column non-unique index with DeviceUid third. Rows whose device_uid is
                    // NULL stay in the index, since PostgreSQL B-tree indexes include nulls. A
                    // lookup supplying TenantId and InstanceId but leaving DeviceUid open can
                    // still use the first two columns.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def", (string)null);
                });

            // Stoppage rows record a start, an optional end, priority, planned flags and a planned
            // duration. Their column layout is close to that of the stoppage slice table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // The same false-on-insert default applies here.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    // PlannedDurationMilliseconds is nullable, but UsedPlannedDurationMilliseconds
                    // below is a required double, so every stoppage row stores some used value,
                    // zero included.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double precision")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // The property is StartedOnSystemTimeUtc and the column is started_on_system.
                    // It is nullable, unlike started_on, which is required.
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

                    // TriggeredBy is unbounded text, also present on the counter slice and
                    // stoppage slice tables.
                    b.Property<string>("TriggeredBy")
                        .HasColumnType("text")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This table has two indexes. The first leads with IsPlanned and Priority and
                    // ends with StartedOnUtc, suiting queries that filter on planned state and
                    // priority and then order or range by start time.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // The second index follows the tenant, unit and reading-definition pattern
                    // used by the alert table.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Stoppage slices mirror the stoppage columns, with two differences: they add a
            // nullable DurationMilliseconds and omit UsedPlannedDurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // The same false-on-insert default as the other ExcludeFromOee columns.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double precision")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    // The slice table repeats both stoppage indexes, so queries written against
                    // either table can rely on the same access paths.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // The table name lorvilio_mes_status does not follow the entity name. This entity has
            // no unit or reading-definition columns and is scoped only by tenant and instance.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc maps to heartbeat_on and is nullable, so a status row may
                    // exist with no heartbeat recorded.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // IsOnline is required, while IsPlanned on this entity is nullable, unlike the
                    // required IsPlanned on the stoppage tables.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("boolean")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Tenant first, then start and end times. This suits range queries over a
                    // tenant's status periods. EndedOnUtc is nullable, and rows with a NULL end
                    // still appear in the index.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // The table name is lorvilio_mes_test_prod. Each row ties a boolean Value to a unit
            // and a time span.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    // Value is a required boolean here, written false when unset.
                    b.Property<bool>("Value")
                        .HasColumnType("boolean")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique index on tenant, unit and Index. There is no reading-definition
                    // column in this entity.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // Unit rows hold their own Uid and the device they belong to.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // Unlike the reading definition after Up, DeviceUid here stays a required Guid
                    // with a NOT NULL column. This migration does not touch lorvilio_mes_unit.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("uuid")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("text")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Index mirrors the device index with DeviceUid inserted, so a unit lookup by
                    // tenant, instance and device can use all three leading columns.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit", (string)null);
                });

            // Work orders carry stock-related columns beside the order fields; both are stored in
            // lorvilio_mes_workorder.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

                    // DeviceUid here is a required Guid with a fixed database default configured
                    // through HasDefaultValue and ValueGeneratedOnAdd. The column stays NOT NULL,
                    // unlike device_uid on the reading definition table.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("text")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    // Unlike the text ExternalId columns on other tables, this one is limited to
                    // 50 characters. PostgreSQL rejects longer values instead of cutting them, so
                    // saving a 51-character ExternalId without trailing spaces fails.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // IsStock and IsWorkOrder are separate required flags. The model does not stop
                    // both being true or both false on the same row.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // The property is Source but the column is stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    // StockCycle is a nullable double. Its two type columns that follow are free
                    // text with no constraint on their values.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("double precision")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_type");

                    // StockExternalId has the same 50-character limit as ExternalId, and the same
                    // failure on longer input.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)")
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

                    // Six-column non-unique index from tenant through both external ids. Two work
                    // orders with identical values in all six columns are allowed.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // The last entity in the target model. Any entity or column missing from this
                    // method is treated as absent at this point in the migration history.
                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
