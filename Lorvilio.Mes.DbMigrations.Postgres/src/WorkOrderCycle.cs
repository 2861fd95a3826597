/*
 * Adds four nullable stock columns to the work order table, plus a composite index over the tenant
 * and the new external identifier, and removes them again on rollback. Up applies the schema
 * change and Down undoes it in reverse order. BuildTargetModel describes the whole entity model as
 * it stands once Up has run. EF Core finds the class through its two attributes and calls Up or
 * Down while moving a database between migrations. The work order block at the end must agree with
 * the Up steps column for column, repeating each name, type, length and nullability that Up adds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// DbContext ties this migration to MesDbContext, so only that context applies it. The
    /// Migration attribute gives the identifier EF Core records in the table of applied migrations
    /// and sorts migrations by. Changing that string makes an already migrated database see this
    /// migration as pending and try to add the columns a second time.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230124111100_WorkOrder_Cycle")]
    public class WorkOrderCycle : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every added column is nullable, so rows already in lorvilio_mes_workorder take NULL
            // and need no default or backfill. A NOT NULL column without a default would make
            // PostgreSQL reject this step on a non-empty table. stock_cycle is double precision,
            // matching the nullable double StockCycle declared in the target model.
            migrationBuilder.AddColumn<double>(
                name: "stock_cycle",
                table: "lorvilio_mes_workorder",
                type: "double precision",
                nullable: true);

            // stock_cycle_type is unbounded text, so the schema puts no limit on which strings or
            // how long a string it holds.
            migrationBuilder.AddColumn<string>(
                name: "stock_cycle_type",
                table: "lorvilio_mes_workorder",
                type: "text",
                nullable: true);

            // Of the four columns, only this one has a length cap. With character varying(255),
            // PostgreSQL raises an error on a longer value rather than cutting it. maxLength 255
            // keeps EF Core's own column metadata in step with that type.
            migrationBuilder.AddColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "character varying(255)",
                maxLength: 255,
                nullable: true);

            // The column is named stock_source, but the target model maps it to the property
            // Source, not StockSource, so code and SQL refer to it by different names.
            migrationBuilder.AddColumn<string>(
                name: "stock_source",
                table: "lorvilio_mes_workorder",
                type: "text",
                nullable: true);

            // The index is created after the columns because it references stock_external_id,
            // which must already exist. It is not unique, so two work orders of one tenant may
            // share an external identifier. Because tenant_id leads, a search by tenant, or by
            // tenant and external id together, can use the index, but a search by external id
            // alone cannot seek on it. The name is 53 characters, under the 63 limit set below, so
            // PostgreSQL keeps it whole.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "stock_external_id" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the index first and then the columns, the reverse of Up. Each call
            // repeats the exact table and object names Up used, so renaming anything in Up without
            // the same change here makes rollback fail on an object that does not exist.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder");

            // Dropping these columns deletes any stock values written into them since Up ran, so
            // rolling back loses that data and running Up again brings the columns back empty.
            migrationBuilder.DropColumn(
                name: "stock_cycle",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_cycle_type",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_source",
                table: "lorvilio_mes_workorder");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Integer keys would become identity columns generated by default, which still accept
            // explicit values. Every key in this model is a uuid, so no column here takes that
            // form.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // In this model Alert has only its primary key and no secondary index, unlike the
            // other entities, so a filter on tenant, unit or reading definition gets no index
            // support.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // The uuid key is marked ValueGeneratedOnAdd, so EF Core supplies a value when
                    // an entity is added without one. Every entity below repeats this pattern.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("duration_milliseconds");

                    // EndedOnUtc maps to ended_on, and StartedOnUtc likewise to started_on. The
                    // column type stores a single instant, so the offset of a written
                    // DateTimeOffset is not kept and values read back carry no trace of it.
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

                    // ReadingDefUid and UnitUid are non-nullable while TenantId is nullable. A row
                    // therefore always names a unit and a reading definition but may name no
                    // tenant, and that pattern repeats in every entity here.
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

            // CounterSlice keeps Value, CurrentValue and PrevValue as non-nullable double
            // precision. An unset value is therefore stored as 0 rather than NULL, while the two
            // anomaly values and the potential-anomaly flag may stay null.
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

                    b.Property<double>("Value")
                        .HasColumnType("double precision")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The seven index columns are searched left to right. A lookup by tenant, unit
                    // and reading definition seeks on the first three. A range on SliceOn can only
                    // seek when Index, SignalType and MeasureUnit are fixed as well; otherwise the
                    // range is checked row by row inside the matched prefix.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // CounterStatus uses ResetOn and UpdatedOn where CounterSlice has SliceOn, and it adds
            // IsPulse.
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

                    b.Property<DateTimeOffset>("ResetOn")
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

                    b.Property<DateTimeOffset>("UpdatedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index is not unique, so the schema itself allows more than one status
                    // row for the same tenant, unit, reading definition and index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Stoppage and StoppageSlice below carry the same index pair, one ordered by planned
            // flag, priority and start time and one by tenant, unit and reading definition.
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

                    // The millisecond columns are PostgreSQL integer, a 32-bit type whose maximum,
                    // 2,147,483,647 ms, is about 24.8 days. A longer duration cannot be stored in
                    // them.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("integer")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // IsPlanned leads, so a query fixing the planned flag and a priority can seek
                    // and then read StartedOnUtc in order. Without the flag, this index cannot be
                    // searched by priority or start time.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // StoppageSlice has the same columns as Stoppage, except that it carries
            // DurationMilliseconds instead of UsedPlannedDurationMilliseconds.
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

                    // Same pair of indexes as on Stoppage, with the same left-to-right column
                    // order.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // WorkOrder is the only entity whose columns Up changes. Its block must keep matching
            // the Up calls, or the next model comparison will see differences and propose a
            // further migration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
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

                    // IsStock and IsWorkOrder are separate non-nullable booleans, so nothing in
                    // the schema stops both being true or both false on one row.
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

                    // Source is the property for the stock_source column added by Up, declared as
                    // text with no length limit.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    // StockCycle and StockCycleType mirror the first two Up calls. Their nullable
                    // CLR types, double? and string, line up with nullable: true there.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("double precision")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("text")
                        .HasColumnName("stock_cycle_type");

                    // HasMaxLength(255) together with character varying(255) matches maxLength and
                    // type in Up. Changing either side alone leaves model and database out of
                    // step.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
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

                    // EF Core derives this index's name from the table and column names, giving
                    // the same IX_lorvilio_mes_workorder_tenant_id_stock_external_id string that
                    // Up creates and Down drops.
                    b.HasIndex("TenantId", "StockExternalId");

                    // This tenant, unit and reading definition index already existed and is left
                    // unchanged by this migration.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // This table name is the table argument of every Up and Down call, so renaming
                    // the table means changing all of them together.
                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
