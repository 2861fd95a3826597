/*
 * Adds a nullable boolean exclude_from_oee column to two SQLite tables, lorvilio_mes_stoppage and
 * lorvilio_mes_counter_status, and drops both columns again when the migration is rolled back. EF
 * Core runs Up when a database is migrated forward past this migration and Down when it is rolled
 * back below it, so the two methods must mirror each other for a round trip to leave the schema as
 * it was. BuildTargetModel describes the whole model of seven entities as it stands once Up has
 * run, and it must agree with what Up actually does to the tables. No data is copied or
 * transformed: rows that already exist simply hold NULL in the new columns.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext, and the Migration attribute
    /// supplies its ID. EF Core sorts migrations by this ID and writes it to the migrations history
    /// table once Up succeeds. Changing the ID would make an already migrated database see this
    /// migration as pending, and the rerun of Up would then fail because the columns already exist.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811064809_AddExcludeFromOeeCol")]
    public class AddExcludeFromOeeCol : Migration
    {
        /// <summary>
        /// Adds the same column to both tables. The column is nullable and has no default, so
        /// SQLite can add it without touching existing rows. Every stoppage and counter status row
        /// written before this migration reads back as null rather than false, which the bool?
        /// properties in BuildTargetModel can represent.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The SQLite provider stores bool as INTEGER holding 0 or 1, which is why the column
            // type here is INTEGER. The name, table and nullability must match the ExcludeFromOee
            // entry under Stoppage in BuildTargetModel, or the model and the real schema disagree.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage",
                type: "INTEGER",
                nullable: true);

            // Same column on lorvilio_mes_counter_status. Each AddColumn touches a different
            // table, so neither call depends on the other having run first.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_status",
                type: "INTEGER",
                nullable: true);
        }

        /// <summary>
        /// Undoes Up by dropping both columns. Any exclusion flags stored in them are lost, and
        /// running Up again afterwards brings the columns back with null in every row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops in the same table order as Up adds; since each drop touches its own table,
            // this order carries no dependency.
            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage");

            // Without this second drop, a rollback would leave exclude_from_oee on
            // lorvilio_mes_counter_status, and the next forward run of Up would fail when it tries
            // to add a column that already exists.
            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_status");
        }

        /// <summary>
        /// Builds the model this migration leaves behind. It names entities by string and gives
        /// every column type explicitly, so it does not depend on the entity classes as they
        /// currently are. Only the two ExcludeFromOee properties differ from a model without this
        /// migration; a change to them here without the matching change in Up, or the other way
        /// round, leaves model and database out of step.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // These model-level annotations record the proxy settings in use, with lazy-loading
            // proxies on and change-tracking proxies off, along with the EF Core product version
            // that produced this model.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Alert gains no column here; it is listed because the target model covers every
            // entity. Every entity in this model carries the same bookkeeping columns: a Guid id
            // key plus tenant_id, unit_uid, remote_id and the sync and purge flags.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key lets EF Core create the id on the client
                    // when an entity is added without one being set. Like every Guid column under
                    // the SQLite provider, it is stored as TEXT.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    // DateTimeOffset values are stored as TEXT. The property names end in Utc, but
                    // the columns are ended_on and started_on, so raw SQL has to use the column
                    // names given here.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    // reading_def_uid is a required Guid while tenant_id is nullable, so an alert
                    // row can exist without a tenant but never without a reading_def_uid.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // This composite index leads with tenant_id, so it helps most when a filter
                    // includes tenant_id, then unit_uid, then reading_def_uid in that order; a
                    // filter on unit_uid alone cannot use its leading column.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // CounterSlice gains no column here, so exclude_from_oee exists on
            // lorvilio_mes_counter_status but not on lorvilio_mes_counter_slice.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // The two anomaly values are nullable REAL and may stay NULL. By contrast,
                    // value, current_value and prev_value are non-nullable double and must always
                    // be stored.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    b.Property<string>("Hint")
                        .HasColumnType("TEXT")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    // received_on and slice_on are required timestamps stored as TEXT, and unlike
                    // the started_on and ended_on columns, their property names carry no Utc
                    // suffix.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("TEXT")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("REAL")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Column order matters for this seven-column index. It serves a query that
                    // matches tenant_id, unit_uid, reading_def_uid, index, signal_type and
                    // measure_unit by equality and then ranges over slice_on. A query that leaves
                    // out one of the leading columns can use only the part of the index before the
                    // gap.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus holds the second new column. Its properties after the key appear in
            // alphabetical order, which is why ExcludeFromOee sits between CurrentValue and Index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // New in this migration. It is nullable, matching the AddColumn call in Up for
                    // lorvilio_mes_counter_status.
                    b.Property<bool?>("ExcludeFromOee")
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_pulse");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    // reset_on and updated_on are nullable timestamps, unlike the required
                    // received_on and slice_on of CounterSlice.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index stops at index and has no signal_type or measure_unit, unlike the
                    // counter slice index. A lookup that fixes tenant_id, unit_uid,
                    // reading_def_uid and index can use all four of its columns.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppage holds the first new column; none of its other columns or indexes change in
            // this migration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    // New in this migration. It is nullable, matching the AddColumn call in Up for
                    // lorvilio_mes_stoppage. StoppageSlice below has no such column, so the flag
                    // stays on the stoppage row.
                    b.Property<bool?>("ExcludeFromOee")
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("INTEGER")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    // started_on_system is a second, nullable start time next to the required
                    // started_on. Only started_on takes part in an index, as the last column of
                    // the is_planned and priority index below.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("TEXT")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    // This required int exists on Stoppage only, while
                    // planned_duration_milliseconds is nullable. An int holds at most
                    // 2,147,483,647 milliseconds, which is about 24.8 days.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // A query can pick stoppages by is_planned and priority through this index and
                    // then scan them in started_on order. StoppageSlice defines the same pair of
                    // indexes as Stoppage.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // lorvilio_mes_stoppage and lorvilio_mes_counter_status are the tables that Up
                    // and Down change. The table names here must match those calls for this model
                    // to describe the real schema.
                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice shares most columns with Stoppage but gains none here. It lacks
            // exclude_from_oee and used_planned_duration_milliseconds and adds
            // duration_milliseconds, so the two tables are not column-for-column copies.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // duration_milliseconds is a nullable int. Like the other millisecond columns,
                    // it tops out at 2,147,483,647 ms, about 24.8 days.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("INTEGER")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("TEXT")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // TestProduction has no reading_def_uid column, so its index uses tenant_id, unit_uid
            // and index instead.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    // Here value is a required bool stored as INTEGER, unlike the TEXT value of
                    // Alert and the REAL value of CounterSlice.
                    b.Property<bool>("Value")
                        .HasColumnType("INTEGER")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // WorkOrder is the only entity here with a database default value and with length
            // limits, and this migration touches neither.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // DeviceUid pairs ValueGeneratedOnAdd with a database default. When the
                    // property still holds the CLR default at insert, EF Core leaves the column
                    // out of the INSERT and SQLite supplies the default shown. Any other value set
                    // on the entity is written as given.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_name");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) is recorded in the model, but the column type stays plain
                    // TEXT, and SQLite does not check lengths on a TEXT column. The limit
                    // therefore lives in the model only.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("TEXT")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    // The property Source maps to the column stock_source, so the property name
                    // and the column name differ; raw SQL must use stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("REAL")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_type");

                    // stock_external_id carries the same 50-character model limit as external_id,
                    // with the same plain TEXT column underneath.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This six-column index leads with tenant_id and device_uid. Lookups by
                    // external_id or stock_external_id benefit from it only when the columns
                    // before them in the list are also matched.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // The table name closes the last entity of the model. No column of
                    // lorvilio_mes_workorder is changed by Up or Down.
                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
