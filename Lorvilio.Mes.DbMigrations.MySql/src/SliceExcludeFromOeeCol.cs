/*
 * Adds a nullable exclude_from_oee flag, defaulting to false, to the stoppage-slice and
 * counter-slice tables of a MySQL schema, and drops it again on rollback. Up and Down mirror each
 * other: both touch the same two tables in the same order, and neither change depends on the other
 * table. BuildTargetModel describes the complete entity model as it stands once Up has run. That
 * model covers seven entities, not just the two that change, and it includes the exclude_from_oee
 * columns that CounterStatus and Stoppage already carry. EF Core runs Up or Down only under the
 * MesDbContext that the class attributes name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using Lorvilio.Mes.Data;

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// Ties this migration to MesDbContext, so EF Core lists and applies it only for that context;
    /// another context in the same assembly keeps its own migration chain.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811074300_Slice_ExcludeFromOeeCol")]
    public class SliceExcludeFromOeeCol : Migration
    {
        /// <summary>
        /// Adds the flag to both slice tables. In MySQL, adding a column that has a DEFAULT fills
        /// every existing row with that default, so slices stored before this migration read false
        /// rather than NULL; a NULL appears only where a later write sets it explicitly.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // tinyint(1) is how MySQL stores the bool. nullable: true keeps the column optional
            // even though it starts at false, which matches the bool? property declared for
            // StoppageSlice in the target model below.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage_slice",
                type: "tinyint(1)",
                nullable: true,
                defaultValue: false);

            // Same definition on the counter-slice table, matching the CounterSlice entry in the
            // target model. MySQL commits each ALTER TABLE on its own, so if this statement fails,
            // the stoppage-slice column from the first call stays in place.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_slice",
                type: "tinyint(1)",
                nullable: true,
                defaultValue: false);
        }

        /// <summary>
        /// Reverses Up by dropping the column from both tables. Any values stored in it are lost.
        /// Running Up again afterwards restores the column with false in every existing row, not
        /// the values that were there before.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage_slice");

            // Because each ALTER TABLE commits implicitly, a failure here leaves the
            // stoppage-slice column already dropped while the counter-slice column remains, so the
            // schema sits between the two states.
            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_slice");
        }

        /// <summary>
        /// Describes the whole model after Up, listing every entity, column name, column type and
        /// index, not only the changed tables. CounterStatus and Stoppage already map
        /// exclude_from_oee here even though Up leaves their tables alone, so this model expects
        /// those columns to exist before the migration runs.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Model-wide annotations. ProductVersion records the EF Core version the model was
            // built with. The Proxies entries record that lazy-loading proxies are on and that
            // change-tracking and equality-checking proxies are off. MaxIdentifierLength 64 is
            // MySQL's identifier limit, and EF Core shortens generated names, such as index names,
            // to fit within it.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alert rows hold a required start time plus an optional end time and duration. An
            // alert with only StartedOnUtc set is therefore a complete row, and its lookups go
            // through the composite index declared below.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Every entity in this model keys on a Guid Id stored as char(36), the
                    // 36-character hyphenated text form. ValueGeneratedOnAdd lets EF Core assign a
                    // new Guid on insert while the property still holds Guid.Empty.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // A nullable int of milliseconds tops out at 2,147,483,647, which is about
                    // 24.8 days. A duration longer than that does not fit this column.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // DateTimeOffset properties map to datetime(6), which keeps microseconds but
                    // stores no offset. The property name ends in Utc while the column name is
                    // ended_on, so raw SQL has to use the column name.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // INDEX is a reserved word in MySQL. EF Core quotes identifiers with
                    // backticks, so hand-written SQL against this column must quote it as well.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Purge, Sync, RemoteId and TenantId appear with the same types on all seven
                    // entities, so every table in this model exposes the same four columns under
                    // the same names.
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

                    b.HasKey("Id");

                    // MySQL can use this index only through its leftmost columns: TenantId alone,
                    // TenantId with UnitUid, or all three. A filter on UnitUid without TenantId
                    // cannot seek on it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // One of the two tables Up alters. It holds a counter reading with its previous and
            // current values, optional anomaly values, and the two timestamps received_on and
            // slice_on.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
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

                    // The double columns are MySQL's 8-byte floating point, so equality
                    // comparisons on counter values are subject to rounding. CurrentValue,
                    // PrevValue and Value are required, while AnomalyValue and AnomalyPrevValue
                    // may be null.
                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // ValueGeneratedOnAdd with HasDefaultValue(false) makes EF Core leave this
                    // column out of an INSERT while the property holds its CLR default, which is
                    // null for bool?. For example, saving a new slice with ExcludeFromOee = null
                    // stores false, while setting it to true or false sends that value. A null
                    // therefore never reaches the column through an EF Core insert.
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

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType must stay varchar(255) here because both are part
                    // of the index below, and MySQL cannot index a longtext column without a
                    // prefix length.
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

                    // Seven-column index ending in SliceOn. A lookup that fixes tenant, unit,
                    // reading definition, index, signal type and measure unit can range-scan
                    // SliceOn. Skipping any earlier column, Index for instance, stops the index
                    // from being used beyond that point.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter state rows with reset and update times. This entity already maps
            // exclude_from_oee, and Up does not touch its table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // Same default-false mapping as on the slice tables, so inserts behave alike:
                    // a null property yields false in the stored row.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    // longtext is acceptable for MeasureUnit and SignalType here only because
                    // neither column is part of this entity's index. Adding either one to the
                    // index would require varchar, as in CounterSlice.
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

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppages carry planned and test-production flags, a priority, a planned duration
            // and two start times. exclude_from_oee is already mapped here, and Up does not add it
            // to this table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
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

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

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

                    // StartedOnSystemTimeUtc maps to started_on_system and is nullable, while
                    // StartedOnUtc maps to started_on and is required. Code reading raw rows must
                    // not mix up the two columns.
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

                    // Unlike the nullable planned duration, this column is required, so every
                    // insert writes a number even when PlannedDurationMilliseconds is null. The
                    // same int ceiling of about 24.8 days applies.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Serves lookups by planning flag, then priority, with a range on start time,
                    // for example is_planned = 1 AND priority = 2 AND started_on >= some bound. A
                    // filter on priority alone cannot seek on it because is_planned leads.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // The second table Up alters. It has the same columns as Stoppage except
            // UsedPlannedDurationMilliseconds, and it adds DurationMilliseconds.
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

                    // This is the column Up adds to lorvilio_mes_stoppage_slice. The snapshot
                    // records the same nullable bool with a database default of false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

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

                    // Both indexes match the Stoppage entity column for column.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // Test-production periods per unit, each with a required bool Value, a start time, and
            // an optional end time and duration. There is no reading definition column, so the
            // index is keyed on TenantId, UnitUid and Index instead.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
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

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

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

                    b.Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // Work orders map to lorvilio_mes_workorder. The same table also holds stock-related
            // columns such as stock_source, stock_cycle and stock_external_id, alongside the
            // IsWorkOrder and IsStock flags.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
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

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) with varchar(50) keeps ExternalId indexable. A longer
                    // string is rejected or truncated by MySQL depending on its SQL mode, and
                    // StockExternalId follows the same rule.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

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

                    // The Source property maps to stock_source, so raw SQL must use the column
                    // name rather than the property name.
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

                    // Six-column index led by TenantId and then DeviceUid. A lookup by ExternalId
                    // alone cannot use it; the four columns before ExternalId have to be fixed
                    // first.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
