/*
 * Removes the formula_name text column from lorvilio_mes_reading_def and rebuilds that table's
 * composite index without it, while Down puts back the column and the wider index. Up and Down
 * each run in a fixed order (drop index, change column, create index) because both index shapes
 * share one truncated name and PostgreSQL ties an index to the columns it covers. BuildTargetModel
 * records the whole entity model as it stands after Up. EF compares it with the live DbContext
 * model when the next migration is scaffolded, so its reading-def index must list the same columns
 * as the CreateIndex in Up.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// Ties the migration to MesDbContext, so EF applies it only for that context. The id in the
    /// Migration attribute sets where it sorts among migrations and is written to the migrations
    /// history table once Up succeeds. Changing the id makes EF treat the migration as not yet
    /// applied and run it again.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20231127112143_NW-480-RemoveNumericFormulas_And_TimeDim")]
    public class NW480RemoveNumericFormulas_And_TimeDim : Migration
    {
        /// <summary>
        /// Runs three steps on one table. Each step depends on the one before: the old index must
        /// be gone before the column goes, and the column must be gone before the narrower index
        /// takes the same name.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropped first on purpose. PostgreSQL removes any index that covers a dropped column
            // by itself, so dropping formula_name first would leave this DropIndex failing on an
            // index that no longer exists.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_~",
                table: "lorvilio_mes_reading_def");

            // Every value stored in formula_name is discarded here. Running Down later brings back
            // only an empty column, not the old data.
            migrationBuilder.DropColumn(
                name: "formula_name",
                table: "lorvilio_mes_reading_def");

            // Reuses the exact name of the dropped index. EF cut both generated names to 63
            // characters ending in "~", and the cut falls before the point where the two column
            // lists differ. Column order matters: tenant_id leads, so a filter on tenant_id alone
            // can use the index, but a filter on device_uid alone cannot use it as a leading
            // prefix.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "si_unit" });
        }

        /// <summary>
        /// Mirrors Up in reverse: drop the narrow index, re-add the column, then build the wide
        /// index. The index has to come last because it names formula_name, which exists only after
        /// AddColumn.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Must run before the CreateIndex below, since both definitions carry the same
            // truncated name and PostgreSQL rejects a second index under a name already in use.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_~",
                table: "lorvilio_mes_reading_def");

            // Nullable is required, because rows already in the table get no value for the new
            // column. After Down every existing row holds null here until something writes it.
            migrationBuilder.AddColumn<string>(
                name: "formula_name",
                table: "lorvilio_mes_reading_def",
                type: "text",
                nullable: true);

            // Puts formula_name back between uid and si_unit. Leading-prefix lookups on tenant_id
            // through uid behave as before, but si_unit is now one column further from the front.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The MaxIdentifierLength of 63 matches PostgreSQL's identifier limit and is why long
            // index names such as the reading-def one are cut short with "~". LazyLoading true
            // with ChangeTracking false records how EF proxies were configured for the context.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.13")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Sets Npgsql's default strategy for generated integer keys to identity-by-default
            // columns. Every key in this model is a uuid Id, and no integer property is marked
            // ValueGeneratedOnAdd, so the strategy has nothing to act on in this snapshot.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Maps alert rows to lorvilio_mes_alert. Each alert is keyed by its own uuid and
            // points at a unit and a reading definition through plain uuid columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key lets EF supply the value at insert when
                    // the property is left unset, so callers need not assign Id themselves.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    // Property names end in Utc but the columns are ended_on and started_on, so
                    // raw SQL must use the column names. Npgsql writes a DateTimeOffset into
                    // timestamp with time zone only when its offset is zero; a value with any
                    // other offset fails on save.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("boolean")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync are concurrency tokens. EF adds their original values
                    // to the WHERE clause of each UPDATE and DELETE for this row. If another
                    // writer changed any of them since the row was read, no row matches and
                    // SaveChanges throws a DbUpdateConcurrencyException instead of overwriting.
                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    // The model declares no relationships, so reading_def_uid is a plain column
                    // with no foreign-key constraint. The database does not stop it from naming a
                    // reading definition that does not exist.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    // tenant_id is nullable even though it leads this table's index. PostgreSQL
                    // B-tree indexes store nulls, so rows without a tenant are still indexed and
                    // can be found with IS NULL.
                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    // Stored as text here, while the same-named Value is double precision on
                    // counter slices and boolean on test production. Code that reads Value must
                    // know which table it came from.
                    b.Property<string>("Value")
                        .HasColumnType("text")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Serves lookups that give tenant, then unit, then reading definition, from
                    // left to right. A query on unit_uid without tenant_id cannot use it as a
                    // leading prefix.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The null schema argument places the table in the connection's default schema
                    // rather than a named one.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // Maps counter slices. Each row holds a counted value together with the previous and
            // current readings it came from, plus optional anomaly data, keyed by uuid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Both anomaly columns are nullable doubles, so a slice with no anomaly simply
                    // leaves them null rather than storing zero.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double precision")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    // The database default of false pairs with ValueGeneratedOnAdd. When the
                    // property is still null, EF leaves it out of the INSERT, PostgreSQL fills in
                    // false, and EF reads that value back, so a newly saved row does not end up
                    // null through EF. The same pattern repeats on every ExcludeFromOee below.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("text")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("boolean")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("text")
                        .HasColumnName("measure_unit");

                    // PrevValue, CurrentValue and Value are non-nullable doubles, so each slice
                    // must carry all three; an unset one is saved as 0.
                    b.Property<double>("PrevValue")
                        .HasColumnType("double precision")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    // Two separate timestamps: received_on and slice_on. Only SliceOn appears in
                    // the index below, so time-range filters that hit the index must use slice_on.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // A seven-column index ending in SliceOn. An equality match on all six leading
                    // columns lets a range on slice_on be answered from the index. Leaving out any
                    // leading column, for example index, stops the columns after it from narrowing
                    // the scan.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    // Same null-schema convention as every ToTable in this snapshot.
                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // Maps counter status rows. Each row keeps a running current and previous value for
            // one counter, with optional reset and update times, keyed by uuid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double precision")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // Non-nullable boolean, so every status row records is_pulse as true or false;
                    // an unset property is saved as false.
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
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // Both reset_on and updated_on are nullable timestamps, so a counter that has
                    // never been reset or updated stores null in that column.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // Four-column index ending in the nullable integer Index. Equality on tenant,
                    // unit and reading definition, plus an optional index value, can be served
                    // from it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Maps devices. Each device has a surrogate uuid Id and a separate uuid Uid that the
            // unit and reading-def tables refer to through their device_uid columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // The property name DataCollectorType maps to the column collector_type, and
                    // DataCollectorTypeName maps to collector_type_name; raw SQL must use the
                    // column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("integer")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("text")
                        .HasColumnName("collector_type_name");

                    b.Property<string>("DisplayText")
                        .HasColumnType("text")
                        .HasColumnName("display_text");

                    // External codes are unbounded text here, unlike the 50-character limit on
                    // work-order external ids.
                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("text")
                        .HasColumnName("external_id");

                    // Non-nullable timestamp, so every device row needs an inserted_on value, and
                    // the zero-offset rule for DateTimeOffset applies to it.
                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    // Uid is not the key and carries no unique constraint in this model, so two
                    // rows can share a Uid; the index below does not prevent that.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Index on tenant, instance, then uid, matching the leading columns of the
                    // unit and reading-def indexes so that hierarchy lookups follow the same
                    // prefix.
                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device", (string)null);
                });

            // Maps reading definitions, the table this migration changes. After Up it no longer
            // has a formula column, and its index covers six columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // device_uid is nullable here but non-nullable on units. A reading definition
                    // can exist without a device, and its index entry then holds null in that
                    // position.
                    b.Property<Guid?>("DeviceUid")
                        .HasColumnType("uuid")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("text")
                        .HasColumnName("display_text");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("text")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // The property MeasurementUnit is stored in the column si_unit. That column
                    // name is the one used by the CreateIndex in Up and Down.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("text")
                        .HasColumnName("si_unit");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<string>("SignalCategory")
                        .HasColumnType("text")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    // Uid and UnitUid are both required uuids. Uid is what the reading_def_uid
                    // columns on alerts, slices, stoppages and work orders hold, though no foreign
                    // key enforces it.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Must list the same columns, in the same order, as the CreateIndex in Up:
                    // tenant_id, instance_id, device_uid, unit_uid, uid, si_unit. Any difference
                    // makes the next scaffolded migration drop and recreate the index.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "MeasurementUnit");

                    // The table name lorvilio_mes_reading_def is also the prefix of the truncated
                    // index name used in Up and Down.
                    b.ToTable("lorvilio_mes_reading_def", (string)null);
                });

            // Maps stoppages. Each row records a planned or unplanned stop on a unit, with a
            // priority, start and end times, and planned-duration bookkeeping.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // is_planned is required here but nullable on system status rows, so code that
                    // shares logic between the two must handle null only for the latter.
                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    // The planned duration is nullable, while the used planned duration below is a
                    // required double. A stop with no plan stores null here, but it still needs a
                    // number, 0 if unset, in used_planned_duration_milliseconds.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("integer")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // Two start times are kept: started_on is required, and started_on_system is
                    // nullable, so it is null whenever no system time was set.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // Non-nullable double precision, so every stoppage row carries a used planned
                    // duration even when planned_duration_milliseconds is null.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Leads with is_planned and then priority, so a query for, say, unplanned
                    // stops of one priority ordered by started_on can read the index in order. A
                    // query on priority alone skips the leading column and cannot use it as a
                    // prefix.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // A second index keyed by tenant, unit and reading definition, the same shape
                    // used on alerts and stoppage slices.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Maps stoppage slices. The columns match the stoppage table except that a slice has a
            // nullable duration_milliseconds and no used planned duration.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Nullable, so a slice can be saved before its duration is known; it is not
                    // filled in from started_on and ended_on by anything in this mapping.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("boolean")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("boolean")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("integer")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // The same two indexes as the stoppage table, so the same prefix rules apply:
                    // filters should lead with is_planned, or with tenant_id for the second index.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // Stored in its own table, separate from lorvilio_mes_stoppage.
                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // Maps system status rows to lorvilio_mes_status. Unlike most entities here, it has no
            // unit or reading-definition columns; rows are scoped only by tenant and instance.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    // heartbeat_on is nullable and separate from started_on and ended_on; it is
                    // not part of the index below.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // is_online is required, while is_planned on this entity is nullable, so a
                    // status row always states whether it was online but may leave planning
                    // unknown.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("boolean")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Index on tenant, then start, then end. With an equality on tenant_id, a
                    // range on started_on can use the index; a condition on ended_on alone narrows
                    // the scan only after started_on is fixed.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    // The table name drops "system" from the entity name, so SQL against this data
                    // uses lorvilio_mes_status.
                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Maps test-production periods to lorvilio_mes_test_prod. Each row has a boolean value
            // plus start and end times for one unit.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("integer")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    // A required boolean, so each row states the test-production flag explicitly;
                    // an unset property is saved as false.
                    b.Property<bool>("Value")
                        .HasColumnType("boolean")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The index covers tenant, unit and the nullable Index, with no
                    // reading-definition column, so lookups here go by unit rather than by
                    // reading.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // Maps units. Each unit has a surrogate uuid Id, its own Uid, and a required
            // device_uid that links it to a device's Uid through a plain column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // Required here, unlike the nullable device_uid on reading definitions, so
                    // every unit row must name a device.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("uuid")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("text")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Index on tenant, instance, device and uid, matching the first four columns
                    // of the device and reading-def indexes so that lookups down the hierarchy
                    // share a prefix shape.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit", (string)null);
                });

            // Maps work orders and stock runs to lorvilio_mes_workorder. Two booleans tell the
            // kinds apart, and the stock columns are nullable.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

                    // The database default and ValueGeneratedOnAdd let EF leave this column out of
                    // an INSERT when the property still holds its CLR default and let the server
                    // fill it. The snapshot must keep the same default, or the next migration
                    // emits an alter.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("text")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("text")
                        .HasColumnName("external_group_code");

                    // Limited to 50 characters, as is stock_external_id. PostgreSQL rejects a
                    // longer value on save, so inputs need checking before SaveChanges.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // is_stock and is_work_order are two independent required booleans. Nothing in
                    // this mapping stops both from being true or both false on the same row.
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
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // The property Source is stored in the column stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    // The stock cycle fields are all nullable, so a plain work order stores null
                    // in each.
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
                        .IsConcurrencyToken()
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Six-column index ending in the two 50-character external ids. Equality on
                    // tenant, device, unit and reading definition first lets a lookup by
                    // external_id use the index.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
