/*
 * Adds a nullable boolean column named is_test_prod to four tables: work orders, stoppage slices,
 * stoppages and counter slices. Up adds the columns and Down drops them again, so the schema can
 * move forward or back one step. BuildTargetModel describes the entity model that Entity Framework
 * Core should see once Up has run: six entities with their column names, PostgreSQL types, keys
 * and indexes. The four entities whose table gets the column each declare a matching IsTestProd
 * property of type bool?. Alert and CounterStatus appear unchanged, so their tables are not
 * touched by this migration.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext, and the Migration attribute
    /// supplies the ID that sets its place in the sequence. Entity Framework Core applies pending
    /// migrations in ID order and records each applied ID in its history table, so changing the ID
    /// makes an already migrated database treat this step as new.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230220095549_CounterSlice_Stoppage_StoppageSlice_TestProduction")]
    public class CounterSliceStoppageStoppageSliceTestProduction : Migration
    {
        /// <summary>
        /// Each column is added as nullable with no default value and no data update. PostgreSQL
        /// therefore fills every existing row with NULL, and the flag has three states: true, false
        /// and not set. Code reading these rows has to handle NULL as well as false, which is why
        /// the model maps each column to bool? and not bool.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The four AddColumn calls are independent of each other, so their order does not
            // matter. If any target table is missing or already has an is_test_prod column, the
            // statement fails and the migration stops.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage_slice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage",
                type: "boolean",
                nullable: true);

            // Counter slice is the last of the four tables. The same column name is used in each
            // table so that the same property name and mapping can be shared across entities.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "boolean",
                nullable: true);
        }

        /// <summary>
        /// Down drops the same four columns that Up added, which returns the schema to its state
        /// before this migration. Any values written to is_test_prod are lost on rollback. Because
        /// no index or constraint uses these columns, they can be dropped in any order.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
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

        /// <summary>
        /// The target model has to agree with the entity configuration in MesDbContext. Entity
        /// Framework Core uses it to know the expected model at this point in the sequence, so an
        /// edit that does not match the entity classes makes later schema comparisons report false
        /// differences.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 63 matches PostgreSQL's limit on identifier length. Entity
            // Framework Core shortens any longer table, column or index name it builds to fit. The
            // proxy annotations record how proxies were configured on the context when this model
            // was captured.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Identity-by-default applies to integer key columns that generate values. Every key
            // in this model is a uuid, so the setting does not change any column shown here.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Alert has no IsTestProd property and its table is not altered by Up. It appears here
            // only because the target model lists every entity in the context.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // A Guid key marked ValueGeneratedOnAdd gets its value from Entity Framework
                    // Core when the entity is added, unless the caller has already set one. The
                    // database column has no default.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // DurationMilliseconds is a 32-bit integer, so the longest duration it can
                    // hold is 2,147,483,647 ms, about 24.8 days. A longer span would overflow int
                    // before it reaches the database.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    // The property name and the column name differ here: EndedOnUtc maps to
                    // ended_on. Renaming the property does not rename the column, and renaming the
                    // column requires its own migration.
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

                    b.Property<string>("Value")
                        .HasColumnType("text")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.ToTable("lorvilio_mes_alert");
                });

            // CounterSlice is one of the four entities that gain IsTestProd in Up. Its value
            // fields use double precision, and it has a single composite index for lookups.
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

                    b.Property<string>("Hint")
                        .HasColumnType("text")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("boolean")
                        .HasColumnName("is_potential_anomaly");

                    // This property matches the column that Up adds to the counter slice table. It
                    // is nullable to match rows that existed before the column did.
                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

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

                    // Value, CurrentValue and PrevValue are non-nullable doubles, so each row must
                    // carry numbers for them. The anomaly fields above are nullable and may be
                    // empty.
                    b.Property<double>("Value")
                        .HasColumnType("double precision")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The index is not unique, so duplicate key combinations are allowed. Its
                    // column order matters: it can serve a query that fixes TenantId, UnitUid and
                    // ReadingDefUid and then filters on later columns in order. A query that
                    // filters only on SliceOn cannot seek on it, because every column before
                    // SliceOn would have to be fixed first.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus is not changed by this migration and has no IsTestProd property.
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

                    // This index uses the first four columns of the counter slice index and leaves
                    // out signal type, measure unit and time. Index is a nullable column, so rows
                    // with a NULL index still go into it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppage gains IsTestProd in Up. It has two separate non-unique indexes, so it can
            // be searched by planning and priority or by tenant, unit and reading.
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

                    // There are two start times: StartedOnSystemTimeUtc in started_on_system,
                    // which may be empty, and StartedOnUtc in started_on, which is required.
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

                    // UsedPlannedDurationMilliseconds is a non-nullable int, so a row that does
                    // not set it stores 0. PlannedDurationMilliseconds above is nullable and may
                    // be empty.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // The leading columns IsPlanned and Priority let this index narrow rows by
                    // whether a stoppage is planned and by its priority before ordering them by
                    // start time.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // This index starts with TenantId, so it helps only queries that fix the
                    // tenant first, including queries where the tenant is NULL.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice has the same columns and indexes as Stoppage, except that it adds
            // DurationMilliseconds and has no UsedPlannedDurationMilliseconds. A change to one of
            // these two entities's shared columns usually needs the same change in the other.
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

                    // This property matches the column that Up adds to the stoppage slice table.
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

            // WorkOrder gains IsTestProd in Up. It also holds stock fields, such as source, cycle
            // and cycle types, next to its order fields.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

                    // DeviceUid has a database default and is marked ValueGeneratedOnAdd. When an
                    // insert leaves the property at its CLR default, Entity Framework Core leaves
                    // the column out and the database fills it in.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnType("uuid")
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

                    // ExternalId is limited to 50 characters, both in the model and in the column
                    // type. PostgreSQL rejects any insert or update with a longer value.
                    // StockExternalId below has the same limit.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)")
                        .HasColumnName("external_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("boolean")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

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

                    // The property Source maps to the column stock_source, so a search by property
                    // name will not find the column.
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

                    // This six-column index includes DeviceUid and both external IDs after the
                    // tenant. It is not unique, so repeated external IDs for the same tenant,
                    // device, unit and reading are allowed.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // The table name matches the table of the first AddColumn in Up.
                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
