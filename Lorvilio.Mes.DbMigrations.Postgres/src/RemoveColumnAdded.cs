/*
 * Adds a soft-state boolean column "remove" to eight PostgreSQL tables and a nullable
 * "started_on_system" timestamp to the work-order table, using EF Core with the Npgsql provider.
 * When EF Core's migrator applies the migration it calls Up, and when it reverts it calls Down,
 * which drops the same nine columns. BuildTargetModel describes all eight entities as they stand
 * once Up has run: their properties, column names and types, keys, indexes and tables. Up's column
 * definitions and the model's Remove and StartedOnSystemTimeUtc properties must agree in type and
 * nullability, or the next migration's diff will try to alter them.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Lorvilio.Mes.Data;

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// DbContext ties this migration to MesDbContext, so the migration tools pick it up only for
    /// that context. The Migration id is the key written to the migrations history table and,
    /// because ids are compared as strings, its numeric prefix fixes where this step falls among
    /// the other migrations; renaming it makes an already migrated database treat it as new.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230821112833_RemoveColumnAdded")]
    public class RemoveColumnAdded : Migration
    {
        /// <summary>
        /// Each AddColumn becomes an ALTER TABLE ... ADD COLUMN statement. The "remove" columns are
        /// NOT NULL, and PostgreSQL refuses to add such a column to a table that already has rows
        /// unless a default is given, so defaultValue false is what lets Up run on a populated
        /// database; every existing row starts with remove = false.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Backs WorkOrder.Remove, declared further down as a non-nullable bool mapped to
            // "remove" on lorvilio_mes_workorder.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_workorder",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // The work order's StartedOnSystemTimeUtc first appears in this step's target model.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_workorder",
                type: "timestamp with time zone",
                nullable: true);

            // Backs TestProduction.Remove; the table name matches that entity's ToTable call
            // further down, so the two must be renamed together.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_test_prod",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Backs StoppageSlice.Remove on lorvilio_mes_stoppage_slice, with the same NOT NULL
            // and false default as the other "remove" columns.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Backs Stoppage.Remove on lorvilio_mes_stoppage.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Backs MesStatus.Remove; that entity maps to lorvilio_mes_status even though its type
            // name differs from the table suffix.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_status",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Backs CounterStatus.Remove on lorvilio_mes_counter_status.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_status",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Backs CounterSlice.Remove on lorvilio_mes_counter_slice.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_slice",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Backs Alert.Remove on lorvilio_mes_alert, the last of the eight tables that gain the
            // column.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_alert",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Undoes Up by dropping the nine added columns. The drops don't depend on each other, so
        /// their order carries no meaning. Any values written to these columns are lost, and
        /// running Up again recreates every "remove" as false and every "started_on_system" as
        /// NULL.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes WorkOrder's flag column; WorkOrder loses two columns in Down, this one and
            // the timestamp below.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_workorder");

            // Drops the nullable work-order timestamp that Up adds; any stored start times are
            // discarded.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_workorder");

            // Reverses the AddColumn on lorvilio_mes_test_prod.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_test_prod");

            // Reverses the AddColumn on lorvilio_mes_stoppage_slice.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice");

            // Reverses the AddColumn on lorvilio_mes_stoppage.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_stoppage");

            // Reverses the AddColumn on lorvilio_mes_status, the MesStatus table.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_status");

            // Reverses the AddColumn on lorvilio_mes_counter_status.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_counter_status");

            // Reverses the AddColumn on lorvilio_mes_counter_slice.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_counter_slice");

            // Reverses the AddColumn on lorvilio_mes_alert.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_alert");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records model-wide settings: lazy-loading proxies on, change-tracking proxies off.
            // MaxIdentifierLength 63 is PostgreSQL's identifier limit, and EF shortens longer
            // names it derives, such as index names, to fit it.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Makes identity-by-default the model's value-generation strategy for integer key
            // columns; the keys declared below are all uuid.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Alert rows map to lorvilio_mes_alert. Each of the eight entities here carries Purge,
            // Sync, Remove, RemoteId, InstanceId and a nullable TenantId, so changes to that
            // shared set usually touch all eight tables.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd lets EF supply the uuid key when an Alert is added,
                    // rather than relying on the caller.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Nullable, so an alert can be stored before a duration is known; no column
                    // rule ties it to StartedOnUtc and EndedOnUtc.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    // The property ends in Utc but the column is "ended_on"; raw SQL must use the
                    // column name. timestamptz holds an instant, and the Npgsql provider writes
                    // DateTimeOffset to it only with a zero offset.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // Nullable integer; it is not part of Alert's index, unlike on CounterSlice
                    // and CounterStatus.
                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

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

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // The column Up adds to lorvilio_mes_alert; non-nullable here to match the NOT
                    // NULL column.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // Required start instant, column "started_on"; unlike EndedOnUtc it can't be
                    // null.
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

                    // Alert stores its value as text; the same property name is a double on
                    // CounterSlice and a bool on TestProduction.
                    b.Property<string>("Value")
                        .HasColumnType("text")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // A non-unique composite index. Because TenantId leads, a query filtering on
                    // tenant, or tenant plus unit, can seek it, while one filtering on UnitUid or
                    // ReadingDefUid alone can't use it as a prefix.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // CounterSlice rows map to lorvilio_mes_counter_slice.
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

                    // The database default false plus ValueGeneratedOnAdd changes what an insert
                    // stores: if the nullable property is left null, EF omits the column and
                    // PostgreSQL writes false, so a new row ends up false, not null. Setting true
                    // or false explicitly sends that value.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false)
                        .HasColumnType("boolean")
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

                    // Nullable flag alongside AnomalyValue and AnomalyPrevValue, which are also
                    // nullable, so a slice need not carry anomaly data.
                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("boolean")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    // Text column that is also the sixth key column of the index below, so its
                    // exact spelling matters to lookups that use the index.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("text")
                        .HasColumnName("measure_unit");

                    // Required double, unlike the nullable AnomalyPrevValue above; inserts must
                    // provide both PrevValue and CurrentValue.
                    b.Property<double>("PrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    // Column "received_on" keeps the property name without a Utc suffix; it is a
                    // required timestamptz.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    // The column Up adds to lorvilio_mes_counter_slice.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    // Required slice time, column "slice_on"; it is the last column of the
                    // composite index below.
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

                    // Required double here, unlike Alert's text Value.
                    b.Property<double>("Value")
                        .HasColumnType("double precision")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Seven-column non-unique index; column order decides which filters can seek
                    // it. For example, a filter on TenantId, UnitUid, ReadingDefUid and Index uses
                    // the leading four columns, while a filter on SliceOn alone can't use it as a
                    // prefix.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus rows map to lorvilio_mes_counter_status; it shares CurrentValue,
            // PrevValue, Index and MeasureUnit with CounterSlice but has no slice time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    // Same default rule as CounterSlice.ExcludeFromOee: an insert with null stores
                    // false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false)
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // Required flag, unlike most boolean flags on this entity, so an insert must
                    // give it a value.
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

                    // The column Up adds to lorvilio_mes_counter_status.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // Nullable timestamptz, column "reset_on"; null until a reset time is set.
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

                    // Nullable timestamptz, column "updated_on", with no Utc suffix on the
                    // property.
                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // Four-column non-unique index; a filter on tenant, unit, reading definition
                    // and Index uses all of it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // MesStatus rows map to lorvilio_mes_status. Unlike the other entities here it has no
            // UnitUid or ReadingDefUid, so its index is keyed by tenant and time instead.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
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

                    // Nullable instant, column "heartbeat_on".
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // Required here, while IsPlanned just below is nullable on this entity but
                    // required on Stoppage and StoppageSlice.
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

                    // The column Up adds to lorvilio_mes_status.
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

                    // Suits tenant-scoped time queries: with TenantId leading and StartedOnUtc
                    // second, a tenant plus start-time range can seek the index. EndedOnUtc is
                    // nullable, and PostgreSQL B-tree indexes keep NULL entries.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Stoppage rows map to lorvilio_mes_stoppage and carry two separate indexes.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // Same default rule as the other ExcludeFromOee columns: left null on insert,
                    // it is stored as false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false)
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // Required here, and the first column of the planned-priority index below.
                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    // Nullable double, while UsedPlannedDurationMilliseconds further down is
                    // required, so an insert must give the used amount even when no planned
                    // duration is set.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("planned_duration_milliseconds");

                    // Nullable integer and the middle column of the IsPlanned, Priority,
                    // StartedOnUtc index.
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

                    // The column Up adds to lorvilio_mes_stoppage.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // Maps to "started_on_system" and is separate from StartedOnUtc, which maps to
                    // "started_on".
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

                    // Required double, column "used_planned_duration_milliseconds".
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Leads with IsPlanned, so it serves filters on planned state, then priority,
                    // then start time, independently of tenant.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // Second index, led by TenantId, for lookups by tenant, unit and reading
                    // definition.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice maps to lorvilio_mes_stoppage_slice and mirrors Stoppage's columns and
            // both indexes, except that it has a nullable DurationMilliseconds and no
            // UsedPlannedDurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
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

                    // Same default rule as Stoppage.ExcludeFromOee.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false)
                        .HasColumnType("boolean")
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

                    // The column Up adds to lorvilio_mes_stoppage_slice.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // Column "started_on_system", as on Stoppage and WorkOrder.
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

                    // Same column order as Stoppage's planned-priority index.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // Same column order as Stoppage's tenant index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // TestProduction rows map to lorvilio_mes_test_prod; it has no ReadingDefUid, so its
            // index keys on tenant, unit and Index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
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

                    // The column Up adds to lorvilio_mes_test_prod.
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

                    // Required boolean Value, unlike the text and double Value properties on Alert
                    // and CounterSlice.
                    b.Property<bool>("Value")
                        .HasColumnType("boolean")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique; a filter on TenantId and UnitUid seeks its first two columns.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // WorkOrder rows map to lorvilio_mes_workorder, the table that gains two columns in
            // Up.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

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

                    // varchar(50): PostgreSQL rejects a longer string with an error instead of
                    // truncating it, so callers must keep external ids within 50 characters.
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

                    // The "remove" column Up adds to lorvilio_mes_workorder.
                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // The property name differs from its column "stock_source"; queries written in
                    // SQL must use the column name.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    // The nullable column Up adds with no default, so work orders that existed
                    // before the migration hold NULL here until written.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("double precision")
                        .HasColumnName("stock_cycle");

                    // Free text with no length limit, like StockCycleType below; only the two
                    // external ids are capped.
                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_type");

                    // Capped at 50 characters like ExternalId, and the last column of the index
                    // below.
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

                    // Six-column non-unique index. A filter on TenantId and DeviceUid seeks its
                    // first two columns, while looking up ExternalId alone can't use it as a
                    // prefix because four columns come first.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
