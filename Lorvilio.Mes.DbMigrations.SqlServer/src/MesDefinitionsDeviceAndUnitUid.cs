/*
 * Changes how unit rows point at devices and reading-definition rows point at units in a SQL
 * Server schema built with EF Core migrations. Up drops the old foreign keys and their indexes,
 * renames the old link columns to device_uid and unit_uid so they keep their values as
 * unconstrained Guids, and removes address. It then adds nullable MesDeviceEntityId and
 * MesUnitEntityId columns with their own indexes and foreign keys, plus a nullable config_uid on
 * both tables. Down undoes each step in reverse, always dropping a constraint before the index and
 * column it depends on. BuildTargetModel only describes the model after Up and sends nothing to
 * the database.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <summary>
    /// DbContext ties this migration to MesDbContext, so the EF Core tools pick it only for that
    /// context. The Migration id string is compared in order with the other migration ids to set
    /// the order in which they run, and it is written to the migrations history table once Up has
    /// run.
    /// </summary>
    [DbContext(typeof(global::Lorvilio.Mes.Data.MesDbContext))]
    [Migration("20230825111000_MesDefinitions_DeviceAndUnitUid")]
    public class MesDefinitionsDeviceAndUnitUid : Migration
    {
        /// <summary>
        /// Runs the steps in the order written: old constraints first, then old indexes, then
        /// renames and the column drop, then new columns, new indexes and new constraints. Each new
        /// foreign key is added only after its column and index exist, because a constraint cannot
        /// name a column that is not there yet.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping this constraint means reading_def.unit_uid is no longer checked against
            // lorvilio_mes_unit. From now on the column holds an identifier that the database does
            // not enforce.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                table: "lorvilio_mes_reading_def");

            // Dropping this constraint means unit.device_uid is no longer checked against
            // lorvilio_mes_device. Rows may then name devices that have no row in that table.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                table: "lorvilio_mes_unit");

            // Once this index is gone, no index in the target model leads with device_uid. Lookups
            // by that column no longer get the help this index gave the old device_id.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit");

            // As with the unit table, none of the indexes on the reading definition table in the
            // target model includes unit_uid after this drop.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def");

            // A rename keeps every stored value. Each existing unit row therefore still holds in
            // device_uid the Guid it held as device_id, which pointed at the id column of the
            // device table, not at that table's own device_uid column.
            migrationBuilder.RenameColumn(
                name: "device_id",
                table: "lorvilio_mes_unit",
                newName: "device_uid");

            // Existing reading definitions keep in unit_uid the value they held in unit_id, which
            // is the id of a unit row. It is not that unit's unit_uid value.
            migrationBuilder.RenameColumn(
                name: "unit_id",
                table: "lorvilio_mes_reading_def",
                newName: "unit_uid");

            // The target model of this step no longer has Address; without the drop the required
            // column stays and inserts of reading definitions fail.
            migrationBuilder.DropColumn(
                name: "address",
                table: "lorvilio_mes_reading_def");

            // The column is nullable and gets no default, and nothing here copies data into it.
            // After Up, every existing unit row has NULL here, so it belongs to no device through
            // the new relationship until application code sets it. The name is PascalCase because
            // the target model gives this property no column name.
            migrationBuilder.AddColumn<Guid>(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable with no default, so existing units get NULL. The target model maps it to
            // the ConfigUid property of the unit entity.
            migrationBuilder.AddColumn<Guid>(
                name: "config_uid",
                table: "lorvilio_mes_unit",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable and left empty for existing rows, like MesDeviceEntityId. Until it is
            // filled, a unit's ReadingDefs collection does not include reading definitions that
            // only carry that unit's id in unit_uid.
            migrationBuilder.AddColumn<Guid>(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                type: "uniqueidentifier",
                nullable: true);

            // Adds the same nullable config_uid to reading definitions. Existing rows get NULL.
            migrationBuilder.AddColumn<Guid>(
                name: "config_uid",
                table: "lorvilio_mes_reading_def",
                type: "uniqueidentifier",
                nullable: true);

            // The name follows EF Core's IX_table_column pattern, which the target model's
            // HasIndex on MesDeviceEntityId also produces. Later migrations diffed against this
            // model will then see no change.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId");

            // Matches HasIndex("MesUnitEntityId") in the target model, so the index and the
            // relationship below use the same column.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId");

            // No onDelete is given, so MigrationBuilder uses ReferentialAction.NoAction. Deleting
            // a unit that still has reading definitions pointing at it through MesUnitEntityId is
            // rejected by the database instead of cascading. A NULL in MesUnitEntityId is never
            // checked, so rows with NULL pass.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id");

            // Also NoAction. Removing a device whose id is still held in any unit's
            // MesDeviceEntityId fails until those units are cleared or deleted. Down re-creates
            // the old keys with Cascade, so the two directions differ in delete behaviour.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id");
        }

        /// <summary>
        /// Reverses Up. Because SQL Server will not drop a column while a constraint or index still
        /// uses it, the new foreign keys go first, then their indexes, then the columns. The
        /// renames and the restored address column follow, and the old indexes and cascading keys
        /// come last, once their columns carry the old names.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Must come before the DropIndex and DropColumn of MesUnitEntityId below, since the
            // constraint depends on that column.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Dropped here so that MesDeviceEntityId can be removed two steps later.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // Removes the index on MesDeviceEntityId so that the DropColumn below is not blocked
            // by it.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // Clears the last object that depends on MesUnitEntityId before that column is
            // dropped.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Every link stored through the new relationship is lost here. Running Up again adds
            // the column back empty.
            migrationBuilder.DropColumn(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // Any config_uid values on units are discarded with the column.
            migrationBuilder.DropColumn(
                name: "config_uid",
                table: "lorvilio_mes_unit");

            // Discards the reading-definition-to-unit links kept in MesUnitEntityId. Down keeps
            // only the values in unit_uid.
            migrationBuilder.DropColumn(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Discards config_uid on reading definitions.
            migrationBuilder.DropColumn(
                name: "config_uid",
                table: "lorvilio_mes_reading_def");

            // Values written to device_uid since Up move back into device_id unchanged. The
            // cascading key added at the end of Down checks every existing row, so any value with
            // no matching id in the device table makes that step fail.
            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_unit",
                newName: "device_id");

            // Likewise, unit_uid values become unit_id values again. The foreign key re-created
            // below requires each one to equal the id of some unit row.
            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_reading_def",
                newName: "unit_id");

            // A non-null column added to a table that may already hold rows needs a value for
            // them, so each existing reading definition gets address 0. The values that Up dropped
            // are not restored.
            migrationBuilder.AddColumn<int>(
                name: "address",
                table: "lorvilio_mes_reading_def",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Re-creates the index under its old name. This must come after the rename above,
            // because device_id does not exist until then.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id");

            // Needs the unit_id column that exists again only after the rename above.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id");

            // Restores the cascading key: deleting a unit deletes every reading definition whose
            // unit_id holds that unit's id. Adding it checks all existing rows, as noted at the
            // rename.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // With this key and the one above, deleting a device deletes its units, and through
            // them their reading definitions, in one chain.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// EF Core reads this as the shape of the model that Up leaves behind. Nothing here is sent
        /// to the database. Every entity is named by string and every property by name and CLR
        /// type, so the method does not depend on the entity classes as they are later changed.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the model-level settings: lazy-loading proxies on, change-tracking proxies
            // and proxy equality checks off, and SQL Server's 128-character identifier limit. EF
            // Core shortens any generated constraint or index name longer than that limit.
            modelBuilder.HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets the default identity seed of 1 and increment of 1 for integer keys that are
            // configured as identity columns by convention.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder, 1L, 1);

            // Alerts keep unit and reading definition only as Guid columns (unit_uid,
            // reading_def_uid), with no foreign key in this model. The database does not check
            // them against any table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // The key is a Guid generated when the entity is added, so callers can insert
                    // without setting Id. The same pattern is used for every entity key in this
                    // model.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Nullable float, so an alert can be stored with no duration, for example
                    // while EndedOnUtc is still empty.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("duration_milliseconds");

                    // Property and column names differ: EndedOnUtc is stored as ended_on, and
                    // StartedOnUtc below as started_on. Raw SQL must use the column names.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("ended_on");

                    // Nullable int mapped to a column named index. It appears in no alert index
                    // here, unlike in the counter and test production tables.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // IsArray is a non-nullable bit, so every alert row must carry true or false.
                    // IsUnitOn below is nullable and may be left unknown.
                    b.Property<bool>("IsArray")
                        .HasColumnType("bit")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync are non-nullable bits on every entity in this model,
                    // so each insert writes an explicit value for all three.
                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    // Plain Guid column. Here it is not linked to the reading definition table's
                    // readingdef_uid or id by any relationship in this model.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    // Non-nullable, so every alert must name a unit Guid. The column name matches
                    // unit_uid on the other tables, but here too nothing links it to a unit row.
                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    // Id is the only key. None of the indexes declared for alerts is unique, so
                    // duplicate combinations of tenant, unit and reading definition are allowed.
                    b.HasKey("Id");

                    // Column order matters for seeks: a filter on TenantId, or on TenantId and
                    // UnitUid, can use this index, while a filter on ReadingDefUid alone cannot.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slices hold a value per time slice (SliceOn) together with previous and
            // current values and optional anomaly values. They are keyed to unit and reading
            // definition only by Guid columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Both anomaly columns are nullable floats, while Value, PrevValue and
                    // CurrentValue are non-nullable. A slice row always carries the three main
                    // values, and the anomaly pair only when set.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("float")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // With a database default and ValueGeneratedOnAdd on a bool?, EF Core leaves
                    // the column out of the INSERT when the property is null. For example, a slice
                    // inserted with ExcludeFromOee = null is stored as false, and false is read
                    // back into the entity. Only an explicit true or false is sent as given.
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

                    // Stored as nvarchar(450) rather than nvarchar(max) because it is part of the
                    // index below, and SQL Server cannot use nvarchar(max) columns as index keys.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // Bounded to nvarchar(450) for the same reason as MeasureUnit: it is a key
                    // column of the seven-column index.
                    b.Property<string>("SignalType")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("signal_type");

                    // The time a slice belongs to, as distinct from ReceivedOn above. Both are
                    // non-nullable datetimeoffset, so the stored offset is kept with each value.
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

                    // A non-unique index over seven columns, in this order. Queries get the most
                    // use from it when they filter on TenantId, then UnitUid, then ReadingDefUid,
                    // and so on, with SliceOn last for ranges within a fixed combination.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status rows carry current and previous values per unit, reading definition
            // and index, with optional reset and update times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    // Same default rule as in the counter slice: a null ExcludeFromOee is stored
                    // as false on insert.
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

                    // IsPulse is non-nullable, so each status row must state it.
                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

                    // Unlike in the counter slice, MeasureUnit and SignalType here are
                    // nvarchar(max), which is allowed because neither is in this table's index.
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // ResetOn and UpdatedOn are nullable, so a status row can exist that has never
                    // been reset or updated.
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

                    // Non-unique. Two status rows may share tenant, unit, reading definition and
                    // index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Devices have their own surrogate Id and a separate DeviceUid. The new relationship
            // from units points at Id, not at DeviceUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    // Nullable, unlike DeviceUid. The Up step above adds no column to this table;
                    // config_uid on devices is only described here.
                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // Nullable int mapped to collector_type, with a free-text collector_type_name
                    // beside it. Nothing in this model relates the two.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("collector_type_name");

                    // Non-nullable Guid stored in device_uid. It is part of the device index, but
                    // no foreign key in this model points at it.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_id");

                    // InsertedOn is non-nullable, so each insert must supply it. No default value
                    // is configured for it in this model.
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
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Non-unique, so the database does not stop two devices sharing tenant,
                    // instance and DeviceUid.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid");

                    b.ToTable("lorvilio_mes_device");
                });

            // Reading definitions belong to a unit through MesUnitEntityId, which the relationship
            // near the end maps to the unit's Units-side collection ReadingDefs. UnitUid is kept
            // only as a plain Guid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // Same database default of false as on the other entities, so a null value
                    // here is stored as false on insert.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    // nvarchar(450) because ExternalId is a key column of the tenant index below.
                    // ExternalGroupCode, which is in no index, stays nvarchar(max).
                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("external_id");

                    b.Property<string>("ExternalSignalCategory")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_signal_category");

                    b.Property<string>("ExternalSignalType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_signal_type");

                    // Bounded for the same reason: FormulaName is part of the five-column index.
                    b.Property<string>("FormulaName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // Property MeasurementUnit maps to column si_unit, and is bounded to
                    // nvarchar(450) because the five-column index includes it.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("si_unit");

                    // No HasColumnName, so the column takes the property name MesUnitEntityId.
                    // This matches the column Up adds. The name follows EF Core's convention for a
                    // foreign key with no navigation on the dependent side: principal type name
                    // plus key name.
                    b.Property<Guid?>("MesUnitEntityId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<string>("ReadingDefinitionDisplayText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("readingdef_display_text");

                    b.Property<string>("ReadingDefinitionName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("readingdef_name");

                    // ReadingDefinitionUid is non-nullable and leads both tenant indexes after
                    // TenantId. Id remains the only key.
                    b.Property<Guid>("ReadingDefinitionUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("readingdef_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    // This is the renamed unit_id column. The relationship to units uses
                    // MesUnitEntityId instead, so setting only UnitUid does not put a reading
                    // definition into any unit's ReadingDefs collection.
                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Single-column index on the foreign key column, the same one Up creates as
                    // IX_..._MesUnitEntityId.
                    b.HasIndex("MesUnitEntityId");

                    // Non-unique index for lookups by tenant, reading definition and external id,
                    // in that order.
                    b.HasIndex("TenantId", "ReadingDefinitionUid", "ExternalId");

                    // A second non-unique index that puts InstanceId before ReadingDefinitionUid
                    // and adds FormulaName and MeasurementUnit.
                    b.HasIndex("TenantId", "InstanceId", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            // Stoppages record start and end times, planning and priority data, and planned versus
            // used planned duration. They link to unit and reading definition only by Guid
            // columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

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

                    // Nullable float, while UsedPlannedDurationMilliseconds below is a
                    // non-nullable float. A stoppage can have a used duration without a planned
                    // one.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("float")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // Two start times are kept: the nullable StartedOnSystemTimeUtc in
                    // started_on_system and the required StartedOnUtc in started_on.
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

                    // Required, so every stoppage insert supplies a number, 0 included.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Non-unique index on IsPlanned, Priority and StartedOnUtc, so queries that
                    // filter on planned state and priority can read rows ordered by start time.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Has the same columns as the stoppage table except UsedPlannedDurationMilliseconds,
            // and adds a nullable DurationMilliseconds. Both indexes are repeated, with the same
            // column orders.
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
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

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

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // System status rows are stored in the table lorvilio_mes_status. Unlike most other
            // entities here, they carry no unit or reading definition Guid, only tenant and
            // instance.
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

                    // Nullable, so a status row may exist before any heartbeat time is stored.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // IsOnline is required, while IsPlanned below is nullable.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("bit")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("bit")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Non-unique index. Queries by tenant and start time range can seek on it, and
                    // EndedOnUtc is the third key column.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Test production rows carry a required bit Value per unit and optional index, with
            // start and optional end times.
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
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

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

                    b.Property<bool>("Value")
                        .HasColumnType("bit")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique. Reading definition is not part of this entity, so the index
                    // stops at UnitUid and Index.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // Units have a surrogate Id that reading definitions now reference through
            // MesUnitEntityId, and a separate UnitUid. Units point at devices through
            // MesDeviceEntityId.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // This is the renamed device_id column, now a required Guid with no foreign
                    // key. After Up, existing rows still hold the device row id they held before.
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

                    // No column name, so the column is MesDeviceEntityId, matching the column Up
                    // adds. Nullable, so a unit may belong to no device.
                    b.Property<Guid?>("MesDeviceEntityId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("bit")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("tenant_id");

                    // Required and part of the unit's tenant index. It is not the column that
                    // reading definitions reference.
                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Index on the foreign key column, created by Up as
                    // IX_lorvilio_mes_unit_MesDeviceEntityId.
                    b.HasIndex("MesDeviceEntityId");

                    // Non-unique, so the database does not stop two units sharing tenant, instance
                    // and UnitUid.
                    b.HasIndex("TenantId", "InstanceId", "UnitUid");

                    b.ToTable("lorvilio_mes_unit");
                });

            // Work orders carry device, unit and reading definition Guids, along with order and
            // stock fields and start and end times. None of these Guids is linked by a
            // relationship in this model.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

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

                    // Limited to 50 characters both in the model (HasMaxLength) and in the column
                    // type. Longer values fail on save, and the short width keeps it usable as an
                    // index key.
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
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("bit")
                        .HasColumnName("remove");

                    // Property Source is stored in stock_source. Raw SQL and the model use
                    // different names.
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

                    // Also capped at 50 characters, and the last key column of the six-column work
                    // order index.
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

                    // Non-unique index in this exact order. It serves filters that fix TenantId
                    // first, then DeviceUid, UnitUid and ReadingDefUid, with the two external ids
                    // last.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });

            // Defines the reading-definition-to-unit relationship. Null means there is no
            // navigation on the reading definition side, WithMany names the unit's collection, and
            // the key is MesUnitEntityId. No OnDelete is set, which matches the NoAction key that
            // Up creates.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.HasOne("Lorvilio.Mes.Entities.MesUnitEntity", null)
                        .WithMany("ReadingDefs")
                        .HasForeignKey("MesUnitEntityId");
                });

            // Same pattern for units and devices: the unit holds MesDeviceEntityId, and the device
            // exposes the collection Units.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.HasOne("Lorvilio.Mes.Entities.MesDeviceEntity", null)
                        .WithMany("Units")
                        .HasForeignKey("MesDeviceEntityId");
                });

            // Declares Units as a navigation on the device. With lazy-loading proxies on, it is
            // filled from units whose MesDeviceEntityId equals the device Id, not from device_uid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Navigation("Units");
                });

            // ReadingDefs is filled from reading definitions whose MesUnitEntityId equals the unit
            // Id. Rows that carry that Id only in unit_uid do not appear in it.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Navigation("ReadingDefs");
                });
#pragma warning restore 612, 618
        }
    }
}
