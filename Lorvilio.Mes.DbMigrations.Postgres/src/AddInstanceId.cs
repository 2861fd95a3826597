/*
 * Adds a nullable uuid column named instance_id to eight MES tables in PostgreSQL, and describes
 * the full entity model as it stands once that column exists. Up adds the column to each of the
 * eight tables, and Down drops it from the same eight. The two methods must keep the same table
 * list, or a rollback would leave a stray column or fail on a missing one. Every new column is
 * nullable with no default, so existing rows simply hold NULL and no backfill runs.
 * BuildTargetModel runs no SQL; it only declares each entity's properties, column names and types,
 * keys and indexes after this step.
 */
using System;
using Lorvilio.Mes.Data;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext. The Migration attribute's
    /// identifier is what EF Core records in its migrations history table once Up succeeds, and
    /// pending migrations are applied in order of these identifiers. Changing the identifier would
    /// make EF Core treat this as a new, unapplied migration on databases that already ran it.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811134857_AddInstanceId")]
    public class AddInstanceId : Migration
    {
        /// <summary>
        /// Each AddColumn call becomes an ALTER TABLE that adds instance_id as a nullable uuid.
        /// Because nullable is true and no default is given, PostgreSQL can add the column to
        /// tables that already hold rows without needing a value for them. None of these calls
        /// depends on another, so their order is not significant.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column name and type here must match the InstanceId mapping for WorkOrder in
            // BuildTargetModel below. That mapping is a Guid? with column type uuid and column
            // name instance_id, so a mismatch would leave the model and the schema out of step.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_workorder",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of the TestProduction entity, which is mapped to
            // lorvilio_mes_test_prod further down.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_test_prod",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of StoppageSlice, the entity mapped to
            // lorvilio_mes_stoppage_slice below.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_stoppage_slice",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of Stoppage, mapped to lorvilio_mes_stoppage below.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_stoppage",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of MesStatus. MesStatus is the entity mapped to
            // lorvilio_mes_status, even though its CLR name differs from the table name.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_status",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of CounterStatus, mapped to
            // lorvilio_mes_counter_status below.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_counter_status",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of CounterSlice, mapped to lorvilio_mes_counter_slice
            // below.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_counter_slice",
                type: "uuid",
                nullable: true);

            // Backs the InstanceId property of Alert, mapped to lorvilio_mes_alert below.
            migrationBuilder.AddColumn<Guid>(
                name: "instance_id",
                table: "lorvilio_mes_alert",
                type: "uuid",
                nullable: true);
        }

        /// <summary>
        /// Reverses Up by dropping instance_id from the same eight tables. Any instance ids written
        /// after Up ran are lost with the column. Running Down and then Up again gives back empty
        /// NULL columns, not the earlier values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a column also drops any index or constraint that PostgreSQL holds on it. No
            // index in the model below includes InstanceId, so only the column itself goes away.
            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_test_prod");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_stoppage_slice");

            // Each DropColumn names the same table as one AddColumn in Up. The list order differs
            // from nothing in Up, and the order does not matter, because the drops are
            // independent.
            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_stoppage");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_status");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_counter_status");

            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_counter_slice");

            // This is the last of the eight drops, and it pairs with the final AddColumn in Up for
            // lorvilio_mes_alert.
            migrationBuilder.DropColumn(
                name: "instance_id",
                table: "lorvilio_mes_alert");
        }

        /// <summary>
        /// Declares every entity in MesDbContext as it should look after Up has run. Each entity
        /// has CLR property types, PostgreSQL column types, snake_case column names, its key, its
        /// indexes and its table name. Nothing here touches the database. Any later change to an
        /// entity mapping has to agree with this declared shape.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 63 matches PostgreSQL's limit on identifier length. EF Core
            // shortens names it derives, such as index names, so they stay within that limit. The
            // Proxies annotations record that lazy-loading proxies are on while change-tracking
            // proxies and their equality checks are off.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Sets identity columns (GENERATED BY DEFAULT AS IDENTITY) as the strategy for
            // value-generated integer keys. Every key declared below is a uuid, so this setting
            // governs only integer columns that ask for generated values.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Alert maps its timestamps to columns whose names drop the Utc suffix. StartedOnUtc
            // is stored in started_on and EndedOnUtc in ended_on. Renaming either side means
            // changing this mapping too.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Id is a Guid marked ValueGeneratedOnAdd, so EF Core supplies a value on
                    // insert when the entity leaves the key unset. Callers therefore do not need
                    // to assign ids before saving.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    // Guid? matches the nullable uuid column added by Up. Rows saved before the
                    // migration read back with InstanceId null.
                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("boolean")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    // ReadingDefUid and UnitUid are non-nullable Guids, so their columns are NOT
                    // NULL, while TenantId is a Guid? and allows NULL.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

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

                    // Value is free text on Alert, unlike CounterSlice where Value is double
                    // precision and TestProduction where it is boolean. The same property name
                    // does not imply the same type across entities.
                    b.Property<string>("Value")
                        .HasColumnType("text")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // A B-tree index on (tenant_id, unit_uid, reading_def_uid) serves filters that
                    // use its leading columns in order. For example, WHERE tenant_id = X AND
                    // unit_uid = Y can use it. A filter on unit_uid alone cannot seek into it,
                    // because tenant_id comes first.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // CounterSlice carries both the raw reading (Value, PrevValue, CurrentValue) and
            // anomaly fields. The anomaly fields are AnomalyValue, AnomalyPrevValue and
            // IsPotentialAnomaly, and all three are nullable. Rows without an anomaly can
            // therefore leave them NULL.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    // HasDefaultValue(false) together with ValueGeneratedOnAdd makes EF Core leave
                    // this column out of the INSERT when the property holds its CLR default, which
                    // is null for bool?. In that case the database stores false. For example, an
                    // entity saved with ExcludeFromOee = null gets false in the row, while true is
                    // sent and stored as true.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    // PrevValue and CurrentValue are non-nullable doubles, so their columns are
                    // NOT NULL, and every slice must carry both when it is inserted.
                    b.Property<double>("PrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    // ReceivedOn and SliceOn are separate non-nullable timestamps, and only
                    // SliceOn takes part in the index below.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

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

                    // This seven-column index ends with slice_on. It can seek on an exact tenant,
                    // unit, reading definition, index, signal type and measure unit, and then on a
                    // range of slice times. If any earlier column is left out of the filter, the
                    // later ones, slice_on included, cannot narrow the seek.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus keeps one counter state per reading with PrevValue and CurrentValue.
            // ResetOn and UpdatedOn are nullable timestamps, and IsPulse is a required boolean.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    // ExcludeFromOee here follows the same rule as in CounterSlice: a null
                    // property is omitted on insert, and the database fills in false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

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

                    // This index matches CounterSlice's leading four columns, (tenant_id,
                    // unit_uid, reading_def_uid, index). Lookups that pin all four can seek
                    // directly to a counter's status rows.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // MesStatus has no UnitUid or ReadingDefUid, so its rows are keyed only by tenant and
            // time. Its index is built from those fields.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // The property is called DurationInMilliseconds, but it maps to the same
                    // column name, duration_milliseconds, that the other entities use for
                    // DurationMilliseconds.
                    b.Property<int?>("DurationInMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc is stored in heartbeat_on and is nullable, so a status row
                    // can exist before any heartbeat is recorded.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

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

                    // An index on (tenant_id, started_on, ended_on) lets a per-tenant query seek
                    // on a start-time range. ended_on is then checked from the index entries
                    // without reading the table rows.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Stoppage records a start, an optional end and planning data.
            // PlannedDurationMilliseconds is nullable, while UsedPlannedDurationMilliseconds below
            // is required.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("integer")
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

                    // StartedOnSystemTimeUtc is stored in started_on_system, separate from
                    // started_on. The two start times can therefore differ and be queried
                    // independently.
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

                    // A non-nullable int maps to a NOT NULL integer column, so inserts must always
                    // carry a value here, unlike the nullable PlannedDurationMilliseconds.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Stoppage has two indexes. The first leads with is_planned and priority and
                    // then started_on, so it fits queries across all tenants by plan flag and
                    // priority ordered by start time. The second serves per-tenant lookups by unit
                    // and reading definition.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice has the same columns as Stoppage except two. It adds a nullable
            // DurationMilliseconds and has no UsedPlannedDurationMilliseconds. It also repeats
            // both of Stoppage's indexes.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("integer")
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

                    // As with the other entities, the key is the client-visible Guid Id and not a
                    // database sequence.
                    b.HasKey("Id");

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // TestProduction stores Value as a boolean, and its only index leads with tenant, unit
            // and index, with no reading definition.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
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

                    b.Property<bool>("Value")
                        .HasColumnType("boolean")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Queries that fix tenant_id and unit_uid can seek into this index, and adding
                    // index narrows the seek further.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // WorkOrder holds both order fields (OrderNo, IsWorkOrder) and stock fields (IsStock,
            // StockCycle, StockCycleType, StockCycleDurationType, StockExternalId). Most of these
            // are nullable, so one row shape serves both kinds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

                    // DeviceUid is a non-nullable Guid with a database default and
                    // ValueGeneratedOnAdd. An entity that leaves it at the Guid CLR default is
                    // inserted without this column, and the column's default value is stored.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayName")
                        .HasColumnType("text")
                        .HasColumnName("display_name");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) yields character varying(50). PostgreSQL rejects longer
                    // strings with an error instead of truncating them, so a 51-character
                    // ExternalId makes the insert or update fail.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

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

                    // The property is named Source, but its column is stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("double precision")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_type");

                    // StockExternalId has the same 50-character limit as ExternalId, and strings
                    // longer than that fail to save in the same way.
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

                    // This six-column index is the widest one on WorkOrder. It leads with
                    // tenant_id and device_uid, so lookups must pin both before unit_uid,
                    // reading_def_uid and the two external ids can narrow the seek.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // The table name here must match the one Up and Down use for this entity,
                    // lorvilio_mes_workorder.
                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
