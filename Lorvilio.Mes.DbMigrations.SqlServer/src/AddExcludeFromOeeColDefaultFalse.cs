using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811065145_AddExcludeFromOeeCol_DefaultFalse")]
    public partial class AddExcludeFromOeeColDefaultFalse : Migration
    {
        /// <summary>
        /// Only the default constraint changes here. Type and nullability are restated unchanged,
        /// so Up touches no stored data.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default only applies to rows inserted later that leave the column out. Existing
            // rows keep their NULLs because the column stays nullable and no UPDATE is issued, so
            // readers must still handle NULL as well as true and false.
            migrationBuilder.AlterColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage",
                type: "bit",
                nullable: true,
                defaultValue: false,
                oldClrType: typeof(bool),
                oldType: "bit",
                oldNullable: true);

            migrationBuilder.AlterColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_status",
                type: "bit",
                nullable: true,
                defaultValue: false,
                oldClrType: typeof(bool),
                oldType: "bit",
                oldNullable: true);
        }

        /// <summary>
        /// Down drops only the default constraint. Values already written as false while the
        /// default was active stay false and are not turned back into NULL.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // oldDefaultValue tells the provider that a default constraint exists and must be
            // dropped before the column is altered. Without it, the constraint would be left in
            // place.
            migrationBuilder.AlterColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage",
                type: "bit",
                nullable: true,
                oldClrType: typeof(bool),
                oldType: "bit",
                oldNullable: true,
                oldDefaultValue: false);

            migrationBuilder.AlterColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_status",
                type: "bit",
                nullable: true,
                oldClrType: typeof(bool),
                oldType: "bit",
                oldNullable: true,
                oldDefaultValue: false);
        }

        /// <summary>
        /// This snapshot is the model as it stands after this migration. EF compares the next
        /// migration against it, so it must match the entity configuration exactly. A hand edit
        /// here makes the next generated migration add or drop the wrong columns.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // The identity seed of 1 and increment of 1 apply only to integer keys configured for
            // identity. Every key in this model is a Guid with ValueGeneratedOnAdd, which the SQL
            // Server provider generates on the client, so no identity column results from these
            // entities.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder, 1L, 1);

            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Durations are stored as int milliseconds, so the largest value is
                    // 2,147,483,647 ms, about 24.8 days. A longer alert cannot be stored in this
                    // column.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    // The property name carries Utc, but the column is ended_on with type
                    // datetimeoffset, which keeps whatever offset is written. Raw SQL must use the
                    // column names, not the property names.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsArray")
                        .HasColumnType("bit")
                        .HasColumnName("is_array");

                    // A bool? column has three states, and NULL is distinct from false in queries
                    // and comparisons.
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

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // TenantId is nullable and leads this index. Rows with a NULL tenant sort
                    // together, so queries must use IS NULL rather than = to reach them.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // A null schema maps the table to the connection's default schema.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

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

                    // This index is non-unique, so duplicate slices for the same key are allowed.
                    // MeasureUnit and SignalType are nvarchar(450) rather than max because SQL
                    // Server cannot use nvarchar(max) as an index key. At 450 characters each, two
                    // such columns take up to 1800 bytes, which is above the 1700-byte
                    // nonclustered key limit. A row whose combined key exceeds that limit fails to
                    // insert.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // ValueGeneratedOnAdd with a database default makes EF leave the column out of
                    // an INSERT while the property still holds its CLR default, which is null for
                    // bool?. So an entity saved with ExcludeFromOee = null is stored as false, not
                    // NULL. Only an explicit true or false is sent as given.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

                    // This stays nvarchar(max) because it is not part of the CounterStatus index.
                    // Adding it to an index would first require a bounded length, as on
                    // CounterSlice.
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

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // This follows the same insert rule as CounterStatus.ExcludeFromOee. A null
                    // left on a new Stoppage becomes false in the database, and the tracked entity
                    // picks up the stored value after SaveChanges.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // This column shares the int millisecond cap of about 24.8 days, as do the
                    // other millisecond columns in this model.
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

                    // The property StartedOnSystemTimeUtc is stored in started_on_system and is
                    // nullable, while started_on is required. Rows may exist with only the latter
                    // set.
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

                    // Unlike PlannedDurationMilliseconds, this is non-nullable, so every stoppage
                    // row needs a value, with 0 when none applies.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // The index leads with IsPlanned and Priority, so it helps only queries that
                    // filter on IsPlanned first. A filter on StartedOnUtc alone cannot seek on it.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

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

                    // This uses the same column order as the Stoppage index, so IsPlanned must
                    // lead the filter for a seek.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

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

                    // On test runs, Value is a required bit. On alerts the same column name is
                    // nvarchar(max), and on counter slices it is float.
                    b.Property<bool>("Value")
                        .HasColumnType("bit")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // This index omits ReadingDefUid because TestProduction has no such column.
                    // Its key is tenant, unit and Index.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    // The database default fills device_uid when EF leaves it out of an INSERT. EF
                    // does that when the property still holds Guid's CLR default, so code cannot
                    // insert that value explicitly and have it sent as given.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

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

                    // Property Source maps to column stock_source, so queries by column name must
                    // use stock_source.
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

                    // ExternalId and StockExternalId are capped at 50 characters so they can sit
                    // in this index key. Longer values are rejected by the column type. The index
                    // is non-unique, so the same external id may appear on several rows.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
