/*
 * Removes the formula_name column from the lorvilio_mes_reading_def table and rebuilds that
 * table's composite index without it, as an Entity Framework Core migration for SQL Server. Up
 * drops the old index, then the column, then creates the narrower index. Down undoes those three
 * steps in reverse order. BuildTargetModel describes the entity model as it stands once Up has
 * run: tables, columns, keys and indexes. It does not touch the database, and its
 * reading-definition index has to agree with the one Up creates. Values held in formula_name are
 * lost when Up runs, while every other column keeps its data.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MesDbContext))]
    [Migration("20231127112137_NW-480-RemoveNumericFormulas_And_TimeDim")]
    public class NW480RemoveNumericFormulas_And_TimeDim : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The index has to go before the column. SQL Server refuses to drop a column that an
            // index still depends on, so swapping these two calls would make Up fail at DropColumn
            // and leave the table unchanged.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Dropping the column discards every stored formula_name value. Down can recreate the
            // column but cannot bring those values back.
            migrationBuilder.DropColumn(
                name: "formula_name",
                table: "lorvilio_mes_reading_def");

            // Recreates the lookup index over the six remaining columns, in the same order the old
            // index used but without formula_name. It is not unique, so several rows may share the
            // same six values. The name follows EF's IX_<table>_<columns> pattern and matches the
            // MesReadingDefEntity HasIndex in BuildTargetModel.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "si_unit" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down runs Up's steps backwards. The six-column index is removed first, then the
            // column comes back, and only then can the old seven-column index be rebuilt on top of
            // it.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_si_unit",
                table: "lorvilio_mes_reading_def");

            // The column comes back nullable because existing rows have nothing to put in it, so
            // after Down every row holds NULL here. The type is nvarchar(450) rather than
            // nvarchar(max) because SQL Server cannot use nvarchar(max) as an index key column,
            // and the index created next includes it.
            migrationBuilder.AddColumn<string>(
                name: "formula_name",
                table: "lorvilio_mes_reading_def",
                type: "nvarchar(450)",
                nullable: true);

            // Must run after AddColumn, since the index names formula_name as a key column. This
            // restores the name and column order the table had before Up.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            #pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.13")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes SQL Server IDENTITY the default generation strategy for integer keys. Every
            // key in this model is a Guid named Id, so this sets a convention without changing any
            // column listed below.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Each entity is named by a string rather than a CLR type, so this description stays
            // fixed even if the entity classes later change. Property names map to the snake_case
            // column names given in HasColumnName, and the table name comes from ToTable at the
            // end of each block.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // Id is the primary key, set by HasKey below. ValueGeneratedOnAdd means EF
                    // supplies a value on insert when the property is unset, so new rows need not
                    // assign one.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    // Properties ending in Utc map to columns without that suffix, for example
                    // EndedOnUtc to ended_on. Raw SQL must use the column names shown here, not
                    // the property names.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("bit")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync are concurrency tokens. EF puts their original values
                    // in the WHERE clause of each UPDATE and DELETE. If another writer changed one
                    // of them first, no row matches and SaveChanges throws
                    // DbUpdateConcurrencyException instead of overwriting. The same three flags
                    // carry this rule in every entity below.
                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    // Here Value is free text. The counter slice stores a float and test
                    // production a bit under the same column name, so code reading value must know
                    // which table it came from.
                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique index led by tenant_id, so queries that fix tenant, unit and
                    // reading definition can seek on it. No relationships are configured in this
                    // model. EF therefore treats reading_def_uid and unit_uid as plain Guid
                    // columns and creates no foreign-key constraint for them.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // AnomalyPrevValue and AnomalyValue are nullable, unlike Value, PrevValue and
                    // CurrentValue. A slice can be stored without anomaly data, but the three
                    // non-nullable floats are always written, as 0 if never set.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // ExcludeFromOee is nullable but has a database default of false. When the
                    // property is null on insert, EF leaves the column out of the INSERT, so the
                    // row gets false rather than NULL. An explicit true or false is sent as is.
                    // The same rule holds for the other ExcludeFromOee columns below.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("bit")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // MeasureUnit and SignalType are nvarchar(450) here because both are key
                    // columns of this table's index, and SQL Server cannot index nvarchar(max).
                    // The counter status table keeps them as nvarchar(max) because they are not in
                    // its index.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("float")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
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

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // Seven-column non-unique index ending in slice_on. Once the leading six
                    // columns are fixed, matching rows sit in slice-time order, so a time range
                    // for one counter can be read as a single index range.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // CurrentValue and PrevValue are non-nullable with no default, so EF always
                    // sends them. A status row inserted without setting them stores 0.
                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("float")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // ResetOn and UpdatedOn are nullable, so a status row can exist before either
                    // time has ever been recorded.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // Shares its first four columns, in the same order, with the counter slice
                    // index, but leaves out signal type, unit and time.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // DataCollectorType is stored as a nullable int under collector_type, and
                    // DataCollectorTypeName as separate text. The database does not tie the two
                    // together.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("collector_type_name");

                    b.Property<string>("DisplayText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_id");

                    // InsertedOn is non-nullable and has no database default. If code never sets
                    // it, EF writes default(DateTimeOffset) rather than the current time.
                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    // Uid is a Guid separate from the primary key Id. The index below is not
                    // unique, so the database accepts several device rows with the same tenant,
                    // instance and Uid.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // DeviceUid is nullable on reading definitions, whereas the unit entity
                    // requires it. A reading definition can be stored without a device.
                    b.Property<Guid?>("DeviceUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_text");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // The property MeasurementUnit maps to the column si_unit, the name that Up's
                    // index uses. nvarchar(450) lets it be an index key, and because it is
                    // nullable, rows without a unit are still indexed, with NULL.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("si_unit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<string>("SignalCategory")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Must stay identical to the index Up creates: the same six columns in the
                    // same order, ending with MeasurementUnit (si_unit). formula_name is absent
                    // because, after this migration, neither the property nor the column exists in
                    // the model.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // Same null-to-false insert default as described for ExcludeFromOee on the
                    // counter slice.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // StartedOnSystemTimeUtc is nullable and stored apart from the required
                    // StartedOnUtc, so a stoppage can carry a start time without a system start
                    // time.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // Non-nullable float with no default, unlike the nullable
                    // PlannedDurationMilliseconds. A stoppage inserted without setting it stores
                    // 0.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index leads with is_planned and priority and ends with started_on. It
                    // does not include tenant, so queries by planned flag and priority can seek
                    // without a tenant value. The second index gives the usual tenant, unit and
                    // reading lookup.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Carries the stoppage columns except UsedPlannedDurationMilliseconds, and adds
            // DurationMilliseconds, which stoppage lacks. It also has the same two indexes as
            // stoppage.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("bit")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // This entity maps to lorvilio_mes_status. It has no unit or reading-definition
            // columns, so its rows are scoped by tenant and instance only.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc maps to heartbeat_on and is nullable, so a status row can
                    // exist before any heartbeat time has been written.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("bit")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Indexes tenant, start and end times. Rows with no end time hold NULL in
                    // ended_on, and SQL Server stores NULL keys in the index, so those rows are
                    // reachable through it too.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    // Unlike the other Value columns, this one is a non-nullable bit, so every
                    // test-production row holds true or false and never NULL.
                    b.Property<bool>("Value")
                        .HasColumnType("bit")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique index on tenant, unit and index. Test production has no
                    // reading_def_uid, so, unlike the alert and counter indexes, this one has no
                    // reading-definition column.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // DeviceUid is required on units, where reading definitions allow NULL. An
                    // insert with an unset property writes its default(Guid) value.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Same shape as the device index with device_uid added before uid. It is
                    // non-unique, so duplicate unit rows are not rejected by the database.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    // DeviceUid has a database default and ValueGeneratedOnAdd. When the
                    // non-nullable property still holds its CLR default, EF omits the column on
                    // insert and the database default applies instead.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    // Capped at 50 characters so it can be an index key. EF does not check the
                    // length before saving, so a longer string fails at the database when
                    // SaveChanges runs.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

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
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // The property Source maps to the column stock_source, a name that differs
                    // from the property, as with the other renamed columns.
                    b.Property<string>("Source")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on_system");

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

                    // Same 50-character cap as ExternalId, for the same reason: it is the last key
                    // column of the index below.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Six-column non-unique index. Both string keys are nvarchar(50), which keeps
                    // the row's index key small, and NULL external ids are indexed like any other
                    // value.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
            #pragma warning restore 612, 618
        }
    }
}
