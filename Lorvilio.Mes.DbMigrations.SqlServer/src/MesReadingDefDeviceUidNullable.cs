/*
 * Makes the device_uid column of lorvilio_mes_reading_def accept NULL, and turns it back to NOT
 * NULL when the migration is reverted. EF Core's migrator calls Up when it moves the database
 * forward past this migration and Down when it rolls back. Both change only that one column and
 * keep its uniqueidentifier type. BuildTargetModel describes every entity of MesDbContext as it
 * stands after Up: columns, keys, indexes and table names. EF Core uses that description as this
 * migration's target model when it produces SQL. In that model the reading definition's DeviceUid
 * is a nullable Guid, which matches the column change, while the unit and work order tables keep
 * NOT NULL device_uid columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Lorvilio.Mes.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations;

/// <summary>
/// Binds the migration to MesDbContext, so EF Core tooling applies it only for that context. The ID
/// in the Migration attribute fixes its place in the ordinal sort of migrations, and it is the key
/// written to the migrations history table once Up succeeds. If the ID is changed after the
/// migration has been applied, EF Core treats it as a new, pending migration.
/// </summary>
[DbContext(typeof(MesDbContext))]
[Migration("20230825145006_MesReadingDef_DeviceUid_Nullable")]
public class MesReadingDefDeviceUidNullable : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Relaxes device_uid to allow NULL without changing its type, so existing rows keep their
        // values and later inserts may leave the device out. The old CLR type and old store type
        // tell the SQL generator what the column was before, so it can emit an ALTER COLUMN that
        // changes only nullability. After this runs, any reader of the column must handle null, as
        // the Guid? property in the target model below does.
        migrationBuilder.AlterColumn<Guid>(
            name: "device_uid",
            table: "lorvilio_mes_reading_def",
            type: "uniqueidentifier",
            nullable: true,
            oldClrType: typeof(Guid),
            oldType: "uniqueidentifier");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Returns device_uid to NOT NULL and supplies a column default, undoing Up. SQL Server
        // refuses to make a column NOT NULL while any row still holds NULL, so nulls written since
        // Up must be gone before the ALTER can succeed. The oldNullable flag tells the generator
        // that the column is moving from nullable to not nullable. The default also becomes what
        // later inserts get when they omit the column.
        migrationBuilder.AlterColumn<Guid>(
            name: "device_uid",
            table: "lorvilio_mes_reading_def",
            type: "uniqueidentifier",
            nullable: false,
            defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
            oldClrType: typeof(Guid),
            oldType: "uniqueidentifier",
            oldNullable: true);
    }

    /// <summary>
    /// Describes the full MesDbContext model after Up, entity by entity; EF Core builds this
    /// migration's TargetModel from it and passes that model to the SQL generator for the Up and
    /// Down operations. Nothing here touches the database. The entries must agree with Up: the
    /// reading definition's DeviceUid appears as Guid? because Up made its column nullable, and
    /// every other entity is described with no change.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        // Model-wide annotations: lazy-loading proxies are on, change-tracking and equality
        // proxies are off, and identifiers are capped at 128 characters, the SQL Server limit.
        // Because of that cap, EF Core shortens any key or index name it derives that would run
        // longer.
        modelBuilder
            .HasAnnotation("ProductVersion", "7.0.0")
            .HasAnnotation("Proxies:ChangeTracking", false)
            .HasAnnotation("Proxies:CheckEquality", false)
            .HasAnnotation("Proxies:LazyLoading", true)
            .HasAnnotation("Relational:MaxIdentifierLength", 128);

        // Makes identity columns the default value-generation strategy for integer keys on SQL
        // Server. Every key in this model is a Guid Id, so no identity column results here. The
        // int properties, such as Index, Priority and DataCollectorType, are not keys and get no
        // identity.
        SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

        // Alert rows each have their own Id and record a start time, an optional end and duration,
        // and a text Value per unit and reading definition. Entity types are named by string
        // throughout, so this model does not depend on the CLR entity classes as they later stand.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
            {
                // ValueGeneratedOnAdd on a Guid key means EF Core supplies the value when an
                // entity is added with Id still at its default, so callers need not set it. Every
                // entity in this model declares its Id the same way.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<double?>("DurationMilliseconds")
                    .HasColumnType("float")
                    .HasColumnName("duration_milliseconds");

                // The property name ends in Utc but the column is ended_on, and StartedOnUtc maps
                // to started_on. Only HasColumnName sets the database name, so raw SQL must use
                // the column names rather than the property names.
                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("ended_on");

                b.Property<int?>("Index")
                    .HasColumnType("int")
                    .HasColumnName("index");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

                // IsArray is a plain bool, so its column is NOT NULL and an unset value is stored
                // as false. IsUnitOn is bool? and may hold NULL, which reads back as null rather
                // than false.
                b.Property<bool>("IsArray")
                    .HasColumnType("bit")
                    .HasColumnName("is_array");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("bit")
                    .HasColumnName("is_unit_on");

                // Every entity in this model carries Purge, Remove and Sync as NOT NULL bit
                // columns, along with nullable TenantId, InstanceId and RemoteId. A change to one
                // of these columns therefore touches all eleven tables.
                b.Property<bool>("Purge")
                    .HasColumnType("bit")
                    .HasColumnName("purge");

                // ReadingDefUid, UnitUid and the other Uid columns are plain GUIDs. The model
                // declares no relationships or foreign keys, so the database does not check that a
                // matching reading definition or unit exists, and deleting one leaves these rows
                // in place.
                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("reading_def_uid");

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

                // The alert Value is stored as nvarchar(max) text, unlike the float Value of
                // counter slices and the bit Value of test production. A numeric comparison on it
                // has to convert the text inside the query.
                b.Property<string>("Value")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("value");

                // The primary key is the Id that EF Core assigns, not any Uid column. None of the
                // indexes in this model is unique, so many rows may share the same tenant, unit
                // and reading definition.
                b.HasKey("Id");

                // Composite index ordered tenant, unit, reading definition. SQL Server can seek on
                // it only when a filter covers a leading prefix, such as TenantId alone or
                // TenantId with UnitUid. A filter on ReadingDefUid alone cannot seek on it.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                // Table names are set explicitly, so renaming the entity class does not rename
                // lorvilio_mes_alert. Changing this string in the model is what would lead to a
                // table rename in a later migration.
                b.ToTable("lorvilio_mes_alert");
            });

        // Counter slice rows hold a value alongside its previous and current values at a slice
        // time, with optional anomaly fields, a hint and a trigger description, keyed per unit,
        // reading definition, index, signal type and measure unit.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                // AnomalyValue and AnomalyPrevValue are double? and may be NULL. Value, PrevValue
                // and CurrentValue are double and NOT NULL, so if one of them is left unset it is
                // stored as 0.
                b.Property<double?>("AnomalyPrevValue")
                    .HasColumnType("float")
                    .HasColumnName("anomaly_prev_value");

                b.Property<double?>("AnomalyValue")
                    .HasColumnType("float")
                    .HasColumnName("anomaly_value");

                b.Property<double>("CurrentValue")
                    .HasColumnType("float")
                    .HasColumnName("current_value");

                // ValueGeneratedOnAdd with HasDefaultValue(false) on a bool? makes EF Core leave
                // the column out of the INSERT when the property is null, so the database default
                // applies. Example: an entity added with null is stored as false, while one added
                // with true or false sends that value. EF Core then reads the stored value back,
                // so after saving the property holds false, not null.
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

                // SignalType and MeasureUnit are nvarchar(450) here because both are key columns
                // of the index below. SQL Server cannot use nvarchar(max) as an index key, and 450
                // two-byte characters come to 900 bytes.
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

                // Seven-column index. A lookup that fixes tenant, unit, reading definition and
                // Index can seek, and adding SignalType and MeasureUnit narrows it further.
                // SliceOn comes last, so once the six leading columns are fixed, a range on
                // SliceOn reads rows in slice-time order without a sort.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice");
            });

        // Counter status rows keep the current and previous value per counter, with an optional
        // ResetOn and UpdatedOn. Unlike in counter slices, SignalType and MeasureUnit here are
        // nvarchar(max), so they cannot be added to this table's index without first being
        // bounded.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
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
                    .HasDefaultValue(false)
                    .HasColumnName("exclude_from_oee");

                b.Property<int?>("Index")
                    .HasColumnType("int")
                    .HasColumnName("index");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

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

                // The index covers tenant, unit, reading definition and Index only. A filter on
                // SignalType or MeasureUnit in this table cannot be narrowed through it.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status");
            });

        // Device rows have Id as their key and a separate NOT NULL Uid that is indexed after
        // TenantId and InstanceId. Units, reading definitions and work orders carry device_uid
        // values, but nothing in the model ties those values to this Uid.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<Guid?>("ConfigUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("config_uid");

                // DataCollectorType maps to collector_type as a nullable int.
                // DataCollectorTypeName is a separate free-text column, and the model has no check
                // that the two agree.
                b.Property<int?>("DataCollectorType")
                    .HasColumnType("int")
                    .HasColumnName("collector_type");

                b.Property<string>("DataCollectorTypeName")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("collector_type_name");

                b.Property<string>("DisplayText")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("display_text");

                b.Property<string>("ExternalGroupCode")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("external_group_code");

                b.Property<string>("ExternalId")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("external_id");

                // InsertedOn is NOT NULL and has no database default, so EF Core sends whatever
                // the property holds, its CLR default included. The value has to be set before
                // saving.
                b.Property<DateTimeOffset>("InsertedOn")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("inserted_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

                b.Property<string>("Name")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("name");

                b.Property<bool>("Purge")
                    .HasColumnType("bit")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .HasColumnType("bit")
                    .HasColumnName("remove");

                b.Property<bool>("Sync")
                    .HasColumnType("bit")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("Uid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("uid");

                b.HasKey("Id");

                // Index ordered tenant, instance, Uid. Looking up a device by Uid alone cannot
                // seek on it; the query must also fix TenantId and InstanceId to use the index
                // fully.
                b.HasIndex("TenantId", "InstanceId", "Uid");

                b.ToTable("lorvilio_mes_device");
            });

        // Reading definition rows: this is the table whose device_uid column Up relaxes. After a
        // rollback through Down the column is NOT NULL again, so saving a null DeviceUid would
        // then fail at the database.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<Guid?>("ConfigUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("config_uid");

                // The one property this migration alters, now Guid? to match the nullable column.
                // It stays third in the index below, and SQL Server stores NULL keys there, so
                // rows without a device are still reached through that index.
                b.Property<Guid?>("DeviceUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("device_uid");

                b.Property<string>("DisplayText")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("display_text");

                b.Property<bool?>("ExcludeFromOee")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("bit")
                    .HasDefaultValue(false)
                    .HasColumnName("exclude_from_oee");

                b.Property<string>("ExternalGroupCode")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("external_group_code");

                b.Property<string>("ExternalId")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("external_id");

                b.Property<string>("FormulaName")
                    .HasColumnType("nvarchar(450)")
                    .HasColumnName("formula_name");

                b.Property<DateTimeOffset>("InsertedOn")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("inserted_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

                // The property is MeasurementUnit but the column is si_unit. It and FormulaName
                // are nvarchar(450) so that both can be key columns of the index below.
                b.Property<string>("MeasurementUnit")
                    .HasColumnType("nvarchar(450)")
                    .HasColumnName("si_unit");

                b.Property<string>("Name")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("name");

                b.Property<bool>("Purge")
                    .HasColumnType("bit")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .HasColumnType("bit")
                    .HasColumnName("remove");

                b.Property<string>("SignalCategory")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("signal_category");

                b.Property<string>("SignalType")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("signal_type");

                b.Property<bool>("Sync")
                    .HasColumnType("bit")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("Uid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("uid");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("unit_uid");

                b.HasKey("Id");

                // Seven columns, led by tenant and instance, then DeviceUid, UnitUid and Uid, then
                // FormulaName and MeasurementUnit. Because DeviceUid precedes UnitUid, a search by
                // tenant, instance and unit that gives no device seeks only on the first two
                // columns. To find rows without a device, the query must test IS NULL, which EF
                // Core emits for a comparison with null; an equality test never matches NULL.
                b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "FormulaName", "MeasurementUnit");

                b.ToTable("lorvilio_mes_reading_def");
            });

        // Stoppage rows carry a planned flag, a priority, two start times, an optional end, and
        // planned and used planned durations. This entity and stoppage slices are the only two
        // with two indexes each.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("ended_on");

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

                // Two start times are kept. StartedOnUtc is NOT NULL in started_on, while
                // StartedOnSystemTimeUtc may be NULL in started_on_system. Only the former appears
                // in the indexes below.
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

                // UsedPlannedDurationMilliseconds is a NOT NULL double, while
                // PlannedDurationMilliseconds may be NULL. An unset used duration is therefore
                // stored as 0, but an unset planned duration is stored as NULL.
                b.Property<double>("UsedPlannedDurationMilliseconds")
                    .HasColumnType("float")
                    .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // This index does not start with TenantId. It orders rows by IsPlanned, then
                // Priority, then StartedOnUtc, so a query with IsPlanned = 1 and Priority = 2
                // seeks to one range and reads it in start-time order. The range spans all
                // tenants, since TenantId is not in the index.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                // A second, tenant-led index with the same shape as the alert index. SQL Server
                // maintains each extra index on every insert and update of this table.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage");
            });

        // Stoppage slice rows repeat the stoppage columns and both of its indexes, but hold
        // DurationMilliseconds where stoppages hold UsedPlannedDurationMilliseconds.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                // SQL Server float is an 8-byte double, matching the CLR double. A NULL duration
                // is stored as NULL, so it stays distinct from a stored 0.
                b.Property<double?>("DurationMilliseconds")
                    .HasColumnType("float")
                    .HasColumnName("duration_milliseconds");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("ended_on");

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

                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage_slice");
            });

        // System status rows have no unit or reading definition columns; they record online state
        // with start, end and heartbeat times. The table name is lorvilio_mes_status, not a name
        // that follows the entity name.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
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

                b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("heartbeat_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

                b.Property<bool>("IsOnline")
                    .HasColumnType("bit")
                    .HasColumnName("is_online");

                // Here IsPlanned is bool? and may be NULL, unlike the NOT NULL is_planned of
                // stoppages and stoppage slices.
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

                // Index ordered tenant, StartedOnUtc, EndedOnUtc, so a time-range query within one
                // tenant can seek on the start time. EndedOnUtc is nullable, and rows with a NULL
                // end are stored in the index as well.
                b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                b.ToTable("lorvilio_mes_status");
            });

        // Test production rows pair a bit Value with a start, an optional end and an Index per
        // unit. They carry UnitUid but no ReadingDefUid, so the index is tenant, unit, Index.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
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

                b.Property<bool>("Value")
                    .HasColumnType("bit")
                    .HasColumnName("value");

                b.HasKey("Id");

                b.HasIndex("TenantId", "UnitUid", "Index");

                b.ToTable("lorvilio_mes_test_prod");
            });

        // Unit rows: here DeviceUid is a NOT NULL Guid with no database default, unlike the
        // reading definition after this migration, so every unit row must hold a device value that
        // EF Core sends as is.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<Guid?>("ConfigUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("config_uid");

                b.Property<Guid>("DeviceUid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("device_uid");

                b.Property<string>("ExternalGroupCode")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("external_group_code");

                b.Property<string>("ExternalId")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("external_id");

                b.Property<DateTimeOffset>("InsertedOn")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("inserted_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

                b.Property<string>("Name")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("name");

                b.Property<bool>("Purge")
                    .HasColumnType("bit")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .HasColumnType("bit")
                    .HasColumnName("remove");

                b.Property<bool>("Sync")
                    .HasColumnType("bit")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("Uid")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("uid");

                b.HasKey("Id");

                // Index ordered tenant, instance, device, Uid. A unit lookup by Uid cannot seek
                // past the leading columns unless tenant, instance and device are fixed first.
                b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                b.ToTable("lorvilio_mes_unit");
            });

        // Work order rows hold order fields and stock fields, such as IsStock, the stock cycle
        // values, the stock source and a stock external id, in one table. This is the only entity
        // whose index includes string columns capped at 50 characters.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<string>("Description")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("description");

                // A NOT NULL Guid with a database default. As with ExcludeFromOee, EF Core omits
                // the column from the INSERT when the property holds its CLR default, so the
                // database default is stored; any other value is sent as given.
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

                // HasMaxLength(50) produces nvarchar(50). A longer string makes SQL Server reject
                // the save with a truncation error rather than shorten it. StockExternalId has the
                // same limit.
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

                // The property is Source but the column is stock_source; raw SQL must use the
                // column name.
                b.Property<string>("Source")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("stock_source");

                b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("started_on_system");

                b.Property<DateTimeOffset>("StartedOnUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("started_on");

                b.Property<double?>("StockCycle")
                    .HasColumnType("float")
                    .HasColumnName("stock_cycle");

                b.Property<string>("StockCycleDurationType")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("stock_cycle_duration_type");

                b.Property<string>("StockCycleType")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("stock_cycle_type");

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

                // Six columns, led by tenant, device, unit and reading definition, then ExternalId
                // and StockExternalId. The 50-character limit keeps those two within SQL Server's
                // index key size. A lookup by ExternalId alone cannot seek on this index.
                b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                // The table name is lorvilio_mes_workorder, written as one word. Queries and
                // scripts must use it exactly as given here.
                b.ToTable("lorvilio_mes_workorder");
            });
#pragma warning restore 612, 618
    }
}
