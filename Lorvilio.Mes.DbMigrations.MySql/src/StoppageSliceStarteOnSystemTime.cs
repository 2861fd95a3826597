/*
 * Adds a nullable started_on_system column of MySQL type datetime(6) to both the
 * lorvilio_mes_stoppage and lorvilio_mes_stoppage_slice tables, and Down removes the same two
 * columns again. Up and Down mirror each other, so applying and then reverting returns the schema
 * to its earlier shape, but any values written to the new columns are lost. BuildTargetModel does
 * not touch the database; it records the full entity model of MesDbContext as it stands once Up
 * has run, covering six entities with their column names, MySQL types and indexes. The two
 * Stoppage entities in that model carry StartedOnSystemTimeUtc, the property the new columns back.
 */
namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
  using System;
  using Microsoft.EntityFrameworkCore;
  using Microsoft.EntityFrameworkCore.Infrastructure;
  using Microsoft.EntityFrameworkCore.Migrations;
  using Lorvilio.Mes.Data;
  
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext, so tooling applies it only for
    /// that context. The Migration attribute's id is what EF Core records in its migrations history
    /// table and orders migrations by, so it must not change once the migration has been applied to
    /// any database.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230126102050_Stoppage_Slice_StarteOn_SystemTime")]
    public class StoppageSliceStarteOnSystemTime : Migration
    {
        /// <summary>
        /// Both columns are added as nullable, so rows already in the tables receive NULL and no
        /// default value or backfill is needed. A non-nullable column here would need a default for
        /// those existing rows. Neither call depends on the other, so their order does not matter.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Stoppage slices get the column first; the name and type match the
            // StartedOnSystemTimeUtc mapping declared for StoppageSlice further down, which keeps
            // the database and the target model in step.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice",
                type: "datetime(6)",
                nullable: true);

            // Same column for the stoppage table itself, matching the StartedOnSystemTimeUtc
            // mapping on the Stoppage entity; a different name or type here would leave the model
            // and the schema disagreeing.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage",
                type: "datetime(6)",
                nullable: true);
        }

        /// <summary>
        /// Reverts Up by dropping both columns. Dropping discards whatever was stored in them, and
        /// no copy is kept, so rolling back and then reapplying leaves every row with NULL in
        /// started_on_system.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Mirrors the first AddColumn; the name and table must match exactly or MySQL rejects
            // the drop of a column that does not exist.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage");
        }

        /// <summary>
        /// Describes every entity after this migration, keyed by CLR type name as a string, so the
        /// model holds no compile-time reference to the entity classes. Each property maps a C#
        /// type to an explicit MySQL column type and a snake_case column name.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength 64 is MySQL's limit on identifier length, so any table, index or
            // key name EF Core derives is kept within 64 characters. The proxy annotations record
            // that lazy-loading proxies are enabled while change-tracking proxies are not.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alerts hold a start time, an optional end and duration, the unit and reading
            // definition they belong to, and a free-text value.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // A Guid key marked ValueGeneratedOnAdd gets a new value from EF Core when an
                    // entity is added with an empty Guid. char(36) holds the 36-character
                    // hyphenated text form of the Guid.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // An int column caps durations at 2,147,483,647 milliseconds, about 24.8 days;
                    // NULL stands for no duration stored.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // The end time is nullable while StartedOnUtc at the started_on column is
                    // required, so a row can exist with a start and no end. The Utc suffix appears
                    // only on the property names, not on the column names.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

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

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    // The alert table declares only its primary key here, with no secondary index.
                    b.HasKey("Id");

                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slices store a value with its previous value, optional anomaly values, and
            // the slice and received times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Both anomaly values are nullable doubles, so rows without an anomaly store
                    // NULL rather than zero.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType are varchar(255) here because both are columns of
                    // the composite index below, and MySQL cannot index a longtext column without
                    // a prefix length. CounterStatus keeps the same two properties as longtext,
                    // which works only because its index leaves them out.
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

                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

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

                    // Seven-column composite index in this exact order. MySQL can use it for
                    // lookups on a leftmost prefix, for example TenantId alone or TenantId plus
                    // UnitUid plus ReadingDefUid, but not for a filter on SliceOn alone. TenantId
                    // and Index are nullable, and NULL values are allowed in the index because it
                    // is not unique.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status holds one current and previous value per counter together with
            // optional reset and update times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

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

                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("reset_on");

                    // longtext is allowed here because signal_type is not part of this table's
                    // index.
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

                    // Four-column non-unique index; more than one status row can share the same
                    // TenantId, UnitUid, ReadingDefUid and Index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppages record start and optional end times, planned and priority information, and
            // the trigger. StartedOnSystemTimeUtc is the property introduced by Up.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Planned duration is nullable, while UsedPlannedDurationMilliseconds further
                    // down is a required int, so every stoppage row stores a used value even when
                    // no planned duration is set.
                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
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

                    // Maps to the started_on_system column that Up adds. It is nullable to match
                    // nullable: true in AddColumn, and rows created before the migration read back
                    // as null.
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

                    // Non-nullable int, so the column holds 0 rather than NULL when no planned
                    // time has been used. It shares the roughly 24.8-day millisecond ceiling of an
                    // int.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Index ordered IsPlanned, Priority, StartedOnUtc. It serves filters on
                    // planned status, or planned status plus priority, and can also return those
                    // rows in start-time order; a query on StartedOnUtc alone cannot use it as a
                    // prefix.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // A second non-unique index for lookups by tenant, unit and reading
                    // definition. It has the same columns as the third one on stoppage slices and
                    // work orders.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // The slice entity has the same columns as Stoppage except that it has
            // DurationMilliseconds instead of UsedPlannedDurationMilliseconds. Its two indexes
            // have the same columns in the same order as Stoppage's.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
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

                    // The slice's counterpart of the new column, also nullable and also named
                    // started_on_system, matching the first AddColumn in Up.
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

            // Work orders carry an order number, stock cycle data, an external stock id and the
            // usual start, end, unit and tenant columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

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

                    // The property name Source differs from its column name stock_source; queries
                    // in SQL must use the column name, and LINQ must use the property name.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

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

                    // HasMaxLength(255) together with varchar(255) limits the external id to 255
                    // characters. That bounded type is what lets the column join the TenantId
                    // index below, unlike the longtext string columns around it.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(255)
                        .HasColumnType("varchar(255)")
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

                    // Non-unique index on tenant and external stock id, so lookups by external id
                    // within a tenant can use it. Duplicate pairs are not rejected by this index.
                    b.HasIndex("TenantId", "StockExternalId");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The table name ends in workorder without an underscore between the two
                    // words, unlike the other snake_case table names in this model.
                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
    
    
}
