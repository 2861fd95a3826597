/*
 * Records, as EF Core model-building calls, the entity model that MesDbContext had when the
 * MesDefinitions migration was created. EF Core exposes it as the migration's target model;
 * nothing here runs against the database. Each entity block maps CLR property names to snake_case
 * column names and MySQL column types, declares the key and non-unique indexes, then names the
 * table. Relationships and navigations are added in separate blocks at the end, after every entity
 * type has been declared. Eleven entity types are described, and the Up method creates tables for
 * three of them: device, unit and reading definition.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    [DbContext(typeof(MesDbContext))]
    [Migration("20230824153925_MesDefinitions")]
    partial class MesDefinitions
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength 64 matches MySQL's limit on table, column and index names. EF
            // Core shortens any generated name longer than that, which is how the
            // reading-definition index got its trailing ~. The proxy annotations record that
            // lazy-loading proxies were on and change-tracking proxies off when the model was
            // built, so navigations such as Units and ReadingDefs below are loaded on first
            // access.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alert rows point at a unit and a reading definition only through the UnitUid and
            // ReadingDefUid Guid columns. No relationship is declared for this entity, so the
            // database neither checks those values nor deletes alerts when a unit is deleted.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // Every entity's key follows this pattern: a Guid stored as char(36) text.
                    // ValueGeneratedOnAdd tells EF Core to create the value on the client when an
                    // entity is added with its key unset; the model gives the column no database
                    // default.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // DurationMilliseconds and EndedOnUtc are nullable while StartedOnUtc is
                    // required, so a row can be saved with a start time and no end or duration
                    // yet.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    // The Utc suffix exists only on the CLR property. The column is ended_on, just
                    // as StartedOnUtc maps to started_on, so raw SQL must use the column names.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    // IsUnitOn is bool? and so has three stored states, 1, 0 and NULL, unlike the
                    // required IsArray above it.
                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    // This column is reading_def_uid, with an underscore, whereas the
                    // reading-definition table names its Guid readingdef_uid. A join between the
                    // two has to pair these different names.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    // Sync, Remove and Purge are required flags present on every entity in this
                    // model. None has a configured default, so a new entity is written with
                    // whatever the property holds, false unless set.
                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Value is longtext, which MySQL cannot index without a prefix length, and it
                    // stays out of the index below.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique composite index. A query filtering TenantId and UnitUid can seek
                    // on it, while one filtering only ReadingDefUid cannot, because a B-tree is
                    // searched from its leftmost column.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slices keep PrevValue, CurrentValue and Value as required doubles and
            // AnomalyValue and AnomalyPrevValue as nullable doubles. Like alerts, they refer to
            // unit and reading definition only through Guid columns, with no relationship and no
            // cascade.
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

                    // ExcludeFromOee is bool? with a database default of false and
                    // ValueGeneratedOnAdd. When a new entity leaves it null, EF Core omits the
                    // column from the INSERT and MySQL stores false. An explicit true or false is
                    // sent as given. Setting it back to null on a later update stores NULL,
                    // because a column default applies only to inserts.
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

                    // MeasureUnit and SignalType are varchar(255) here but longtext in the counter
                    // status entity. Both take part in this entity's seven-column index, which a
                    // longtext column could not join.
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

                    // ReceivedOn and SliceOn are separate required timestamps. Only SliceOn is in
                    // the index, so a filter on ReceivedOn cannot seek on it.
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

                    // Column order matters here. With equality on TenantId, UnitUid,
                    // ReadingDefUid, Index, SignalType and MeasureUnit, a SliceOn range can be
                    // searched in the index. If Index is left out of the filter, only the first
                    // three columns narrow the search. Index is nullable, so matching rows without
                    // one needs IS NULL, since = NULL matches nothing.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status shares the tenant, unit, reading-definition and Index columns of the
            // slice entity but has no slice time. Its SignalType and MeasureUnit are longtext and
            // sit outside the four-column index below.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // Same nullable-with-default-false pattern as on counter slices: a null left
                    // at insert is stored as false.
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

                    // ResetOn and UpdatedOn are nullable, so a row can exist that has never been
                    // reset or updated.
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

                    // Serves lookups by tenant, unit and reading definition and, with Index
                    // appended, by one specific Index value within them.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Device is the root of the model's cascade chain, device to unit to reading
            // definition, configured at the end of BuildTargetModel. These mappings must match the
            // lorvilio_mes_device table that Up creates.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // The CLR names DataCollectorType and DataCollectorTypeName map to
                    // collector_type and collector_type_name. A property can be renamed without
                    // touching the database as long as its HasColumnName stays.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("longtext")
                        .HasColumnName("collector_type_name");

                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // ExternalId is longtext on devices and units because neither indexes it.
                    // Reading definitions and work orders index theirs and so use varchar.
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
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Matches IX_lorvilio_mes_device_tenant_id_instance_id_device_uid from Up. EF
                    // Core derives that name from the table and column names when none is given.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid");

                    b.ToTable("lorvilio_mes_device");
                });

            // Besides units, reading definitions are the only entity here holding a required
            // foreign key, UnitId. Several CLR names differ from their columns:
            // ReadingDefinitionName, ReadingDefinitionDisplayText and ReadingDefinitionUid map to
            // readingdef_name, readingdef_display_text and readingdef_uid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int>("Address")
                        .HasColumnType("int")
                        .HasColumnName("address");

                    // Matches defaultValue: false on exclude_from_oee in Up, so a null left at
                    // insert becomes false in the table.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // varchar(255) rather than longtext because ExternalId is part of the
                    // (TenantId, ReadingDefinitionUid, ExternalId) index below.
                    b.Property<string>("ExternalId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_id");

                    b.Property<string>("ExternalSignalCategory")
                        .HasColumnType("longtext")
                        .HasColumnName("external_signal_category");

                    b.Property<string>("ExternalSignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("external_signal_type");

                    b.Property<string>("FormulaName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // MeasurementUnit is stored as si_unit. The index below names the property,
                    // while the migration's matching index lists the column.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("si_unit");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<string>("ReadingDefinitionDisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("readingdef_display_text");

                    b.Property<string>("ReadingDefinitionName")
                        .HasColumnType("longtext")
                        .HasColumnName("readingdef_name");

                    b.Property<Guid>("ReadingDefinitionUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("readingdef_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    // UnitId is a required Guid. The relationship block near the end makes it the
                    // foreign key to lorvilio_mes_unit with cascade delete.
                    b.Property<Guid>("UnitId")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_id");

                    b.HasKey("Id");

                    b.HasIndex("UnitId");

                    b.HasIndex("TenantId", "ReadingDefinitionUid", "ExternalId");

                    // This is the index whose generated name exceeds 64 characters and appears cut
                    // with ~ in the migration.
                    b.HasIndex("TenantId", "InstanceId", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            // Stoppages carry two start times: StartedOnUtc in started_on and the nullable
            // StartedOnSystemTimeUtc in started_on_system. Only the required one is indexed.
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

                    // PlannedDurationMilliseconds is nullable, while
                    // UsedPlannedDurationMilliseconds further down is a required double. Every
                    // stoppage row therefore stores a used value even when no planned duration is
                    // set.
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

                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index has no TenantId. It serves filters across all tenants on
                    // IsPlanned, then Priority, then a StartedOnUtc range; a filter on Priority
                    // without IsPlanned cannot seek on it.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Stoppage slices repeat the stoppage columns with the same two indexes, add
            // DurationMilliseconds and lack UsedPlannedDurationMilliseconds.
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

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // System status is stored in lorvilio_mes_status. Unlike alerts, counters, stoppages,
            // test production and work orders, it has no unit or reading-definition Guid; rows are
            // scoped by TenantId and InstanceId only.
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

                    // HeartbeatOnUtc is nullable, maps to heartbeat_on and is not in the index.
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

                    // With equality on TenantId, a StartedOnUtc range can be searched in the
                    // index. After that range, EndedOnUtc only filters entries already being
                    // scanned and does not narrow the search.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Test production rows store Value as a required bool, where counter entities store a
            // double and alerts a string. The table name is lorvilio_mes_test_prod.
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

                    // This entity has no ReadingDefUid column, so the index goes from TenantId and
                    // UnitUid straight to Index.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // Unit sits in the middle of the cascade chain: DeviceId is its required key to a
            // device, and reading definitions point at its Id. UnitUid is a separate Guid, indexed
            // per tenant and instance.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid>("DeviceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_id");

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
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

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

                    // Index on the foreign key, the IX_lorvilio_mes_unit_device_id created in Up.
                    b.HasIndex("DeviceId");

                    b.HasIndex("TenantId", "InstanceId", "UnitUid");

                    b.ToTable("lorvilio_mes_unit");
                });

            // Work orders reference device, unit and reading definition by Guid only, with no
            // relationship. Beside the stock_ columns they carry the required IsWorkOrder and
            // IsStock booleans.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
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

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) gives varchar(50), short enough for ExternalId and
                    // StockExternalId to sit in the six-column index below. A longer value does
                    // not fit the column.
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

                    // Source maps to stock_source, matching the other stock_ columns in the table
                    // though not in the CLR name.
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

                    // Six-column non-unique index. To seek on ExternalId, a query must also fix
                    // TenantId, DeviceUid, UnitUid and ReadingDefUid.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });

            // Relationships are configured after every entity type has been declared. A reading
            // definition has one unit, exposed through the navigation named Units, and each unit
            // has many ReadingDefs. UnitId is the required foreign key, and deleting a unit
            // cascades to its reading definitions.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.HasOne("Lorvilio.Mes.Entities.MesUnitEntity", "Units")
                        .WithMany("ReadingDefs")
                        .HasForeignKey("UnitId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Registers Units as the reference navigation; with lazy-loading proxies on,
                    // reading it loads the unit on first access.
                    b.Navigation("Units");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    // A unit has one Device and each device has many Units through DeviceId.
                    // Cascade here and in the block above means deleting a device removes its
                    // units and then their reading definitions.
                    b.HasOne("Lorvilio.Mes.Entities.MesDeviceEntity", "Device")
                        .WithMany("Units")
                        .HasForeignKey("DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            // Collection side of the unit-to-device relationship, declared in its own block after
            // both ends exist.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Navigation("Units");
                });

            // Collection side of the reading-definition-to-unit relationship, loaded lazily like
            // the other navigations.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Navigation("ReadingDefs");
                });
#pragma warning restore 612, 618
        }
    }
}
