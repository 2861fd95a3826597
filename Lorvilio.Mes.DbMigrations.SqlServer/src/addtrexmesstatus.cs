/*
 * Adds one SQL Server table through an EF Core migration: a status table keyed by a Guid, with a
 * non-unique index on tenant, start time and end time. Up creates the table and then the index,
 * and Down drops the table, which also removes that index and every row in it. BuildTargetModel
 * describes the whole entity model as it stands once Up has run: eight entity types, each mapped
 * to its own table with snake_case column names. The status entity's mapping there has to agree
 * with Up on column names, SQL types, nullability, key and index, because EF Core compares that
 * model with the live model when it builds the next migration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext, so the migration tools only
    /// apply it for that context. The Migration attribute gives the id that EF Core records in its
    /// history table once Up succeeds, and EF Core orders migrations by that id string.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811100728_add lorvilio_mes_status")]
    public class addtrexmesstatus : Migration
    {
        /// <summary>
        /// Runs the two steps in order: the table must exist before the index on it can be created.
        /// If CreateIndex fails, the table can remain without a history row, depending on whether
        /// the provider wraps the migration in a transaction.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Columns declared nullable: false are NOT NULL, which matches the non-nullable CLR
            // types of the status entity in the model below (Guid, DateTimeOffset, bool). Every
            // column typed bool? or Guid? there is nullable here. An insert that leaves
            // started_on, is_online, sync or purge unset fails at the database, because none of
            // these columns has a default.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    started_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    heartbeat_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    is_planned = table.Column<bool>(type: "bit", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    is_online = table.Column<bool>(type: "bit", nullable: false),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    sync = table.Column<bool>(type: "bit", nullable: false),
                    purge = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // The key is on id alone, so two rows that share tenant and times are still
                    // distinct. The column has no database default, so EF Core has to supply each
                    // Guid itself when an entity is added, as the model's ValueGeneratedOnAdd on
                    // Id allows.
                    table.PrimaryKey("PK_lorvilio_mes_status", x => x.id);
                });

            // The index is not unique, so duplicate tenant/start/end triples are accepted. SQL
            // Server seeks on it only from its leftmost column. A filter on tenant_id and a
            // started_on range can use it, but a filter on started_on alone cannot seek. Rows
            // whose tenant_id is NULL are still indexed and are grouped together under NULL.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_status_tenant_id_started_on_ended_on",
                table: "lorvilio_mes_status",
                columns: new[] { "tenant_id", "started_on", "ended_on" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table removes its index with it, so Down needs no separate DropIndex.
            // All status rows are lost when this migration is reverted.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_status");
        }

        /// <summary>
        /// This method only describes the model. It executes no SQL, but EF Core reads it as the
        /// model that this migration leaves behind.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These model-wide annotations record the context's options: lazy-loading proxies on,
            // change-tracking proxies off. MaxIdentifierLength 128 is SQL Server's identifier
            // limit, and EF Core shortens any generated key, index or constraint name that would
            // be longer.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets IDENTITY as the default value-generation strategy for integer keys. Every key
            // in this model is a Guid, so no column shown here gets an IDENTITY clause from it.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Alerts are rows with a start time and an optional end time for one reading
            // definition on one unit. They are looked up through an index whose first column is
            // the tenant.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key with no SQL default means EF Core creates
                    // the Guid on the client when the entity is tracked as added, before the
                    // insert is sent.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Durations are stored as int milliseconds, so the largest value is
                    // 2,147,483,647 ms, roughly 24.8 days. A longer span cannot be held in this
                    // column.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // datetimeoffset keeps the offset with each value, and SQL Server compares and
                    // sorts these values by the instant they denote, not by their local clock
                    // reading.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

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

                    // Value is free text of unbounded length. nvarchar(max) columns cannot be
                    // index key columns, and Value is not in this entity's index.
                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // This index serves lookups by tenant, then unit, then reading definition. A
                    // query that skips TenantId cannot seek on it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // A null schema makes the table use the model's default schema.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // Counter slices hold one reading per slice time, with the previous and current
            // counter values and optional anomaly data. float columns are 8-byte doubles, the same
            // width as the CLR double properties.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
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

                    // Because a database default is set on a nullable bool, EF Core leaves the
                    // column out of the INSERT when the property is null. A slice added with
                    // ExcludeFromOee = null is therefore stored as false, while an explicit true
                    // or false is written as given.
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

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("bit")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType are capped at 450 characters because they are key
                    // columns of the index below. 450 nvarchar characters take 900 bytes, SQL
                    // Server's limit for a single clustered index key, and nvarchar(max) could not
                    // be indexed at all.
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

                    // The seven-column index runs from tenant down to slice time, so a query that
                    // fixes tenant, unit, reading definition, index, signal type and unit of
                    // measure can seek to a range of slice times.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // Counter status keeps the latest known counter value per reading. Unlike counter
            // slices, it has no slice time and carries the optional reset and update times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // This uses the same database default as the slice entities: a null
                    // ExcludeFromOee on insert is stored as false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

                    // Here MeasureUnit and SignalType stay nvarchar(max), which is possible
                    // because neither is part of this entity's index.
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

                    // The index covers tenant, unit, reading definition and index, so each lookup
                    // narrows in that order.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // This entity is the one whose table Up creates. Each column, type and nullability
            // below has to match the CreateTable call column for column, or the next migration
            // will try to alter the table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // The property name differs from the column name. Only the column name
                    // duration_milliseconds has to match Up, so renaming the property changes
                    // nothing in the database.
                    b.Property<int?>("DurationInMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // The heartbeat time is optional and is not part of the index, so queries on
                    // it alone scan the table.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("heartbeat_on");

                    // IsOnline is a non-nullable bool mapped to a NOT NULL bit. The CLR default
                    // false is written whenever the code does not set it.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("bit")
                        .HasColumnName("is_online");

                    // IsPlanned is nullable here, while Stoppage and StoppageSlice declare their
                    // IsPlanned as a non-nullable bool.
                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    // Id is the only key column, matching the PK_lorvilio_mes_status constraint
                    // created in Up.
                    b.HasKey("Id");

                    // This must match the index created in Up. EF Core names the index by
                    // convention from the column names,
                    // IX_lorvilio_mes_status_tenant_id_started_on_ended_on.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    // The table name must stay identical to the name used in CreateTable and
                    // DropTable, or the model and the migration would describe different tables.
                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Stoppages record start and end times together with planned-duration bookkeeping.
            // They also keep a second start time in started_on_system beside started_on.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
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

                    // IsPlanned is required and is the first column of an index below, so every
                    // stoppage falls on one side of that index split.
                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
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

                    // StartedOnSystemTimeUtc is nullable while StartedOnUtc is not. Rows can
                    // therefore lack the system start time but never the main one.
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

                    // UsedPlannedDurationMilliseconds is a required int, while
                    // PlannedDurationMilliseconds is optional. A stoppage with no planned duration
                    // still stores a used value, 0 if the code leaves it unset.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index starts with IsPlanned and Priority, so it serves queries that
                    // pick planned or unplanned stoppages by priority and then order or filter by
                    // start time.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // The second index serves lookups by tenant, unit and reading definition, the
                    // same pattern the alert entity uses.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Stoppage slices repeat the stoppage columns without the used-planned-duration column
            // and add their own duration. They keep the same two index shapes, so the same queries
            // work against both tables.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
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

                    // This index mirrors Stoppage's IsPlanned/Priority/StartedOnUtc index, with
                    // the same column order and the same leftmost-column rule.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // Test production rows mark a span per unit with a start, an optional end and a
            // required bit value.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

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

                    // Value is a required bool here, so a stored row always holds true or false
                    // and never NULL.
                    b.Property<bool>("Value")
                        .HasColumnType("bit")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The index has no reading definition column, unlike most entities in this
                    // model. Lookups go by tenant, unit and index only.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // Work orders carry external identifiers, stock cycle data and display text for a
            // unit, a reading definition and a device.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    // ExternalId is limited to 50 characters, and this limit lets it be a key
                    // column of the index below. A value longer than 50 characters is rejected by
                    // SQL Server on insert or update.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)")
                        .HasColumnName("external_id");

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

                    // The property is named Source but maps to the column stock_source. Queries
                    // written in raw SQL must use the column name.
                    b.Property<string>("Source")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_source");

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

                    // StockExternalId has the same 50-character bound as ExternalId, and for the
                    // same reason: it is the last column of the index.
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

                    // This six-column index goes from tenant through device, unit and reading
                    // definition to the two external ids. A seek needs the leading columns fixed,
                    // so a lookup by ExternalId alone cannot use it.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
        }
    }
}
