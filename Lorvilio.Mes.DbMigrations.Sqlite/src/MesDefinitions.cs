/*
 * Defines the EF Core migration that creates the SQLite tables for devices, their units and the
 * reading definitions under each unit, together with their lookup indexes. Up creates the parent
 * table before each child and then the indexes, and Down drops the tables in the reverse order.
 * BuildTargetModel describes the entity model as it stands once this migration is applied. That
 * model also maps alert, counter, stoppage, status, test-production and work-order entities, but
 * Up creates tables only for the device, unit and reading-definition entities. Every mapped entity
 * has tenant_id, instance_id and remote_id columns, plus sync, remove and purge flags.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations;

/// <summary>
/// The DbContext attribute binds this migration to MesDbContext, so it is only applied for that
/// context. The Migration attribute's id sets the order in which EF Core applies migrations, and it
/// is the key recorded in the migrations history table once Up has run.
/// </summary>
[DbContext(typeof(MesDbContext))]
[Migration("20230824153921_MesDefinitions")]
public class MesDefinitions : Migration
{
    /// <summary>
    /// Creates the three tables and then the six indexes. Each child table names its parent in a
    /// foreign key, so device must exist before unit, and unit before reading_def. On SQLite the
    /// foreign keys are declared inside CreateTable because ALTER TABLE there cannot add a
    /// constraint to an existing table.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // This is the root table of the hierarchy. Guids are stored as TEXT, and bools and longs
        // as INTEGER, because SQLite has no native Guid or bool type. Only id, device_uid,
        // inserted_on and the three flags are NOT NULL, so a row may omit every other column.
        migrationBuilder.CreateTable(
            name: "lorvilio_mes_device",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                display_text = table.Column<string>(type: "TEXT", nullable: true),
                config_uid = table.Column<Guid>(type: "TEXT", nullable: true),
                device_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                name = table.Column<string>(type: "TEXT", nullable: true),
                inserted_on = table.Column<long>(type: "INTEGER", nullable: false),
                collector_type = table.Column<int>(type: "INTEGER", nullable: true),
                collector_type_name = table.Column<string>(type: "TEXT", nullable: true),
                tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                instance_id = table.Column<Guid>(type: "TEXT", nullable: true),
                external_id = table.Column<string>(type: "TEXT", nullable: true),
                external_group_code = table.Column<string>(type: "TEXT", nullable: true),
                remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                sync = table.Column<bool>(type: "INTEGER", nullable: false),
                remove = table.Column<bool>(type: "INTEGER", nullable: false),
                purge = table.Column<bool>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // The id column has no database default. Its Guid is supplied by EF Core when the
                // entity is added (see ValueGeneratedOnAdd in the target model), so a raw SQL
                // insert must give one itself.
                table.PrimaryKey("PK_lorvilio_mes_device", x => x.id);
            });

        // Each unit belongs to exactly one device through the non-nullable device_id. Apart from
        // device_id and unit_uid in place of the device-specific columns, the unit table has the
        // same tenant, instance, external, remote and flag columns as device.
        migrationBuilder.CreateTable(
            name: "lorvilio_mes_unit",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                device_id = table.Column<Guid>(type: "TEXT", nullable: false),
                unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                name = table.Column<string>(type: "TEXT", nullable: true),
                inserted_on = table.Column<long>(type: "INTEGER", nullable: false),
                tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                instance_id = table.Column<Guid>(type: "TEXT", nullable: true),
                external_id = table.Column<string>(type: "TEXT", nullable: true),
                external_group_code = table.Column<string>(type: "TEXT", nullable: true),
                remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                sync = table.Column<bool>(type: "INTEGER", nullable: false),
                remove = table.Column<bool>(type: "INTEGER", nullable: false),
                purge = table.Column<bool>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // The key is the surrogate id. The unit_uid column is a separate value and is not
                // unique, because no unique index is declared on it.
                table.PrimaryKey("PK_lorvilio_mes_unit", x => x.id);
                // device_id must match an existing lorvilio_mes_device.id whenever the database
                // enforces foreign keys. Cascade means that deleting a device row deletes all its
                // unit rows in the same statement. That in turn removes their reading_def rows
                // through the next foreign key.
                table.ForeignKey(
                    name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                    column: x => x.device_id,
                    principalTable: "lorvilio_mes_device",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Each reading definition hangs under one unit through unit_id. The exclude_from_oee
        // column is nullable but has a database default of false, so an insert that leaves the
        // column out stores 0 rather than NULL. An explicit NULL is still kept as NULL.
        migrationBuilder.CreateTable(
            name: "lorvilio_mes_reading_def",
            columns: table => new
            {
                id = table.Column<Guid>(type: "TEXT", nullable: false),
                unit_id = table.Column<Guid>(type: "TEXT", nullable: false),
                address = table.Column<int>(type: "INTEGER", nullable: false),
                readingdef_name = table.Column<string>(type: "TEXT", nullable: true),
                readingdef_display_text = table.Column<string>(type: "TEXT", nullable: true),
                readingdef_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                formula_name = table.Column<string>(type: "TEXT", nullable: true),
                si_unit = table.Column<string>(type: "TEXT", nullable: true),
                inserted_on = table.Column<long>(type: "INTEGER", nullable: false),
                external_signal_type = table.Column<string>(type: "TEXT", nullable: true),
                external_signal_category = table.Column<string>(type: "TEXT", nullable: true),
                exclude_from_oee = table.Column<bool>(type: "INTEGER", nullable: true, defaultValue: false),
                tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                instance_id = table.Column<Guid>(type: "TEXT", nullable: true),
                external_id = table.Column<string>(type: "TEXT", nullable: true),
                external_group_code = table.Column<string>(type: "TEXT", nullable: true),
                remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                sync = table.Column<bool>(type: "INTEGER", nullable: false),
                remove = table.Column<bool>(type: "INTEGER", nullable: false),
                purge = table.Column<bool>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // As with the other tables, the primary key is the Guid id. readingdef_uid is
                // stored separately and is not unique.
                table.PrimaryKey("PK_lorvilio_mes_reading_def", x => x.id);
                // This is the second link of the cascade chain. Deleting a unit removes its
                // reading definitions. For example, deleting one device with two units that have
                // three reading definitions each removes 1 + 2 + 6 = 9 rows.
                table.ForeignKey(
                    name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                    column: x => x.unit_id,
                    principalTable: "lorvilio_mes_unit",
                    principalColumn: "id",
                    onDelete: ReferentialAction.Cascade);
            });

        // None of the indexes in Up is unique, so duplicate tenant/instance/uid combinations are
        // accepted. This composite index is ordered tenant_id, instance_id, device_uid. A lookup
        // can use it only when it filters on tenant_id, alone or together with the later columns
        // in that order.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
            table: "lorvilio_mes_device",
            columns: new[] { "tenant_id", "instance_id", "device_uid" });

        // This five-column index leads with tenant_id and instance_id and ends with
        // readingdef_uid, formula_name and si_unit. It serves lookups that pin down a reading
        // definition together with its formula and unit within one tenant and instance.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_formula_name_si_unit",
            table: "lorvilio_mes_reading_def",
            columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

        // This index omits instance_id, so lookups by tenant, readingdef_uid and external_id work
        // across all instances of a tenant.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
            table: "lorvilio_mes_reading_def",
            columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

        // Indexes the foreign key column, so fetching a unit's reading definitions, and the
        // cascade delete from a unit, do not scan the whole reading_def table.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_reading_def_unit_id",
            table: "lorvilio_mes_reading_def",
            column: "unit_id");

        // Indexes device_id for the same reason: it supports loading a device's units and the
        // cascade from lorvilio_mes_device.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_unit_device_id",
            table: "lorvilio_mes_unit",
            column: "device_id");

        // This index is shaped like the device index, but on unit_uid. It is not unique either, so
        // the same unit_uid can appear more than once for a tenant and instance.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
            table: "lorvilio_mes_unit",
            columns: new[] { "tenant_id", "instance_id", "unit_uid" });
    }

    /// <summary>
    /// Reverses Up. The indexes need no separate drop, because dropping a table removes its indexes
    /// with it. The tables other than these three are left untouched.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The child table is dropped first, so that no remaining table still references one being
        // dropped.
        migrationBuilder.DropTable(
            name: "lorvilio_mes_reading_def");

        // The unit table goes next, since it references device and is itself referenced only by
        // the reading_def table, already gone.
        migrationBuilder.DropTable(
            name: "lorvilio_mes_unit");

        // The root table is dropped last, once nothing points at it any more.
        migrationBuilder.DropTable(
            name: "lorvilio_mes_device");
    }

    /// <summary>
    /// Describes the full entity model after this migration, mapping each CLR property to its
    /// column name and SQLite type. EF Core reads this as the migration's target model. Changes
    /// made here do not alter what Up or Down execute.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        // The proxy annotations record that lazy-loading proxies are on and change-tracking
        // proxies are off. Navigations such as Device, Units and ReadingDefs are therefore loaded
        // on first access rather than tracked through proxies.
        modelBuilder.HasAnnotation("ProductVersion", "7.0.0")
            .HasAnnotation("Proxies:ChangeTracking", false)
            .HasAnnotation("Proxies:CheckEquality", false)
            .HasAnnotation("Proxies:LazyLoading", true);

        // Maps MesAlertEntity to lorvilio_mes_alert. The alert refers to its unit and reading
        // definition only by the UnitUid and ReadingDefUid Guid values. No relationship is
        // configured for it, so deleting a unit or reading definition does not touch alert rows.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
        {
            // ValueGeneratedOnAdd on a Guid key makes EF Core assign a new Guid when the entity is
            // added with an empty Id. An Id that is already set is kept as it is.
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("TEXT")
                .HasColumnName("id");

            b.Property<double?>("DurationMilliseconds")
                .HasColumnType("REAL")
                .HasColumnName("duration_milliseconds");

            // Times are stored as long values in INTEGER columns. The column names drop the Utc
            // suffix of the property names, so raw SQL must use ended_on and started_on.
            b.Property<long?>("EndedOnUtc")
                .HasColumnType("INTEGER")
                .HasColumnName("ended_on");

            b.Property<int?>("Index")
                .HasColumnType("INTEGER")
                .HasColumnName("index");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("TEXT")
                .HasColumnName("instance_id");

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

            // Here the value column is TEXT. The counter slice maps value as REAL and test
            // production maps it as INTEGER, so a column of the same name has a different type in
            // each table.
            b.Property<string>("Value")
                .HasColumnType("TEXT")
                .HasColumnName("value");

            b.HasKey("Id");

            // This is a non-unique composite index led by TenantId. Queries that omit the tenant
            // cannot seek on it.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_alert");
        });

        // Maps MesCounterSliceEntity to lorvilio_mes_counter_slice. The non-nullable doubles
        // CurrentValue, PrevValue and Value always hold a number, while the two anomaly values may
        // be NULL.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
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

            // For a bool? property, a database default combined with ValueGeneratedOnAdd makes EF
            // Core leave the column out of the INSERT when the property is null. A null set in
            // code therefore reads back as false after saving, while an explicit true or false is
            // written as given.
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

            // This seven-column index is ordered tenant, unit, reading definition, index, signal
            // type, measure unit and slice_on. With slice_on last, a query that fixes the first
            // six columns can read a time range of slices straight from the index.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

            b.ToTable("lorvilio_mes_counter_slice");
        });

        // Maps MesCounterStatusEntity to lorvilio_mes_counter_status. It has the same unit,
        // reading definition and Index identity columns as the counter slice, but no slice time.
        // ResetOn and UpdatedOn are nullable longs, so a row may have neither set.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("TEXT")
                .HasColumnName("id");

            b.Property<double>("CurrentValue")
                .HasColumnType("REAL")
                .HasColumnName("current_value");

            // This has the same null-to-false insert behaviour as the other ExcludeFromOee
            // properties.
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

            // The index stops at Index and leaves out SignalType and MeasureUnit, unlike the
            // counter-slice index.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

            b.ToTable("lorvilio_mes_counter_status");
        });

        // Maps MesDeviceEntity onto the lorvilio_mes_device table created in Up; the columns match
        // one for one.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("TEXT")
                .HasColumnName("id");

            b.Property<Guid?>("ConfigUid")
                .HasColumnType("TEXT")
                .HasColumnName("config_uid");

            // The DataCollectorType and DataCollectorTypeName properties map to the shorter column
            // names collector_type and collector_type_name.
            b.Property<int?>("DataCollectorType")
                .HasColumnType("INTEGER")
                .HasColumnName("collector_type");

            b.Property<string>("DataCollectorTypeName")
                .HasColumnType("TEXT")
                .HasColumnName("collector_type_name");

            b.Property<Guid>("DeviceUid")
                .HasColumnType("TEXT")
                .HasColumnName("device_uid");

            b.Property<string>("DisplayText")
                .HasColumnType("TEXT")
                .HasColumnName("display_text");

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

            b.HasKey("Id");

            // This matches IX_lorvilio_mes_device_tenant_id_instance_id_device_uid from Up. The
            // property order here determines the column order of that index.
            b.HasIndex("TenantId", "InstanceId", "DeviceUid");

            b.ToTable("lorvilio_mes_device");
        });

        // Maps MesReadingDefEntity onto lorvilio_mes_reading_def. Several property names differ
        // from their columns, so raw SQL must use the column names shown.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("TEXT")
                .HasColumnName("id");

            b.Property<int>("Address")
                .HasColumnType("INTEGER")
                .HasColumnName("address");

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

            b.Property<string>("ExternalSignalCategory")
                .HasColumnType("TEXT")
                .HasColumnName("external_signal_category");

            b.Property<string>("ExternalSignalType")
                .HasColumnType("TEXT")
                .HasColumnName("external_signal_type");

            b.Property<string>("FormulaName")
                .HasColumnType("TEXT")
                .HasColumnName("formula_name");

            b.Property<long>("InsertedOn")
                .HasColumnType("INTEGER")
                .HasColumnName("inserted_on");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("TEXT")
                .HasColumnName("instance_id");

            // MeasurementUnit is stored in the si_unit column, which is the fifth column of the
            // five-column index below.
            b.Property<string>("MeasurementUnit")
                .HasColumnType("TEXT")
                .HasColumnName("si_unit");

            b.Property<bool>("Purge")
                .HasColumnType("INTEGER")
                .HasColumnName("purge");

            b.Property<string>("ReadingDefinitionDisplayText")
                .HasColumnType("TEXT")
                .HasColumnName("readingdef_display_text");

            b.Property<string>("ReadingDefinitionName")
                .HasColumnType("TEXT")
                .HasColumnName("readingdef_name");

            b.Property<Guid>("ReadingDefinitionUid")
                .HasColumnType("TEXT")
                .HasColumnName("readingdef_uid");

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

            b.Property<Guid>("UnitId")
                .HasColumnType("TEXT")
                .HasColumnName("unit_id");

            b.HasKey("Id");

            // This corresponds to IX_lorvilio_mes_reading_def_unit_id created in Up for the
            // foreign key.
            b.HasIndex("UnitId");

            // This corresponds to the tenant, readingdef_uid and external_id index created in Up.
            b.HasIndex("TenantId", "ReadingDefinitionUid", "ExternalId");

            // This corresponds to the five-column index created in Up. The FormulaName and
            // MeasurementUnit properties map to formula_name and si_unit.
            b.HasIndex("TenantId", "InstanceId", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

            b.ToTable("lorvilio_mes_reading_def");
        });

        // Maps MesStoppageEntity to lorvilio_mes_stoppage. StartedOnUtc is required but EndedOnUtc
        // may be NULL, so a row can be stored with only a start time.
        // UsedPlannedDurationMilliseconds is a non-nullable double, whereas
        // PlannedDurationMilliseconds may be NULL.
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

            b.Property<double>("UsedPlannedDurationMilliseconds")
                .HasColumnType("REAL")
                .HasColumnName("used_planned_duration_milliseconds");

            b.HasKey("Id");

            // This index is ordered is_planned, priority, started_on. It serves filters on
            // is_planned, optionally with priority, and then a range or ordering on started_on,
            // without touching the tenant index.
            b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_stoppage");
        });

        // Maps MesStoppageSliceEntity to lorvilio_mes_stoppage_slice. It has the stoppage columns
        // minus UsedPlannedDurationMilliseconds, plus a nullable DurationMilliseconds, and carries
        // the same two indexes.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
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

            // This repeats the is_planned, priority, started_on ordering of the stoppage index, so
            // both tables support the same lookups.
            b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_stoppage_slice");
        });

        // Maps MesSystemStatusEntity to lorvilio_mes_status, a table name that does not follow the
        // entity name. Unlike most of the other measurement entities, it has no UnitUid or
        // ReadingDefUid, so each row is scoped only by tenant and instance.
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

            b.Property<long?>("HeartbeatOnUtc")
                .HasColumnType("INTEGER")
                .HasColumnName("heartbeat_on");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("TEXT")
                .HasColumnName("instance_id");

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

            // Leading with tenant and then started_on lets a query for one tenant read status rows
            // in start order. EndedOnUtc sits in the index as well, so the end time can be taken
            // from it too.
            b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

            b.ToTable("lorvilio_mes_status");
        });

        // Maps MesTestProductionEntity to lorvilio_mes_test_prod. It carries a unit uid but no
        // reading definition uid, and its Value is a required bool.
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

            // The bool is stored as INTEGER 0 or 1, so raw SQL compares value with 0 or 1.
            b.Property<bool>("Value")
                .HasColumnType("INTEGER")
                .HasColumnName("value");

            b.HasKey("Id");

            // The index has no ReadingDefUid column, matching the entity, which has none.
            b.HasIndex("TenantId", "UnitUid", "Index");

            b.ToTable("lorvilio_mes_test_prod");
        });

        // Maps MesUnitEntity onto lorvilio_mes_unit. DeviceId is a non-nullable Guid, which is
        // what makes the Device relationship below required.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("TEXT")
                .HasColumnName("id");

            b.Property<Guid>("DeviceId")
                .HasColumnType("TEXT")
                .HasColumnName("device_id");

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

            b.Property<Guid>("UnitUid")
                .HasColumnType("TEXT")
                .HasColumnName("unit_uid");

            b.HasKey("Id");

            // This corresponds to IX_lorvilio_mes_unit_device_id in Up, which indexes the foreign
            // key.
            b.HasIndex("DeviceId");

            // This corresponds to the tenant, instance and unit_uid index in Up.
            b.HasIndex("TenantId", "InstanceId", "UnitUid");

            b.ToTable("lorvilio_mes_unit");
        });

        // Maps MesWorkOrderEntity to lorvilio_mes_workorder. The work order refers to its device,
        // unit and reading definition by uid only, with no configured relationships. The stock
        // properties Source, StockCycle, StockCycleType, StockCycleDurationType and
        // StockExternalId map to columns with a stock prefix.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("TEXT")
                .HasColumnName("id");

            b.Property<string>("Description")
                .HasColumnType("TEXT")
                .HasColumnName("description");

            // DeviceUid has a database default and is marked ValueGeneratedOnAdd, so EF Core may
            // leave it out of an INSERT and let the database fill it.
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

            // SQLite does not enforce a length on TEXT columns, so the limit of 50 is model
            // metadata only and is not checked by the database.
            b.Property<string>("ExternalId")
                .HasMaxLength(50)
                .HasColumnType("TEXT")
                .HasColumnName("external_id");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("TEXT")
                .HasColumnName("instance_id");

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

            // Source maps to stock_source, not to a column named source.
            b.Property<string>("Source")
                .HasColumnType("TEXT")
                .HasColumnName("stock_source");

            b.Property<long?>("StartedOnSystemTimeUtc")
                .HasColumnType("INTEGER")
                .HasColumnName("started_on_system");

            b.Property<long>("StartedOnUtc")
                .HasColumnType("INTEGER")
                .HasColumnName("started_on");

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

            // The six-column index leads with TenantId and DeviceUid. A lookup must fix the tenant
            // and device before the unit, reading definition or external ids can narrow it.
            b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

            b.ToTable("lorvilio_mes_workorder");
        });

        // Relationships are declared in separate Entity blocks after all the properties. The
        // foreign key properties are already mapped by the time HasOne refers to them.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
        {
            // This makes UnitId a required foreign key to MesUnitEntity, reached through the
            // reference navigation named Units. The inverse collection on the unit is ReadingDefs.
            // Cascade means EF Core deletes tracked reading definitions along with their unit, and
            // the database foreign key from Up removes the untracked ones.
            b.HasOne("Lorvilio.Mes.Entities.MesUnitEntity", "Units")
                .WithMany("ReadingDefs")
                .HasForeignKey("UnitId")
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();

            // Registers the Units reference navigation for lazy loading and change tracking on the
            // reading-definition side.
            b.Navigation("Units");
        });

        // The unit-to-device link is configured the same way as the reading-definition link above
        // it.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
        {
            // DeviceId is a required foreign key to MesDeviceEntity, with Device as the reference
            // and Units as the device's collection. Cascade matches
            // FK_lorvilio_mes_unit_lorvilio_mes_device_device_id in Up, so removing a device
            // removes its units and, through them, their reading definitions.
            b.HasOne("Lorvilio.Mes.Entities.MesDeviceEntity", "Device")
                .WithMany("Units")
                .HasForeignKey("DeviceId")
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();

            b.Navigation("Device");
        });

        // Declares the collection side of the device-to-unit relationship, so the Units collection
        // on a device lazily loads its unit rows.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
        {
            b.Navigation("Units");
        });

        // Declares the collection side of the unit-to-reading-definition relationship, so the
        // ReadingDefs collection on a unit lazily loads its reading definitions.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
        {
            b.Navigation("ReadingDefs");
        });
    }
}
