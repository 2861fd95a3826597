/*
 * Adds a nullable started_on_system column to the lorvilio_mes_stoppage and
 * lorvilio_mes_stoppage_slice SQLite tables, and Down removes both columns again. The two
 * attributes tie the migration to MesDbContext and give it the ID that EF Core uses to order it
 * among the other migrations. Up and Down touch only these two columns. BuildTargetModel does not
 * change the database; it describes the whole entity model as it stands once Up has run. Its
 * Stoppage and StoppageSlice entries must therefore agree with what Up creates.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute decides which context's migration set picks this class up. EF Core
    /// sorts migrations by the ID string in the Migration attribute, so the leading digits fix when
    /// this one runs relative to the others.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230126102045_Stoppage_Slice_StarteOn_SystemTime")]
    public class StoppageSliceStarteOnSystemTime: Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing stoppage slice rows simply hold NULL after the
            // upgrade and no default value is needed. SQLite only allows a NOT NULL column to be
            // added if it also has a default. The SQLite provider stores DateTimeOffset as TEXT,
            // which is why the type is given as TEXT rather than a date type.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice",
                type: "TEXT",
                nullable: true);

            // The stoppage table gets the same column name with the same nullability. This matches
            // the StartedOnSystemTimeUtc mapping, which is identical in the Stoppage and
            // StoppageSlice entities below.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any started_on_system values written since Up ran. On
            // SQLite, EF Core may carry out a column drop by rebuilding the table rather than with
            // a plain ALTER TABLE.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice");

            // The two drops are independent of each other, so their order does not matter. No
            // index in the target model uses started_on_system, so nothing else has to be removed
            // first.
            migrationBuilder.DropColumn(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
        // These model-level annotations record the EF Core version that produced the model. They
        // also record that lazy-loading proxies are on while change-tracking proxies and proxy
        // equality checks are off.
        modelBuilder
            .HasAnnotation("ProductVersion", "7.0.0")
            .HasAnnotation("Proxies:ChangeTracking", false)
            .HasAnnotation("Proxies:CheckEquality", false)
            .HasAnnotation("Proxies:LazyLoading", true);

        // Entities are referenced by their type name as a string, so this model snapshot keeps
        // describing the schema at this point even if the entity classes change later.
        modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
            {
                // The Guid key is generated when a row is added, with EF Core creating the value
                // on the client if the entity's Id is unset. It is stored as TEXT, like every Guid
                // column in this model.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                // A nullable int of milliseconds tops out at 2,147,483,647, roughly 24.8 days. Any
                // duration longer than that cannot be held in this column.
                b.Property<int?>("DurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("duration_milliseconds");

                // The property name and the column name differ here, EndedOnUtc against ended_on.
                // Queries written in SQL must use the column name. Nullable means a row can exist
                // without an end time.
                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("ended_on");

                b.Property<int?>("Index")
                    .HasColumnType("INTEGER")
                    .HasColumnName("index");

                // SQLite has no boolean type, so bool and bool? properties map to INTEGER columns
                // holding 0 or 1, with NULL allowed only for the nullable ones.
                b.Property<bool>("IsArray")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_array");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                b.Property<bool>("Purge")
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                // Unlike ended_on, started_on is required, so every alert row carries a start
                // time.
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

                // Only the Guid Id is the key. No other index is declared for alerts, so lookups
                // by tenant or unit scan the table.
                b.HasKey("Id");

                b.ToTable("lorvilio_mes_alert");
            });

        // CounterSlice rows carry both a current and a previous value, plus optional anomaly
        // values, all as REAL.
        modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                // The anomaly fields are nullable doubles stored as REAL, so a slice that is not
                // flagged leaves them NULL rather than zero.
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

                // This composite index serves queries that filter on a leading run of its columns,
                // starting with TenantId. For example, TenantId plus UnitUid can use it, but a
                // filter on SliceOn alone cannot. It is not unique, so duplicate combinations are
                // allowed.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice");
            });

        // CounterStatus shares many fields with CounterSlice. It adds IsPulse, ResetOn and
        // UpdatedOn and has no slice time.
        modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<double>("CurrentValue")
                    .HasColumnType("REAL")
                    .HasColumnName("current_value");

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

                // The non-unique index leads with TenantId, UnitUid, ReadingDefUid and Index, in
                // that order, so it helps lookups that supply those keys from the left.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status");
            });

        // Stoppage is one of the two entities that Up changes. Its entry here must match the
        // columns Up creates, or the next generated migration would try to alter them again.
        modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<DateTimeOffset?>("EndedOnUtc")
                    .HasColumnType("TEXT")
                    .HasColumnName("ended_on");

                b.Property<bool>("IsPlanned")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_planned");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                // The planned duration is a nullable int of milliseconds, so the same limit of
                // about 24.8 days applies.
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

                // StartedOnSystemTimeUtc maps to the started_on_system column added in Up. It is
                // nullable on both sides, so rows written before this migration stay valid.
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

                // UsedPlannedDurationMilliseconds is a non-nullable int, unlike
                // PlannedDurationMilliseconds, so every stoppage row stores a value even when no
                // planned duration is set.
                b.Property<int>("UsedPlannedDurationMilliseconds")
                    .HasColumnType("INTEGER")
                    .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // Two separate non-unique indexes are declared. This one leads with IsPlanned and
                // Priority and then StartedOnUtc, while the next leads with the tenant, unit and
                // reading keys.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage");
            });

        // StoppageSlice mirrors Stoppage column for column. It adds DurationMilliseconds and drops
        // UsedPlannedDurationMilliseconds, and it declares the same two indexes.
        modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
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

                b.Property<bool>("IsPlanned")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_planned");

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

                // This is the second place the new started_on_system column appears. It has the
                // same property name and nullability as in Stoppage, matching the second AddColumn
                // call in Up.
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

        // WorkOrder rows cover both work orders and stock entries, told apart by the IsWorkOrder
        // and IsStock flags. The stock-specific fields are nullable or optional strings.
        modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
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

                // The property Source maps to a column named stock_source, another case where the
                // C# name and the column name differ.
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

                // SQLite does not enforce declared TEXT lengths, so this 255 limit shapes only the
                // EF Core model. On its own it does not stop longer values from being stored in
                // this database.
                b.Property<string>("StockExternalId")
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_external_id")
                    .HasMaxLength(255);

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

                // Without IsUnique, this index allows several work orders per tenant with the same
                // StockExternalId. It speeds lookups by that pair but does not prevent duplicates.
                b.HasIndex("TenantId", "StockExternalId");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_workorder");
            });
#pragma warning restore 612, 618
        }
    }
}
