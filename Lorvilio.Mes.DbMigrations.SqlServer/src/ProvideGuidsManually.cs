/*
 * Describes, for Entity Framework Core migrations against SQL Server, a migration step that
 * changes no tables and a full snapshot of the MES data model as it stands once the step is
 * applied. Up and Down add no schema operations, so applying or reverting the step changes only
 * which migration ids EF records as applied. BuildTargetModel builds the model that EF compares
 * against the next model change, so any new migration is worked out from it. The snapshot maps
 * eight entity types to lorvilio_mes_* tables with Guid keys, snake_case column names and
 * non-unique lookup indexes.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations;

/// <summary>
/// The DbContext attribute ties this migration to MesDbContext, so tooling run for another context
/// ignores it; EF orders migrations by the id string in the Migration attribute, so that id must
/// not be changed once the step has been applied to a database.
/// </summary>
[DbContext(typeof(MesDbContext))]
[Migration("20230822065610_ProvideGuidsManually")]
public class ProvideGuidsManually : Migration
{
    /// <summary>
    /// No operation is added here, so applying the migration issues no DDL against the
    /// lorvilio_mes_* tables; EF still writes the migration id to its history table, and later
    /// migrations are then diffed from the model in BuildTargetModel.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
    }

    /// <summary>
    /// Reverting adds no operations either, so rolling back past this step leaves every table as it
    /// is and only drops the migration's entry from the history table.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }

    /// <summary>
    /// Each entity is described by name strings rather than CLR types, so the snapshot stays valid
    /// even if the entity classes are later renamed or changed; a column's SQL type, name,
    /// nullability and default come only from the chained calls inside each Entity block.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        #pragma warning disable 612, 618
        // These model-wide annotations record that the context uses lazy-loading proxies without
        // change-tracking proxies or proxy equality checks, and that SQL Server identifiers are
        // limited to 128 characters, which bounds any table, column or index name EF derives.
        modelBuilder
            .HasAnnotation("ProductVersion", "7.0.0")
            .HasAnnotation("Proxies:ChangeTracking", false)
            .HasAnnotation("Proxies:CheckEquality", false)
            .HasAnnotation("Proxies:LazyLoading", true)
            .HasAnnotation("Relational:MaxIdentifierLength", 128);

        // This sets IDENTITY as the value-generation strategy for integer keys; every key in this
        // model is a Guid and no integer column is value-generated, so no column here becomes an
        // IDENTITY column.
        SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

        // Every entity in this snapshot carries InstanceId, Purge, RemoteId, Remove, Sync and
        // TenantId columns; the alert table also holds a nullable string Value alongside an
        // IsArray flag.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
            {
                // With ValueGeneratedOnAdd and no database default, EF supplies a Guid itself when
                // an entity is added while Id still holds its CLR default; an Id the caller has
                // already set is inserted as given. The same rule applies to every Id key in this
                // snapshot.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                // Durations are stored as SQL float, an 8-byte double, so a length of 1.5 seconds
                // is held as 1500; the column is nullable, so a missing duration is NULL rather
                // than 0.
                b.Property<double?>("DurationMilliseconds")
                    .HasColumnType("float")
                    .HasColumnName("duration_milliseconds");

                // The property name ends in Utc but the column is ended_on, so raw SQL and views
                // must use the column names given by HasColumnName, not the property names;
                // started_on follows the same rule.
                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetimeoffset")
                    .HasColumnName("ended_on");

                b.Property<int?>("Index")
                    .HasColumnType("int")
                    .HasColumnName("index");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("instance_id");

                // Non-nullable CLR types such as bool, double and DateTimeOffset map to NOT NULL
                // columns, while bool? and the other nullable types allow NULL.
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

                // Under nullable reference types disabled and with no IsRequired call, string
                // properties map to nullable columns, so Value may be NULL; nvarchar(max) also
                // keeps this column out of any index key.
                b.Property<string>("Value")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("value");

                // Id is the only primary key column, so each row is identified by its Guid alone.
                b.HasKey("Id");

                // This index is not unique, so several alerts may share one tenant, unit and
                // reading definition; a lookup filtering on TenantId alone, on TenantId plus
                // UnitUid, or on all three can use it, but a filter on UnitUid without TenantId
                // cannot seek on it.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_alert");
            });

        // Counter slices store a value with its previous and current values, an optional anomaly
        // pair, and a SliceOn time that is part of the lookup index.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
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

                // For a bool? the CLR default is null, so an entity added with ExcludeFromOee null
                // has the column left out of the INSERT and the database default false is stored;
                // an explicit true or false is written as given. The same rule holds for the other
                // ExcludeFromOee columns below.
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

                // SQL Server cannot use nvarchar(max) as an index key column, so this string is
                // capped at 450 characters, which is 900 bytes, because it is part of the index
                // below; widening it to max would make that index impossible to create.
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

                // Bounded to 450 characters for the same reason as MeasureUnit, since SignalType
                // is also an index key column here.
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

                // Column order sets what this non-unique index can serve: a filter fixing
                // TenantId, UnitUid, ReadingDefUid, Index, SignalType and MeasureUnit can seek
                // directly to a SliceOn range, while a filter on SliceOn alone cannot use it for a
                // seek.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice");
            });

        // The status table keeps one counter's current and previous values with ResetOn and
        // UpdatedOn times; its index stops at Index, so none of its string columns are index keys.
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

                // Unlike in the slice table, MeasureUnit and SignalType here are nvarchar(max),
                // which is allowed only because they are not part of the index below.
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

                // Non-unique, so the database does not stop two status rows from sharing tenant,
                // unit, reading definition and Index.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status");
            });

        // Stoppages carry two start times, started_on and the nullable started_on_system, plus
        // planned and used-planned durations in milliseconds.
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

                // Maps to started_on_system, not to a name ending in utc; it is nullable while
                // StartedOnUtc is required, so a stoppage can be stored with only the required
                // start time.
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

                // This is a non-nullable double, so the column is NOT NULL and an entity that
                // never sets it stores 0 rather than NULL.
                b.Property<double>("UsedPlannedDurationMilliseconds")
                    .HasColumnType("float")
                    .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // Leading with IsPlanned and Priority lets a query that fixes both read rows in
                // StartedOnUtc order from the index; the second index serves tenant, unit and
                // reading-definition lookups.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage");
            });

        // Stoppage slices repeat the stoppage columns, swapping UsedPlannedDurationMilliseconds
        // for a nullable DurationMilliseconds, and keep the same two indexes.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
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

        // The system status table is the only one here without UnitUid or ReadingDefUid; it
        // records online state and heartbeat times per tenant.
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

                // Indexed by tenant then start and end time, so a query fixing TenantId can seek
                // on a StartedOnUtc range; EndedOnUtc is nullable, so open periods are stored with
                // NULL there.
                b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                b.ToTable("lorvilio_mes_status");
            });

        // Test production periods are keyed by unit and an optional Index, with no
        // reading-definition column, and map to the lorvilio_mes_test_prod table.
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

                // Value is a non-nullable bool, so every row stores 0 or 1 in a NOT NULL bit
                // column.
                b.Property<bool>("Value")
                    .HasColumnType("bit")
                    .HasColumnName("value");

                b.HasKey("Id");

                // Non-unique lookup by tenant, unit and Index; since Index is nullable, rows
                // without one share the NULL key for that column.
                b.HasIndex("TenantId", "UnitUid", "Index");

                b.ToTable("lorvilio_mes_test_prod");
            });

        // Work orders combine order fields with stock fields such as cycle, cycle type and stock
        // external id in one table, selected by the IsWorkOrder and IsStock flags.
        modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasColumnName("id");

                b.Property<string>("Description")
                    .HasColumnType("nvarchar(max)")
                    .HasColumnName("description");

                // A database default is declared for this column; with ValueGeneratedOnAdd, EF
                // leaves device_uid out of the INSERT when the property still holds its CLR
                // default, so the column default is stored and then read back.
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

                // HasMaxLength(50) and nvarchar(50) bound the id so it can be an index key; a
                // longer string is rejected by SQL Server on save.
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

                // The property is Source but the column is stock_source, so raw SQL must use the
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

                // This six-column index is non-unique and leads with TenantId and DeviceUid, so a
                // lookup by external id is served by the index only when the leading columns are
                // fixed as well.
                b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                b.ToTable("lorvilio_mes_workorder");
            });
        #pragma warning restore 612, 618

    }
}
