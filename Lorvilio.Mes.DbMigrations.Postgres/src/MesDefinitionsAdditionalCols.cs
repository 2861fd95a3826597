/*
 * Renames the identifier and descriptive columns of the MES unit, device and reading-definition
 * tables, adds a device_uid column to reading definitions, and rebuilds the reading-definition
 * index so that it includes that column. Up does all the renames first, then adds the column, then
 * creates the new index, because the index lists both the renamed uid column and the new
 * device_uid column. Down undoes the steps in mirror order: it drops the new index before removing
 * or renaming the columns it covers, and it recreates the old index last. BuildTargetModel records
 * the whole entity model as it stands after Up, covering every MES table with its column names,
 * store types, defaults, keys and indexes. The three methods share no state; EF Core's migration
 * runner calls Up or Down and reads the target model separately.
 */
using System;
using Lorvilio.Mes.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// DbContext binds this migration to MesDbContext, so the migrations tooling only applies it to
    /// that context's database. The Migration attribute gives the identifier that EF Core stores in
    /// its history table and uses to order this migration among the others, so the string must stay
    /// unchanged once the migration has been applied anywhere.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825144507_MesDefinitions_AdditionalCols")]
    public class MesDefinitionsAdditionalCols : Migration
    {
        /// <summary>
        /// Applies the schema change in an order where every statement refers only to names that
        /// exist at that moment. The first step drops the index on the old column set. Next come
        /// the renames on unit, reading_def and device. The device_uid column is then added to
        /// reading_def, and the replacement index is built last, once all the columns it names
        /// exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old reading_def index covers tenant_id, instance_id, unit_uid, readingdef_uid,
            // formula_name and si_unit, and the new one also needs device_uid, so it is replaced
            // instead of renamed. It is dropped before the renames so the drop matches the name EF
            // Core gave it. The trailing "~" shows that EF Core shortened the name to fit the
            // 63-character identifier limit, so the exact shortened text must be used.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_reading~",
                table: "lorvilio_mes_reading_def");

            // Renaming a column in PostgreSQL keeps its values and any index on it, so no data
            // moves. Only the column inside lorvilio_mes_unit changes; the unit_uid columns in the
            // alert, counter, stoppage, test production and work order tables keep their names, as
            // the target model shows.
            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_unit",
                newName: "uid");

            // PostgreSQL keeps an index's name when one of its columns is renamed, so this step
            // brings the name in line with the IX_<table>_<columns> pattern that EF Core expects
            // for the model's index on TenantId, InstanceId, DeviceUid and Uid. Without it, later
            // migrations that refer to the index by its conventional name would not find it.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid");

            // The replacement index created at the end of Up lists "uid" for reading_def, so this
            // rename has to run before it. The reading_def_uid columns in the other tables have
            // different names and are not touched.
            migrationBuilder.RenameColumn(
                name: "readingdef_uid",
                table: "lorvilio_mes_reading_def",
                newName: "uid");

            // These renames keep the meanings. Values in readingdef_name and
            // readingdef_display_text end up under name and display_text, and values from the
            // external columns end up under signal_type and signal_category. Renaming keeps the
            // stored data, so no rows are copied. At each step the new name is not in use yet.
            migrationBuilder.RenameColumn(
                name: "readingdef_name",
                table: "lorvilio_mes_reading_def",
                newName: "name");

            migrationBuilder.RenameColumn(
                name: "readingdef_display_text",
                table: "lorvilio_mes_reading_def",
                newName: "display_text");

            // The reading_def table gets signal_type as its column name. The counter slice and
            // counter status tables already have their own signal_type columns, which are separate
            // and unaffected.
            migrationBuilder.RenameColumn(
                name: "external_signal_type",
                table: "lorvilio_mes_reading_def",
                newName: "signal_type");

            migrationBuilder.RenameColumn(
                name: "external_signal_category",
                table: "lorvilio_mes_reading_def",
                newName: "signal_category");

            // Only the device table's column is renamed here. lorvilio_mes_unit still has its own
            // device_uid column, and this step leaves it alone.
            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_device",
                newName: "uid");

            // This matches the model's device index on TenantId, InstanceId and Uid. As with the
            // unit table, the PostgreSQL rename of device_uid leaves the index name pointing at
            // the old column name until this call renames it.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_uid");

            // Because the column is declared non-nullable, PostgreSQL needs a value for every row
            // already in the table when the column is added. Each existing reading_def row
            // receives the default given here, so those rows hold that same value until the
            // application writes real device identifiers. The target model's DeviceUid for reading
            // definitions declares no default of its own.
            migrationBuilder.AddColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "uuid",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // This index must be built after the AddColumn above and after readingdef_uid has been
            // renamed to uid, because it lists both device_uid and uid. The column list matches
            // the target model's index on TenantId, InstanceId, DeviceUid, UnitUid, Uid,
            // FormulaName and MeasurementUnit, where MeasurementUnit maps to si_unit. The index is
            // not declared unique, so duplicate key combinations are still allowed.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Restores the previous schema by running the Up steps backwards. The new index and column
        /// go first, then each rename is reversed together with its matching index rename, and the
        /// old reading_def index is recreated last, once readingdef_uid exists again.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first because it covers device_uid, which is removed next, and
            // uid, which is renamed back below. The shortened name with "~" must match exactly
            // what Up created.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_~",
                table: "lorvilio_mes_reading_def");

            // Dropping the column discards every device_uid value stored in reading_def, so
            // rolling back and then reapplying Up leaves each row with the AddColumn default
            // instead of the values it had before.
            migrationBuilder.DropColumn(
                name: "device_uid",
                table: "lorvilio_mes_reading_def");

            // Mirrors the unit rename in Up. The column is renamed before its index so that both
            // names revert together.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_unit",
                newName: "unit_uid");

            // Puts the unit index name back to the form that the earlier model expects for the
            // unit_uid column.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid");

            // The old index recreated at the end of Down lists readingdef_uid, so this rename must
            // run before that CreateIndex, or the index statement would name a column that does
            // not exist.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_uid");

            // This goes in the opposite direction from Up. signal_type and signal_category are
            // returned to the external columns before name and display_text are moved back to
            // their readingdef names.
            migrationBuilder.RenameColumn(
                name: "signal_type",
                table: "lorvilio_mes_reading_def",
                newName: "external_signal_type");

            migrationBuilder.RenameColumn(
                name: "signal_category",
                table: "lorvilio_mes_reading_def",
                newName: "external_signal_category");

            migrationBuilder.RenameColumn(
                name: "name",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_name");

            migrationBuilder.RenameColumn(
                name: "display_text",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_display_text");

            // Only the device table's uid column goes back to device_uid. The unit table's
            // device_uid column was never renamed, so Down has nothing to undo there.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_device",
                newName: "device_uid");

            // Renames the device index back so it again follows the naming pattern for its
            // original column list.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid");

            // Recreates the pre-migration index with the column set Up dropped, including
            // readingdef_uid, which exists again after the rename above. It has no device_uid,
            // because that column was dropped earlier in Down.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_reading~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Describes the complete entity model as it looks once Up has run. Every entity is keyed
        /// by a uuid Id and carries nullable tenant_id, instance_id and remote_id columns plus
        /// purge, remove and sync booleans. When a column mapping changes, this description has to
        /// stay consistent with the Up operations, because it records the expected state of the
        /// schema.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The Proxies annotations show that the context uses lazy-loading proxies without
            // change-tracking proxies. MaxIdentifierLength 63 is the PostgreSQL identifier limit,
            // and EF Core shortens longer generated names with a trailing "~", as the reading_def
            // index names in Up and Down show.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Sets the Npgsql convention that integer key columns use GENERATED BY DEFAULT AS
            // IDENTITY. Keys declared with explicit uuid types are not changed by it.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Alert rows are tied to a unit and a reading definition by unit_uid and
            // reading_def_uid. The value column is text, so alert payloads of any shape are stored
            // as strings.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key means EF Core supplies a value when the
                    // entity is added without one, so callers don't have to set Id before
                    // inserting.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    // Nullable doubles and timestamps such as duration and ended_on allow an alert
                    // to be stored while it is still open, before its end is known.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    // This non-unique index starts with TenantId, so lookups filtered by tenant,
                    // unit and reading definition can use the leading columns in that order.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The second ToTable argument is the schema. Passing null means no explicit
                    // schema, so the table resolves through the connection's default schema.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // Counter slices hold the current value, the previous value and a computed value for
            // one reading at slice_on, plus optional anomaly fields. The unit of measure is stored
            // on each row in measure_unit.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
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

                    // With ValueGeneratedOnAdd and a database default of false, EF Core leaves
                    // exclude_from_oee out of the INSERT while the property is still null, so the
                    // database stores false. A value set explicitly, true or false, is sent as
                    // given.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    // This seven-column index repeats the tenant, unit and reading-definition
                    // prefix used elsewhere and extends it with index, signal type, measure unit
                    // and slice time. Queries that filter on a left-hand run of these columns can
                    // use it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // Counter status keeps one running state per counter, with current and previous
            // values, an optional reset time and an is_pulse flag. It shares the exclude_from_oee
            // default rule with the other OEE-related tables.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    // The index covers tenant, unit, reading definition and the nullable integer
                    // index column, which lets lookups tell apart several counters under the same
                    // reading definition.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Devices hold configuration and external identifiers. Their uid column is the one Up
            // renames from device_uid, and it is the value the device_uid columns in the unit,
            // reading_def and work order tables hold.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // The property names differ from the column names here: DataCollectorType maps
                    // to collector_type and DataCollectorTypeName to collector_type_name. Queries
                    // written in SQL must use the column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("integer")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("text")
                        .HasColumnName("collector_type_name");

                    b.Property<string>("DisplayText")
                        .HasColumnType("text")
                        .HasColumnName("display_text");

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
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    // Non-nullable Uid maps to the renamed uid column. If this mapping changed
                    // without a matching migration, EF Core would query a column that Up has
                    // already renamed.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // Matches the device index that Up renames to
                    // IX_lorvilio_mes_device_tenant_id_instance_id_uid.
                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device", (string)null);
                });

            // Reading definitions now carry device_uid as well as unit_uid and uid, and use the
            // renamed name, display_text, signal_type and signal_category columns. These six
            // columns are the ones Up changes on this table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

                    // Added by Up as a non-nullable uuid. Rows that existed before the migration
                    // hold the AddColumn default until the application updates them.
                    b.Property<Guid>("DeviceUid")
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

                    b.Property<string>("FormulaName")
                        .HasColumnType("text")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    // MeasurementUnit maps to the si_unit column, which is why the index column
                    // list in Up and Down says si_unit while this model's HasIndex says
                    // MeasurementUnit.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("text")
                        .HasColumnName("si_unit");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<string>("SignalCategory")
                        .HasColumnType("text")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("text")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uuid")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This is the index Up creates under the shortened name ending in "~". The
                    // column order must stay identical to the CreateIndex list for the model and
                    // the database to agree.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def", (string)null);
                });

            // Stoppages record a start, an optional end, whether the stop was planned, and its
            // priority, with both a measured start time (started_on) and a system start time
            // (started_on_system). Planned and used planned durations are stored in milliseconds
            // as doubles.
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
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // StartedOnSystemTimeUtc is nullable and maps to started_on_system, while
                    // StartedOnUtc is required and maps to started_on. The property suffix "Utc"
                    // does not appear in the column names.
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

                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double precision")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // The second index serves queries by planned flag, priority and start time
                    // with no tenant filter. The tenant-prefixed index below covers per-unit
                    // lookups.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Stoppage slices have the same columns and both indexes as stoppages, except that a
            // slice stores duration_milliseconds where a stoppage stores
            // used_planned_duration_milliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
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
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uuid")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // The system status entity maps to lorvilio_mes_status, not to a name derived from the
            // entity. It records online periods with start, optional end and heartbeat times and
            // has no unit or reading-definition columns.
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

                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("boolean")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("boolean")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Tenant first, then start and end time, so per-tenant time-range queries on
                    // status periods can use this index.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Test production periods map to lorvilio_mes_test_prod. Each row has a start, an
            // optional end and a duration for one unit, and its boolean value column differs from
            // the text value in alerts and the double value in counter slices.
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
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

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

                    b.Property<bool>("Value")
                        .HasColumnType("boolean")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Tenant, unit and the nullable index column identify a test production
                    // period's source. No reading definition is part of this key.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // Units keep their own device_uid column, which Up does not rename, plus the uid
            // column that Up renames from unit_uid. A unit is therefore located under a device by
            // the pair device_uid and uid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uuid")
                        .HasColumnName("config_uid");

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
                        .HasColumnType("boolean")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uuid")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("boolean")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uuid")
                        .HasColumnName("tenant_id");

                    // Maps to the uid column produced by the unit rename in Up. The unit_uid
                    // columns in other tables hold this value.
                    b.Property<Guid>("Uid")
                        .HasColumnType("uuid")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // This is the index Up renames to
                    // IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid. Its device_uid
                    // part still refers to the unit table's own unchanged column.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit", (string)null);
                });

            // Work orders and stock records share one table, told apart by the is_work_order and
            // is_stock flags. Each row is tied to a device, unit and reading definition and
            // carries optional stock cycle details.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

                    // This device_uid has a database default and is marked as generated on add, so
                    // EF Core can leave it out of an INSERT and let the column default fill it.
                    // The reading_def device_uid added in this migration declares no such default
                    // in the model.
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

                    // external_id is limited to 50 characters as character varying(50), so longer
                    // values fail at the database on insert or update. It is stored as text in the
                    // device, unit and reading_def tables, which have no such limit.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uuid")
                        .HasColumnName("instance_id");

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

                    b.Property<bool>("Remove")
                        .HasColumnType("boolean")
                        .HasColumnName("remove");

                    // The Source property maps to stock_source, so the column name does not follow
                    // from the property name.
                    b.Property<string>("Source")
                        .HasColumnType("text")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("started_on_system");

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

                    // stock_external_id has the same 50-character limit as external_id. Both are
                    // the last two columns of the work order index below.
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

                    // Unlike the other tables' indexes, this one places device_uid directly after
                    // tenant_id and ends with both external identifiers. Lookups of a work order
                    // or stock item by its external keys within a device, unit and reading
                    // definition can use it.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
