/*
 * Removes the formula_name column from lorvilio_mes_reading_def and rebuilds that table's
 * composite index without it. Down puts the column back as nullable varchar(255) and restores the
 * seven-column index. Up and Down each follow the same order: drop the index by name, change the
 * column, then recreate the index under the same name. BuildTargetModel describes the mapped
 * entities, their column types and their indexes as they stand after Up, and EF Core compares that
 * snapshot with the next model when it works out later schema changes. The DbContext and Migration
 * attributes bind the class to MesDbContext and give it the identifier recorded in migration
 * history.
 */
#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using Lorvilio.Mes.Data;

/// <inheritdoc />
[DbContext(typeof(MesDbContext))]
[Migration("20231127112157_NW-480-RemoveNumericFormulas_And_TimeDim")]
public class NW480RemoveNumericFormulas_And_TimeDim : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The index covers formula_name, so it is dropped before the column. That keeps the column
        // drop from touching an index, and lets the index be rebuilt below with exactly the
        // columns the target model lists. The name is cut to MySQL's 64-character identifier
        // limit: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un" is 63
        // characters, and the "~" makes 64. Old and new index share this name because the columns
        // that differ come after the cut.
        migrationBuilder.DropIndex(
            name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un~",
            table: "lorvilio_mes_reading_def");

        // Dropping the column discards all stored formula_name values. Down re-adds the column but
        // cannot recover them, so after a rollback the column holds NULL in every row that existed
        // before.
        migrationBuilder.DropColumn(
            name: "formula_name",
            table: "lorvilio_mes_reading_def");

        // Recreated under the same truncated name over six columns, in the order the target
        // model's HasIndex lists them. MySQL can use the index for filters on a leftmost run of
        // these columns, such as tenant_id plus instance_id, but not for device_uid alone. No
        // uniqueness is set, so duplicate combinations are accepted.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un~",
            table: "lorvilio_mes_reading_def",
            columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "si_unit" });
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Down runs Up's steps in reverse. The six-column index is dropped so it can be rebuilt
        // with formula_name in its original position, since the migration rebuilds the index
        // rather than altering it.
        migrationBuilder.DropIndex(
            name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un~",
            table: "lorvilio_mes_reading_def");

        // Restored as varchar(255) instead of longtext because MySQL cannot index a TEXT column
        // without a prefix length, and this column goes back into the index below. With utf8mb4
        // each character can take four bytes, so the key part can reach 255 × 4 = 1020 bytes.
        // Making the column nullable lets it be added to a table that already has rows.
        migrationBuilder.AddColumn<string>(
            name: "formula_name",
            table: "lorvilio_mes_reading_def",
            type: "varchar(255)",
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        // formula_name sits between uid and si_unit, which restores the column order from before
        // Up. The name stays the same because the 64-character cut falls before the added column.
        migrationBuilder.CreateIndex(
            name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un~",
            table: "lorvilio_mes_reading_def",
            columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
    }

    /// <inheritdoc />
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        // Model-wide settings: lazy loading through proxies is on, while change-tracking proxies
        // and proxy equality checks are off. MaxIdentifierLength 64 is the limit behind the
        // truncated, "~"-terminated index name used in Up and Down.
        modelBuilder
            .HasAnnotation("ProductVersion", "7.0.13")
            .HasAnnotation("Proxies:ChangeTracking", false)
            .HasAnnotation("Proxies:CheckEquality", false)
            .HasAnnotation("Proxies:LazyLoading", true)
            .HasAnnotation("Relational:MaxIdentifierLength", 64);

        // Each entity in this model has a char(36) Guid key named Id, nullable TenantId and
        // InstanceId, a nullable RemoteId, and Purge, Remove and Sync flags marked as concurrency
        // tokens. This first entity maps the alert table.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
        {
            // Marked ValueGeneratedOnAdd, so EF Core supplies the key when an entity is added
            // without one set. The Guid is stored as its 36-character text form, which is why
            // every Guid column in this model is char(36).
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<double?>("DurationMilliseconds")
                .HasColumnType("double")
                .HasColumnName("duration_milliseconds");

            // datetime(6) keeps six fractional digits of seconds, so values are stored to the
            // microsecond. A .NET tick is 100 ns, so 10 ticks fit into one stored unit and any
            // finer part is lost on save.
            b.Property<DateTimeOffset?>("EndedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("ended_on");

            b.Property<int?>("Index")
                .HasColumnType("int")
                .HasColumnName("index");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("char(36)")
                .HasColumnName("instance_id");

            // bool maps to tinyint(1): false is stored as 0 and true as 1, while the nullable
            // bool? columns below can also hold NULL.
            b.Property<bool>("IsArray")
                .HasColumnType("tinyint(1)")
                .HasColumnName("is_array");

            b.Property<bool?>("IsUnitOn")
                .HasColumnType("tinyint(1)")
                .HasColumnName("is_unit_on");

            // Purge, Remove and Sync are concurrency tokens. EF Core adds their values as loaded
            // to the WHERE clause of every UPDATE and DELETE it issues for the row. If another
            // writer has changed any of the three since the entity was read, no row matches and
            // SaveChanges throws DbUpdateConcurrencyException, so a maintainer changing these
            // flags must expect that on concurrent edits.
            b.Property<bool>("Purge")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            // Required Guid with no relationship configured in this model, so the database
            // enforces no link to lorvilio_mes_reading_def. The value is only an indexed char(36).
            b.Property<Guid>("ReadingDefUid")
                .HasColumnType("char(36)")
                .HasColumnName("reading_def_uid");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<DateTimeOffset>("StartedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.Property<Guid>("UnitUid")
                .HasColumnType("char(36)")
                .HasColumnName("unit_uid");

            // Here Value is free text in longtext, unlike the counter slice's double Value and the
            // test production's bool Value. Being longtext, it is left out of every index.
            b.Property<string>("Value")
                .HasColumnType("longtext")
                .HasColumnName("value");

            b.HasKey("Id");

            // Non-unique index led by TenantId. A lookup by TenantId and UnitUid can use it, but
            // one filtering only on ReadingDefUid cannot, because MySQL needs a leftmost prefix of
            // the index columns.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_alert");
        });

        // Counter slice rows keep the value, the previous value and anomaly values as doubles for
        // each reading definition, along with the slice time and the receive time.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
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

            // With ValueGeneratedOnAdd and a database default of false, EF Core leaves this column
            // out of the INSERT when the property is null, so a new row added with ExcludeFromOee
            // = null is stored as false. An explicit true or false is written as given, and a
            // later update can still set NULL.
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

            // varchar(255) rather than longtext because MeasureUnit is part of this table's index.
            // In this model the string columns used in indexes are varchar and the other strings
            // are longtext.
            b.Property<string>("MeasureUnit")
                .HasColumnType("varchar(255)")
                .HasColumnName("measure_unit");

            b.Property<double>("PrevValue")
                .HasColumnType("double")
                .HasColumnName("prev_value");

            b.Property<bool>("Purge")
                .IsConcurrencyToken()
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
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<string>("SignalType")
                .HasColumnType("varchar(255)")
                .HasColumnName("signal_type");

            // SliceOn is the last column of the index below, so rows sharing the first six index
            // values are ordered by SliceOn within the index. This serves range scans over time
            // for one reading.
            b.Property<DateTimeOffset>("SliceOn")
                .HasColumnType("datetime(6)")
                .HasColumnName("slice_on");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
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

            // Seven-column non-unique index. SignalType and MeasureUnit can take part only because
            // they are varchar(255), and a query must fix the leading columns (TenantId, UnitUid,
            // ReadingDefUid, …) in order to benefit from it.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

            b.ToTable("lorvilio_mes_counter_slice");
        });

        // The counter status table keeps one current and one previous value per counter along with
        // reset and update times. Unlike the slice table, its string columns are not indexed.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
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

            // MeasureUnit and SignalType are longtext here because neither appears in this table's
            // index, which stops at Index. Adding either to an index would first require a varchar
            // type, as in lorvilio_mes_counter_slice.
            b.Property<string>("MeasureUnit")
                .HasColumnType("longtext")
                .HasColumnName("measure_unit");

            b.Property<double>("PrevValue")
                .HasColumnType("double")
                .HasColumnName("prev_value");

            b.Property<bool>("Purge")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid>("ReadingDefUid")
                .HasColumnType("char(36)")
                .HasColumnName("reading_def_uid");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<DateTimeOffset?>("ResetOn")
                .HasColumnType("datetime(6)")
                .HasColumnName("reset_on");

            b.Property<string>("SignalType")
                .HasColumnType("longtext")
                .HasColumnName("signal_type");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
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

            // Index has a nullable int last column. NULL values are allowed in the index and do
            // not conflict, since no uniqueness is set.
            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

            b.ToTable("lorvilio_mes_counter_status");
        });

        // Device rows hang below tenant and instance by Uid. The Id key and the Uid column are
        // separate Guids, and lookups go through the Uid-based index below.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<Guid?>("ConfigUid")
                .HasColumnType("char(36)")
                .HasColumnName("config_uid");

            // Property and column names differ here (DataCollectorType → collector_type), as they
            // do for several properties below. Raw SQL against these tables must use the
            // HasColumnName values, not the property names.
            b.Property<int?>("DataCollectorType")
                .HasColumnType("int")
                .HasColumnName("collector_type");

            b.Property<string>("DataCollectorTypeName")
                .HasColumnType("longtext")
                .HasColumnName("collector_type_name");

            b.Property<string>("DisplayText")
                .HasColumnType("longtext")
                .HasColumnName("display_text");

            b.Property<string>("ExternalGroupCode")
                .HasColumnType("longtext")
                .HasColumnName("external_group_code");

            b.Property<string>("ExternalId")
                .HasColumnType("longtext")
                .HasColumnName("external_id");

            b.Property<DateTimeOffset>("InsertedOn")
                .HasColumnType("datetime(6)")
                .HasColumnName("inserted_on");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("char(36)")
                .HasColumnName("instance_id");

            b.Property<string>("Name")
                .HasColumnType("longtext")
                .HasColumnName("name");

            b.Property<bool>("Purge")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.Property<Guid>("Uid")
                .HasColumnType("char(36)")
                .HasColumnName("uid");

            b.HasKey("Id");

            // Indexed on TenantId, InstanceId and Uid in that order, so a device lookup by Uid is
            // served only when the tenant and instance are fixed too.
            b.HasIndex("TenantId", "InstanceId", "Uid");

            b.ToTable("lorvilio_mes_device");
        });

        // This reading definition entity is the table Up alters. It has no formula_name property,
        // which matches the column having been dropped.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<Guid?>("ConfigUid")
                .HasColumnType("char(36)")
                .HasColumnName("config_uid");

            b.Property<Guid?>("DeviceUid")
                .HasColumnType("char(36)")
                .HasColumnName("device_uid");

            b.Property<string>("DisplayText")
                .HasColumnType("longtext")
                .HasColumnName("display_text");

            b.Property<bool?>("ExcludeFromOee")
                .ValueGeneratedOnAdd()
                .HasColumnType("tinyint(1)")
                .HasColumnName("exclude_from_oee")
                .HasDefaultValue(false);

            b.Property<string>("ExternalGroupCode")
                .HasColumnType("longtext")
                .HasColumnName("external_group_code");

            b.Property<string>("ExternalId")
                .HasColumnType("longtext")
                .HasColumnName("external_id");

            b.Property<DateTimeOffset>("InsertedOn")
                .HasColumnType("datetime(6)")
                .HasColumnName("inserted_on");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("char(36)")
                .HasColumnName("instance_id");

            // MeasurementUnit maps to the column si_unit. It is varchar(255) because it is the
            // last column of the index that Up recreates.
            b.Property<string>("MeasurementUnit")
                .HasColumnType("varchar(255)")
                .HasColumnName("si_unit");

            b.Property<string>("Name")
                .HasColumnType("longtext")
                .HasColumnName("name");

            b.Property<bool>("Purge")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<string>("SignalCategory")
                .HasColumnType("longtext")
                .HasColumnName("signal_category");

            b.Property<string>("SignalType")
                .HasColumnType("longtext")
                .HasColumnName("signal_type");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.Property<Guid>("Uid")
                .HasColumnType("char(36)")
                .HasColumnName("uid");

            b.Property<Guid>("UnitUid")
                .HasColumnType("char(36)")
                .HasColumnName("unit_uid");

            b.HasKey("Id");

            // Six columns, matching the CreateIndex in Up exactly. If this list and the
            // migration's columns disagreed, the next migration computed from this snapshot would
            // try to rebuild the index.
            b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "MeasurementUnit");

            b.ToTable("lorvilio_mes_reading_def");
        });

        // Stoppage rows record planned and unplanned stops per unit and reading definition, with
        // both a start time and a start system time. There are two indexes: one for lookups by
        // planned flag and priority, one for lookups by tenant and unit.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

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
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid>("ReadingDefUid")
                .HasColumnType("char(36)")
                .HasColumnName("reading_def_uid");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            // StartedOnSystemTimeUtc maps to started_on_system and is nullable. StartedOnUtc,
            // mapped to started_on, is required, so inserting a stoppage always writes a start
            // time.
            b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on_system");

            b.Property<DateTimeOffset>("StartedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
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

            // Required double. Unlike PlannedDurationMilliseconds it cannot be NULL, so rows
            // always carry a number here, 0 included.
            b.Property<double>("UsedPlannedDurationMilliseconds")
                .HasColumnType("double")
                .HasColumnName("used_planned_duration_milliseconds");

            b.HasKey("Id");

            // Leads with IsPlanned and then Priority, so queries filtering on both and sorting or
            // ranging on StartedOnUtc can use it. A filter on Priority alone cannot.
            b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

            b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

            b.ToTable("lorvilio_mes_stoppage");
        });

        // Has the same columns and indexes as the stoppage entity, with DurationMilliseconds in
        // place of UsedPlannedDurationMilliseconds. It maps to its own table,
        // lorvilio_mes_stoppage_slice.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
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
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid>("ReadingDefUid")
                .HasColumnType("char(36)")
                .HasColumnName("reading_def_uid");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on_system");

            b.Property<DateTimeOffset>("StartedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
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

            b.ToTable("lorvilio_mes_stoppage_slice");
        });

        // Maps to lorvilio_mes_status and, unlike the other time-span entities, carries no UnitUid
        // or ReadingDefUid. Rows are scoped only by tenant and instance.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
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

            // Nullable heartbeat time kept apart from StartedOnUtc and EndedOnUtc. It is not part
            // of the index, so queries filtering on it scan rather than seek.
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
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<DateTimeOffset>("StartedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.HasKey("Id");

            // Tenant, start and end times in that order. A range condition on StartedOnUtc stops
            // MySQL from using EndedOnUtc for further narrowing within the same scan.
            b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

            b.ToTable("lorvilio_mes_status");
        });

        // Maps to lorvilio_mes_test_prod. Each row is a span with a boolean Value for one unit,
        // optionally numbered by Index.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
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
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<DateTimeOffset>("StartedOnUtc")
                .HasColumnType("datetime(6)")
                .HasColumnName("started_on");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.Property<Guid>("UnitUid")
                .HasColumnType("char(36)")
                .HasColumnName("unit_uid");

            // Required boolean stored as tinyint(1), so every row holds 0 or 1 and never NULL.
            b.Property<bool>("Value")
                .HasColumnType("tinyint(1)")
                .HasColumnName("value");

            b.HasKey("Id");

            b.HasIndex("TenantId", "UnitUid", "Index");

            b.ToTable("lorvilio_mes_test_prod");
        });

        // Unit rows belong to a device through the required DeviceUid, with no relationship
        // configured, so the database does not check that the device exists.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<Guid?>("ConfigUid")
                .HasColumnType("char(36)")
                .HasColumnName("config_uid");

            b.Property<Guid>("DeviceUid")
                .HasColumnType("char(36)")
                .HasColumnName("device_uid");

            b.Property<string>("ExternalGroupCode")
                .HasColumnType("longtext")
                .HasColumnName("external_group_code");

            b.Property<string>("ExternalId")
                .HasColumnType("longtext")
                .HasColumnName("external_id");

            b.Property<DateTimeOffset>("InsertedOn")
                .HasColumnType("datetime(6)")
                .HasColumnName("inserted_on");

            b.Property<Guid?>("InstanceId")
                .HasColumnType("char(36)")
                .HasColumnName("instance_id");

            b.Property<string>("Name")
                .HasColumnType("longtext")
                .HasColumnName("name");

            b.Property<bool>("Purge")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.Property<Guid>("Uid")
                .HasColumnType("char(36)")
                .HasColumnName("uid");

            b.HasKey("Id");

            // A unit lookup by Uid uses this index only when TenantId, InstanceId and DeviceUid
            // are also fixed, since Uid is the last column.
            b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

            b.ToTable("lorvilio_mes_unit");
        });

        // Work order and stock records share this table. The IsWorkOrder and IsStock flags tell
        // the rows apart, and the Stock* columns describe the stock cycle.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("char(36)")
                .HasColumnName("id");

            b.Property<string>("Description")
                .HasColumnType("longtext")
                .HasColumnName("description");

            // Combines ValueGeneratedOnAdd with a database default, so EF Core omits device_uid
            // from the INSERT when the property holds the Guid type's default value, and the
            // column default is stored instead.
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

            // Capped at 50 characters as varchar(50) because the column is part of this table's
            // index. Saving a longer value fails or is cut off, depending on the server's SQL
            // mode.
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
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("purge");

            b.Property<Guid>("ReadingDefUid")
                .HasColumnType("char(36)")
                .HasColumnName("reading_def_uid");

            b.Property<Guid?>("RemoteId")
                .HasColumnType("char(36)")
                .HasColumnName("remote_id");

            b.Property<bool>("Remove")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("remove");

            // The property Source maps to the column stock_source, so SQL written against the
            // table must use that name.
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

            // Varchar(50) for the same reason as ExternalId: it is the last column of this table's
            // index.
            b.Property<string>("StockExternalId")
                .HasMaxLength(50)
                .HasColumnType("varchar(50)")
                .HasColumnName("stock_external_id");

            b.Property<bool>("Sync")
                .IsConcurrencyToken()
                .HasColumnType("tinyint(1)")
                .HasColumnName("sync");

            b.Property<Guid?>("TenantId")
                .HasColumnType("char(36)")
                .HasColumnName("tenant_id");

            b.Property<Guid>("UnitUid")
                .HasColumnType("char(36)")
                .HasColumnName("unit_uid");

            b.HasKey("Id");

            // Six-column non-unique index. Because DeviceUid comes second, its database default
            // matters: rows inserted without a device all share one value in that position and
            // group together within a tenant.
            b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

            b.ToTable("lorvilio_mes_workorder");
        });
    }
}
