/*
 * Moves the test-production flag out of the work order and counter slice tables and into a table
 * of its own in the PostgreSQL schema. Up drops both is_test_prod columns and then creates
 * lorvilio_mes_test_prod with a uuid primary key. Down reverses this: it drops that table and
 * re-adds both columns as nullable booleans. Values are carried across in neither direction, so
 * running Up discards the old flags and running Down discards every test-production row.
 * BuildTargetModel describes the full entity model as it stands once Up has run, and EF Core reads
 * it as the model state that belongs to this migration.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MesDbContext))]
    [Migration("20230220115545_TestProduction_Create_Table")]
    public class TestProductionCreateTable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column deletes every stored is_test_prod value in
            // lorvilio_mes_workorder, and nothing in Up copies those values into the new table, so
            // they are gone once this step has run.
            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder");

            // Same removal for the counter slice table. The model below still maps IsTestProd on
            // Stoppage and StoppageSlice, so the stoppage tables keep their is_test_prod columns.
            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice");

            // This column set matches the TestProduction entity in BuildTargetModel column for
            // column. id is given no database default, so each key has to come from the
            // application side. Like Alert, the table gets no secondary index.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_test_prod",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    started_on = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    index = table.Column<int>(type: "integer", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    sync = table.Column<bool>(type: "boolean", nullable: false),
                    value = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key covers id alone, so inserting a second row with an existing
                    // Guid fails with a unique violation.
                    table.PrimaryKey("PK_lorvilio_mes_test_prod", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table first mirrors the last step of Up. Every test-production row is
            // lost here and is not written back into the restored columns.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_test_prod");

            // The column is re-added as nullable, so every existing work order row gets NULL
            // rather than the flag it held before Up ran.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "boolean",
                nullable: true);

            // Same restoration for counter slices. Rows written while the column was absent also
            // come back with NULL.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "boolean",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These annotations record the options the model was built with: proxies are used for
            // lazy loading but not for change tracking or equality checks. The limit of 63 matches
            // PostgreSQL's identifier limit in bytes, so names that EF Core derives, such as key
            // and index names, are shortened to fit.
            modelBuilder.HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Integer key columns would become identity-by-default columns. Every entity key in
            // this model is a Guid, though, so no column below is affected.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Alert shares the tenant, unit and reading-definition identifiers and the purge, sync
            // and remote_id columns used by the other entities. Its Value is text, whereas
            // CounterSlice stores a double and TestProduction a boolean under the same column
            // name.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                // With a Guid key marked ValueGeneratedOnAdd, EF Core supplies a new Guid on
                // insert whenever the property is still unset.
                b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uuid")
                .HasColumnName("id");

                // An int of milliseconds tops out at 2,147,483,647, about 24.8 days, so a longer
                // span cannot be stored in this column.
                b.Property<int?>("DurationMilliseconds")
                .HasColumnType("integer")
                .HasColumnName("duration_milliseconds");

                // The property name ends in Utc but the column is ended_on. PostgreSQL's timestamp
                // with time zone stores an instant and does not keep the offset the DateTimeOffset
                // carried.
                b.Property<DateTimeOffset?>("EndedOnUtc")
                .HasColumnType("timestamp with time zone")
                .HasColumnName("ended_on");

                b.Property<int?>("Index")
                .HasColumnType("integer")
                .HasColumnName("index");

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

                // Value is free text here, with no length limit on the column.
                b.Property<string>("Value")
                .HasColumnType("text")
                .HasColumnName("value");

                b.HasKey("Id");

                b.ToTable("lorvilio_mes_alert");
                });

            // Counter slices hold the value, the previous value and the current value as required
            // doubles, plus optional anomaly data, for one unit, reading definition, index, signal
            // type and unit of measure at one SliceOn instant.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uuid")
                .HasColumnName("id");

                // Both anomaly columns are nullable, unlike the required Value and PrevValue, so a
                // row without an anomaly stores NULL in them and not zero.
                b.Property<double?>("AnomalyPrevValue")
                .HasColumnType("double precision")
                .HasColumnName("anomaly_prev_value");

                b.Property<double?>("AnomalyValue")
                .HasColumnType("double precision")
                .HasColumnName("anomaly_value");

                b.Property<double>("CurrentValue")
                .HasColumnType("double precision")
                .HasColumnName("current_value");

                b.Property<string>("Hint")
                .HasColumnType("text")
                .HasColumnName("hint");

                b.Property<int?>("Index")
                .HasColumnType("integer")
                .HasColumnName("index");

                b.Property<bool?>("IsPotentialAnomaly")
                .HasColumnType("boolean")
                .HasColumnName("is_potential_anomaly");

                b.Property<bool?>("IsUnitOn")
                .HasColumnType("boolean")
                .HasColumnName("is_unit_on");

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

                // ReceivedOn and SliceOn are two separate required instants. Only SliceOn takes
                // part in the index below.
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

                // A non-unique composite index. PostgreSQL can use it when a query filters on a
                // leading run of its columns, for example TenantId with UnitUid, but not when it
                // filters on SliceOn alone.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status keeps a single running position per key: current and previous values,
            // a pulse flag, and optional reset and update times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uuid")
                .HasColumnName("id");

                b.Property<double>("CurrentValue")
                .HasColumnType("double precision")
                .HasColumnName("current_value");

                b.Property<int?>("Index")
                .HasColumnType("integer")
                .HasColumnName("index");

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

                // Both ResetOn and UpdatedOn may be NULL, for example when a counter has never
                // been reset.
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

                // Unlike the slice index, this four-column index has no time column, since lookups
                // go by tenant, unit, reading definition and index.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppage rows carry planning data (IsPlanned, Priority, planned and used durations)
            // along with the start and end instants.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uuid")
                .HasColumnName("id");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                .HasColumnType("timestamp with time zone")
                .HasColumnName("ended_on");

                b.Property<bool>("IsPlanned")
                .HasColumnType("boolean")
                .HasColumnName("is_planned");

                // IsTestProd stays on stoppages. Up drops is_test_prod only from the work order
                // and counter slice tables, and this mapping keeps the model in agreement with the
                // stoppage table.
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

                // StartedOnSystemTimeUtc maps to started_on_system. It is separate from the
                // required started_on and may be NULL.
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

                // This is a required int, unlike the nullable PlannedDurationMilliseconds, so
                // every row stores a number here. The same limit of about 24.8 days applies.
                b.Property<int>("UsedPlannedDurationMilliseconds")
                .HasColumnType("integer")
                .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // These are two separate non-unique indexes: one leads with IsPlanned, Priority
                // and StartedOnUtc for ordering by plan and priority, the other covers tenant,
                // unit and reading definition.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice has the same columns as Stoppage, except that it has a nullable
            // DurationMilliseconds in place of UsedPlannedDurationMilliseconds. It repeats both of
            // the Stoppage indexes.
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

                b.Property<bool>("IsPlanned")
                .HasColumnType("boolean")
                .HasColumnName("is_planned");

                // The test-production flag is also kept on stoppage slices, for the same reason as
                // on Stoppage.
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

                b.HasKey("Id");

                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // This entity has to stay in step with the CreateTable call in Up: the same table name
            // and the same eleven columns, with matching types and nullability. Changing one
            // without the other leaves the recorded model out of step with the table that this
            // migration builds.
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

                // Index is nullable here, as it is in the other entities that have it.
                b.Property<int?>("Index")
                .HasColumnType("integer")
                .HasColumnName("index");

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

                // Value is a required boolean. Unlike Alert and the slice entities, TestProduction
                // has no ReadingDefUid column.
                b.Property<bool>("Value")
                .HasColumnType("boolean")
                .HasColumnName("value");

                b.HasKey("Id");

                // Maps to lorvilio_mes_test_prod, the table that Up creates.
                b.ToTable("lorvilio_mes_test_prod");
                });

            // WorkOrder no longer has an IsTestProd property, matching the column that Up drops
            // from lorvilio_mes_workorder.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uuid")
                .HasColumnName("id");

                b.Property<string>("Description")
                .HasColumnType("text")
                .HasColumnName("description");

                // HasDefaultValue gives device_uid a database default. DeviceUid is also the
                // second column of the work order index below.
                b.Property<Guid>("DeviceUid")
                .ValueGeneratedOnAdd()
                .HasColumnType("uuid")
                .HasColumnName("device_uid")
                .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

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

                // Length is capped at 50 both in the model and in the varchar(50) column type, so
                // PostgreSQL rejects a longer external_id on insert or update.
                b.Property<string>("ExternalId")
                .HasMaxLength(50)
                .HasColumnType("character varying(50)")
                .HasColumnName("external_id");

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

                // The property Source maps to stock_source, so a search by column name has to use
                // the stock_ prefix.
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

                // Same 50-character cap as ExternalId, enforced by the column type.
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

                // A six-column non-unique index that leads with TenantId and DeviceUid. ExternalId
                // and StockExternalId come last, so a lookup by external id alone cannot use this
                // index's leading columns.
                b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                b.ToTable("lorvilio_mes_workorder");
                });
        }
    }
}
