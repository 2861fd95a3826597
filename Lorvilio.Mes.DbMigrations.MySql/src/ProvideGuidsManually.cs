/*
 * Declares an EF Core migration for MesDbContext on MySQL whose Up and Down bodies are empty.
 * Applying or reverting it issues no schema operations, and applying it only records its id in the
 * migrations history table. Its content is BuildTargetModel, which rebuilds the whole model EF
 * Core associates with this migration. That model has eight entity types, each mapped to a table
 * with a char(36) Guid primary key, explicit snake_case column names, MySQL column types and
 * non-unique secondary indexes. Editing the model alters no table; it only changes what EF Core
 * takes the schema to be at this point in the migration chain.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// The DbContext attribute ties the migration to MesDbContext, so EF Core lists it only for
    /// that context. The Migration attribute's id is what EF Core sorts migrations by and writes to
    /// the history table. Changing the id makes EF Core treat this as a new, unapplied migration.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230822065624_ProvideGuidsManually")]
    public class ProvideGuidsManually : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The annotations carry model-wide settings. Lazy-loading proxies are on, and
            // change-tracking proxies are off. MaxIdentifierLength 64 is MySQL's identifier limit,
            // and EF Core shortens generated names such as index names to fit it.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Entity types are named by string rather than by CLR type. Because of that, this
            // model stays fixed even if the entity classes are later renamed or changed.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
            {
                // The key is generated on add, so an Id is assigned on insert when none is set.
                // char(36) holds a Guid as text: 32 hex digits plus 4 hyphens give 36 characters.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("char(36)")
                    .HasColumnName("id");

                // The duration is a nullable double in milliseconds, so a row can exist before its
                // duration is known.
                b.Property<double?>("DurationMilliseconds")
                    .HasColumnType("double")
                    .HasColumnName("duration_milliseconds");

                // The property EndedOnUtc maps to the column ended_on, so raw SQL must use the
                // column name. It is nullable, while StartedOnUtc is required. datetime(6) keeps
                // six fractional-second digits (microseconds), and a MySQL datetime column stores
                // no offset.
                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("ended_on");

                b.Property<int?>("Index")
                    .HasColumnType("int")
                    .HasColumnName("index");

                // InstanceId is a nullable Guid, so rows may have no instance.
                b.Property<Guid?>("InstanceId")
                    .HasColumnType("char(36)")
                    .HasColumnName("instance_id");

                // Non-nullable bools map to tinyint(1) NOT NULL, so every row must carry a value.
                b.Property<bool>("IsArray")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_array");

                // Nullable bools such as IsUnitOn map to a nullable tinyint(1), so null is stored
                // apart from false.
                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_unit_on");

                b.Property<bool>("Purge")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("purge");

                // ReadingDefUid and UnitUid are required Guids, while TenantId below is nullable.
                // All three make up the lookup index on this table.
                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("char(36)")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("char(36)")
                    .HasColumnName("remote_id");

                // Purge, Remove and Sync are required bools that recur on every entity type in
                // this model.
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

                // Value is a string in longtext here. The same property name is a double on the
                // counter slice and a bool on test production, so each entity's Value must be read
                // with its own type.
                b.Property<string>("Value")
                    .HasColumnType("longtext")
                    .HasColumnName("value");

                // Id is the primary key. Any other indexes declared here are secondary and
                // non-unique.
                b.HasKey("Id");

                // The composite index serves filters on its leading columns in order. For example,
                // TenantId alone or TenantId plus UnitUid can use it, but UnitUid alone cannot. It
                // is not unique, so duplicate triples are allowed.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                // The null schema argument leaves the table without an explicit schema. On MySQL,
                // the table then lives in the connection's database.
                b.ToTable("lorvilio_mes_alert", (string)null);
            });

            // The counter slice has the widest index in this model, with seven columns. Its string
            // columns that take part in that index are sized to allow it.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("char(36)")
                    .HasColumnName("id");

                // The anomaly values are nullable doubles that sit beside the required
                // CurrentValue, PrevValue and Value.
                b.Property<double?>("AnomalyPrevValue")
                    .HasColumnType("double")
                    .HasColumnName("anomaly_prev_value");

                b.Property<double?>("AnomalyValue")
                    .HasColumnType("double")
                    .HasColumnName("anomaly_value");

                b.Property<double>("CurrentValue")
                    .HasColumnType("double")
                    .HasColumnName("current_value");

                // This combines ValueGeneratedOnAdd with a database default of false. When the
                // property is null on insert, EF Core omits the column and the row stores false. A
                // later read therefore returns false, not null.
                b.Property<bool?>("ExcludeFromOee")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("exclude_from_oee")
                    .HasDefaultValue(false);

                // Hint is unbounded longtext and takes no part in any index.
                b.Property<string>("Hint")
                    .HasColumnType("longtext")
                    .HasColumnName("hint");

                // Index is a nullable int column named index. It is one of the seven index columns
                // below, where null values are permitted.
                b.Property<int?>("Index")
                    .HasColumnType("int")
                    .HasColumnName("index");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("char(36)")
                    .HasColumnName("instance_id");

                // IsPotentialAnomaly is nullable, so three states are stored: true, false and
                // unknown.
                b.Property<bool?>("IsPotentialAnomaly")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_potential_anomaly");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_unit_on");

                // MeasureUnit is varchar(255) here but longtext on the counter status. MySQL
                // cannot index a longtext column without a prefix length, and this column is in
                // the composite index below.
                b.Property<string>("MeasureUnit")
                    .HasColumnType("varchar(255)")
                    .HasColumnName("measure_unit");

                // PrevValue and CurrentValue are required doubles, so a slice row always holds
                // both readings.
                b.Property<double>("PrevValue")
                    .HasColumnType("double")
                    .HasColumnName("prev_value");

                b.Property<bool>("Purge")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("char(36)")
                    .HasColumnName("reading_def_uid");

                // ReceivedOn is required and has no Utc suffix, unlike the started and ended
                // columns of other entities. It is also not in any index.
                b.Property<DateTimeOffset>("ReceivedOn")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("received_on");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("char(36)")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("remove");

                // SignalType is varchar(255) for the same reason as MeasureUnit: it is part of the
                // composite index.
                b.Property<string>("SignalType")
                    .HasColumnType("varchar(255)")
                    .HasColumnName("signal_type");

                // SliceOn is the last index column. Within a fixed tenant, unit, reading, index,
                // signal type and measure unit, that lets the index serve a range or ordering on
                // slice time.
                b.Property<DateTimeOffset>("SliceOn")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("slice_on");

                b.Property<bool>("Sync")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("char(36)")
                    .HasColumnName("tenant_id");

                // TriggeredBy is free text in longtext and is not indexed.
                b.Property<string>("TriggeredBy")
                    .HasColumnType("longtext")
                    .HasColumnName("triggered_by");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("char(36)")
                    .HasColumnName("unit_uid");

                // Value is a required double here, in contrast to the string Value of the alert.
                b.Property<double>("Value")
                    .HasColumnType("double")
                    .HasColumnName("value");

                b.HasKey("Id");

                // Leading-column rules apply here too. A query must fix TenantId, UnitUid,
                // ReadingDefUid, Index, SignalType and MeasureUnit in that order before the
                // SliceOn range can use the index.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice", (string)null);
            });

            // The counter status shares most columns with the counter slice but has a shorter
            // index. Its string columns are therefore left unbounded.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("char(36)")
                    .HasColumnName("id");

                b.Property<double>("CurrentValue")
                    .HasColumnType("double")
                    .HasColumnName("current_value");

                // This is the same null-to-false database default as on the counter slice.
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

                // IsPulse is a required bool found only on this entity.
                b.Property<bool>("IsPulse")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_pulse");

                // MeasureUnit is longtext here. That works because it is not in this table's
                // index; adding it to an index would need a bounded type such as the slice's
                // varchar(255).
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

                // ResetOn and UpdatedOn are nullable timestamps, so a status row may have neither.
                b.Property<DateTimeOffset?>("ResetOn")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("reset_on");

                // SignalType is unbounded here for the same reason as MeasureUnit.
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

                // The four-column index ends with the nullable Index. A lookup by tenant, unit and
                // reading can use the first three columns alone.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status", (string)null);
            });

            // The stoppage has two independent indexes, so queries by planning and priority and
            // queries by tenant and unit each have their own access path.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("char(36)")
                    .HasColumnName("id");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("ended_on");

                // This is the same null-to-false database default as on the counters.
                b.Property<bool?>("ExcludeFromOee")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("exclude_from_oee")
                    .HasDefaultValue(false);

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("char(36)")
                    .HasColumnName("instance_id");

                // IsPlanned is required here, but it is nullable on the system status entity.
                b.Property<bool>("IsPlanned")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_planned");

                b.Property<bool?>("IsTestProd")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_test_prod");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("is_unit_on");

                // PlannedDurationMilliseconds is nullable. UsedPlannedDurationMilliseconds below
                // is required, so it needs a value even when no planned duration is set.
                b.Property<double?>("PlannedDurationMilliseconds")
                    .HasColumnType("double")
                    .HasColumnName("planned_duration_milliseconds");

                // Priority is a nullable int and the second column of the planning index.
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

                // Two start times are kept in separate columns. StartedOnSystemTimeUtc maps to
                // started_on_system and is nullable, while StartedOnUtc maps to started_on and is
                // required.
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

                // UsedPlannedDurationMilliseconds is a required double found only on the stoppage,
                // not on the stoppage slice.
                b.Property<double>("UsedPlannedDurationMilliseconds")
                    .HasColumnType("double")
                    .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // This index fixes IsPlanned and then Priority, and then serves a range or
                // ordering on StartedOnUtc. A filter on StartedOnUtc alone cannot use it.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                // This index has the same tenant, unit and reading shape as the alert's index.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage", (string)null);
            });

            // The stoppage slice repeats the stoppage's columns and both of its indexes. It adds
            // DurationMilliseconds and lacks UsedPlannedDurationMilliseconds, so changes to shared
            // columns have to be made on both entities.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("char(36)")
                    .HasColumnName("id");

                // DurationMilliseconds is nullable, which allows a slice that has no end yet.
                b.Property<double?>("DurationMilliseconds")
                    .HasColumnType("double")
                    .HasColumnName("duration_milliseconds");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("ended_on");

                // This is the same null-to-false database default as on the stoppage.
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

                // As on the stoppage, the two start columns are started_on_system (nullable) and
                // started_on (required).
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

                // The planning index is identical to the stoppage's.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                // The tenant, unit and reading index is identical to the stoppage's.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
            });

            // The system status has no UnitUid or ReadingDefUid, so its index is keyed by tenant
            // and time instead. Its table name, lorvilio_mes_status, does not follow the entity
            // name.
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

                // HeartbeatOnUtc is a nullable timestamp stored apart from the start and end
                // times.
                b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("heartbeat_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("char(36)")
                    .HasColumnName("instance_id");

                // IsOnline is required, while IsPlanned below is nullable on this entity.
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

                // The index fixes TenantId and then serves ranges on StartedOnUtc. EndedOnUtc is
                // last, so it narrows rows within the same start time only.
                b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                b.ToTable("lorvilio_mes_status", (string)null);
            });

            // Test production has UnitUid and Index but no ReadingDefUid, and its index reflects
            // that.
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

                // Value is a required bool stored as tinyint(1) on this entity.
                b.Property<bool>("Value")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("value");

                b.HasKey("Id");

                // The index on TenantId, UnitUid and Index is non-unique. Several rows may share a
                // triple, including ones where Index is null.
                b.HasIndex("TenantId", "UnitUid", "Index");

                b.ToTable("lorvilio_mes_test_prod", (string)null);
            });

            // The work order has the most columns of any entity here, and the only string columns
            // with an explicit maximum length.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("char(36)")
                    .HasColumnName("id");

                b.Property<string>("Description")
                    .HasColumnType("longtext")
                    .HasColumnName("description");

                // DeviceUid is a required Guid with a database default and ValueGeneratedOnAdd.
                // When the property still holds the CLR default on insert, EF Core leaves the
                // column out of the INSERT and the column default applies.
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

                // HasMaxLength(50) yields varchar(50). That keeps ExternalId bounded for its place
                // in the six-column index, whereas the other strings on this entity are longtext.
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

                // IsStock and IsWorkOrder are separate required bools, so both flags are stored
                // for every row.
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

                // The property Source maps to the column stock_source, so the names differ between
                // code and SQL.
                b.Property<string>("Source")
                    .HasColumnType("longtext")
                    .HasColumnName("stock_source");

                // As on the stoppages, there are two start columns: started_on_system (nullable)
                // and started_on (required).
                b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("started_on_system");

                b.Property<DateTimeOffset>("StartedOnUtc")
                    .HasColumnType("datetime(6)")
                    .HasColumnName("started_on");

                // StockCycle is a nullable double. Its two type descriptors below are unbounded
                // strings and are not indexed.
                b.Property<double?>("StockCycle")
                    .HasColumnType("double")
                    .HasColumnName("stock_cycle");

                b.Property<string>("StockCycleDurationType")
                    .HasColumnType("longtext")
                    .HasColumnName("stock_cycle_duration_type");

                b.Property<string>("StockCycleType")
                    .HasColumnType("longtext")
                    .HasColumnName("stock_cycle_type");

                // StockExternalId has the same 50-character bound as ExternalId, and for the same
                // reason: it is the last column of the index.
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

                // The index's leading columns are TenantId, then DeviceUid, then UnitUid. A lookup
                // by ExternalId must first fix those three and ReadingDefUid to use it.
                b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                // The table has no explicit schema, as with the other entities in this model.
                b.ToTable("lorvilio_mes_workorder", (string)null);
            });
        }
    }
}
