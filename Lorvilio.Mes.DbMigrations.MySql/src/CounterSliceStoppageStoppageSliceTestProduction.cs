/*
 * Adds a nullable is_test_prod flag to four MySQL tables: work orders, stoppages, stoppage slices
 * and counter slices. It also records the full entity model as it stands once that column exists.
 * Entity Framework Core's migration runner calls Up to apply the change and Down to undo it.
 * BuildTargetModel describes the resulting schema, and the tooling compares it with later model
 * changes. The Up and Down column lists must mirror each other, and each is_test_prod property in
 * the target model must match what Up creates, or the next model comparison would detect a
 * spurious difference.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// DbContext binds this migration to MesDbContext, so only that context's migration set picks
    /// it up. The Migration id is the key the runner sorts migrations by and records in its history
    /// table once Up succeeds. Renaming the id makes an already-applied database treat the
    /// migration as new.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230220095559_CounterSlice_Stoppage_StoppageSlice_TestProduction")]
    public class CounterSliceStoppageStoppageSliceTestProduction : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // nullable: true lets MySQL add the column to tables that already hold rows without a
            // default value; existing rows simply get NULL. The bool type with tinyint(1) matches
            // how the provider maps booleans elsewhere in this model, such as purge and sync.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "tinyint(1)",
                nullable: true);

            // Same flag on the stoppage slice table, with identical type and nullability so
            // queries can treat the column the same way across tables.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage_slice",
                type: "tinyint(1)",
                nullable: true);

            // Stoppage rows get the flag with the same definition as their slice table above.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage",
                type: "tinyint(1)",
                nullable: true);

            // Counter slices are the fourth table to get the flag. The alert and counter status
            // tables are left unchanged, and their entries in the target model below have no
            // IsTestProd property.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "tinyint(1)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes exactly the four columns Up added and nothing else, so running Up then
            // Down returns the schema to its prior shape. Any values written to is_test_prod are
            // lost when the columns are dropped.
            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The annotations record model-wide settings that must travel with the snapshot.
            // MaxIdentifierLength 64 is MySQL's identifier limit, which EF uses when it shortens
            // generated index and key names. The proxy settings record that lazy loading proxies
            // are on and change-tracking proxies are off.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Entities are named by string rather than by CLR type, so this snapshot keeps
            // describing the schema even if the entity classes are renamed or removed later. Alert
            // has no is_test_prod column; this migration leaves it untouched.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key means EF supplies a new Guid when an
                    // entity is added without one. char(36) stores it in its 36-character text
                    // form rather than as binary.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // The property name ends in Utc but the column is ended_on; queries written in
                    // raw SQL must use the column names, not the property names. datetime(6) keeps
                    // microsecond precision, and the column itself holds no offset.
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

                    // ReadingDefUid and UnitUid are non-nullable Guids here and in every entity
                    // below. TenantId is nullable throughout, so rows may exist without a tenant.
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

                    // longtext has no length limit, which is also why this column cannot appear in
                    // an ordinary index.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.ToTable("lorvilio_mes_alert");
                });

            // This CounterSlice definition must agree with the table after Up has run. Its
            // IsTestProd entry below is what makes the snapshot match the column just added.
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

                    // bool? with tinyint(1) mirrors the AddColumn call for
                    // lorvilio_mes_counter_slice exactly. A mismatch in type or nullability here
                    // would show up as a pending change in the next migration.
                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType use varchar(255) instead of longtext because both
                    // are part of the composite index on this table. MySQL cannot index an
                    // unbounded text column without a prefix length.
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

                    // Seven-column composite index. MySQL can use it for filters that start from
                    // the leftmost columns. For example, a filter on tenant, unit and reading
                    // definition benefits, while a filter on SliceOn alone does not.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus receives no is_test_prod column in this migration. Its definition is
            // carried along unchanged so the snapshot stays complete.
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

                    // Unlike CounterSlice, MeasureUnit and SignalType here are longtext. Neither
                    // is part of this table's index, so no length bound is needed.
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

                    // The index stops at Index and includes neither signal type nor measure unit.
                    // That keeps every indexed column a fixed-size Guid or int.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppage gains IsTestProd in this migration. Its other columns are recorded as
            // already present.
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

                    // Matches the AddColumn for lorvilio_mes_stoppage: nullable, tinyint(1),
                    // column is_test_prod.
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

                    // StartedOnSystemTimeUtc maps to started_on_system and is nullable.
                    // StartedOnUtc maps to started_on and is required, so a stoppage always has
                    // the second timestamp but not necessarily the first.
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

                    // UsedPlannedDurationMilliseconds is a non-nullable int, while
                    // PlannedDurationMilliseconds above is nullable. A planned duration can be
                    // absent, but the used amount always has a value, and int caps it at about
                    // 24.8 days in milliseconds.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Two separate indexes serve two lookup paths: one ordered by planned flag,
                    // priority and start time, the other keyed by tenant, unit and reading
                    // definition. Both column lists are repeated on the stoppage slice table.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice shares Stoppage's columns and both indexes. It adds
            // DurationMilliseconds and lacks UsedPlannedDurationMilliseconds, so code copying
            // values between the two must handle those differences.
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

                    // Matches the AddColumn for lorvilio_mes_stoppage_slice, so the snapshot and
                    // the live table agree after Up.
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

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // WorkOrder is the fourth entity that gains IsTestProd. It has the widest index of the
            // six tables.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    // DeviceUid is a non-nullable Guid that combines ValueGeneratedOnAdd with a
                    // database default. It is the second column of the composite index below, so
                    // lookups by tenant and device can use that index.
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

                    // HasMaxLength(50) and varchar(50) keep ExternalId short enough to sit in the
                    // composite index. Changing it to longtext would require dropping it from that
                    // index.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_stock");

                    // Matches the AddColumn for lorvilio_mes_workorder and is nullable, so
                    // existing work orders read as null rather than false.
                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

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

                    // The property is Source but the column is stock_source; the names differ and
                    // both must be kept in step with the entity mapping.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    // The stock cycle columns are all nullable. They presumably hold data only
                    // when IsStock is set, though nothing in this mapping enforces that.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("double")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_type");

                    // StockExternalId has the same 50-character bound as ExternalId because it is
                    // the last column of the composite index.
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

                    // Six-column index starting with tenant and device. Queries filtering on
                    // ExternalId or StockExternalId without the leading columns cannot use it.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // Table names here must match those used by the AddColumn and DropColumn calls
                    // above, or the snapshot would describe a table the migration never changed.
                    b.ToTable("lorvilio_mes_workorder");
                });
        }
    }
}
