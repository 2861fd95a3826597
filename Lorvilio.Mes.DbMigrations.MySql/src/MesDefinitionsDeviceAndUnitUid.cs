/*
 * Moves the MySQL schema of the MES tables to a new way of linking records. Units now point at
 * devices, and reading definitions at units, through device_uid and unit_uid columns that have no
 * database key. New nullable MesDeviceEntityId and MesUnitEntityId columns carry the only foreign
 * keys. Up removes the two cascading keys and their indexes, renames the old id columns with their
 * values kept, drops address, adds the new columns, and indexes and keys them last; Down walks the
 * same steps backwards. BuildTargetModel states the eleven entity tables as they stand after Up,
 * and its two relationships are the ones Up creates.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// Binds this migration to MesDbContext, so EF applies it only for that context. The id in the
    /// Migration attribute below is what EF sorts migrations by and writes to its history table.
    /// Changing it after the migration has run on a database makes EF treat it as not yet applied
    /// and run Up again.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825111017_MesDefinitions_DeviceAndUnitUid")]
    public class MesDefinitionsDeviceAndUnitUid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The keys go before the indexes because MySQL refuses to drop an index that a foreign
            // key still uses. Down re-creates this key with cascade delete. From this point until
            // the new key is added, deleting a unit leaves its reading definition rows in place.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                table: "lorvilio_mes_reading_def");

            // After this drop and the one above, nothing ties device_id or unit_id to a parent
            // row. That is what allows the renamed columns to hold values that match no id from
            // here on.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                table: "lorvilio_mes_unit");

            // The indexes on the old columns are not re-created under their new names. After Up,
            // neither device_uid on units nor unit_uid on reading definitions has an index, and
            // the target model lists none for them, so a filter on either column alone has no
            // index to use.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit");

            // Down re-creates this index and the one above under these exact names before it
            // re-adds the keys, so the names here and in Down must stay in step.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def");

            // A rename keeps every stored value. device_uid starts out holding exactly what
            // device_id held, and the dropped key had required those values to be ids of rows in
            // lorvilio_mes_device. The new name matches the column of the DeviceUid property of
            // MesUnitEntity in the target model.
            migrationBuilder.RenameColumn(
                name: "device_id",
                table: "lorvilio_mes_unit",
                newName: "device_uid");

            // The same holds here: unit_uid on reading definitions starts out holding the
            // lorvilio_mes_unit.id values the dropped key pointed at. The unit table's own
            // unit_uid column is a separate column.
            migrationBuilder.RenameColumn(
                name: "unit_id",
                table: "lorvilio_mes_reading_def",
                newName: "unit_uid");

            // The target model of this step no longer has Address; without the drop the required
            // column stays and inserts of reading definitions fail.
            migrationBuilder.DropColumn(
                name: "address",
                table: "lorvilio_mes_reading_def");

            // The column is nullable and gets no value, so every existing unit row holds NULL in
            // it, and the key added at the end of Up has no existing row to check. Its PascalCase
            // name comes from the shadow property MesDeviceEntityId, which has no HasColumnName in
            // the target model, so renaming that property would rename the column as well.
            migrationBuilder.AddColumn<Guid>(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // config_uid is new and nullable, so existing units have none, and Down drops it
            // together with any values written after Up. char(36) matches the type every Guid
            // property has in the target model: 32 hex digits plus 4 hyphens make the 36
            // characters of a Guid's text form.
            migrationBuilder.AddColumn<Guid>(
                name: "config_uid",
                table: "lorvilio_mes_unit",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // Like MesDeviceEntityId on the unit table, this column is null for existing rows. Its
            // collation must match lorvilio_mes_unit.id for the key below.
            migrationBuilder.AddColumn<Guid>(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // Reading definitions get their own config_uid with the same type and collation.
            // Nothing in this migration fills it, and Down drops it.
            migrationBuilder.AddColumn<Guid>(
                name: "config_uid",
                table: "lorvilio_mes_reading_def",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // The index is created before the key, so MySQL uses this named index for the key
            // instead of creating one of its own. That lets Down drop it by this name once the key
            // is gone. The name follows EF's IX_table_column pattern and matches
            // HasIndex("MesDeviceEntityId") on MesUnitEntity in the target model.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId");

            // This is the same step for reading definitions; its name matches
            // HasIndex("MesUnitEntityId") on MesReadingDefEntity below.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId");

            // No onDelete is passed, so the key takes MigrationBuilder's default of NoAction.
            // MySQL then refuses to delete a unit while any reading definition's MesUnitEntityId
            // still holds its id, instead of cascading like the key Down restores. A NULL in the
            // column is never checked, and after this step every existing row holds NULL.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id");

            // The same rule holds between units and devices: deleting a device fails while any
            // unit's MesDeviceEntityId holds its id. Together the two keys form a chain from
            // device to unit to reading definition. Removing a device in SQL therefore means first
            // clearing the link columns or deleting the child rows, working from the bottom up.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up from its last step back. The new keys go first because their indexes
            // cannot be dropped while a key still uses them.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // With both keys gone, the indexes on the link columns can be dropped by the names Up
            // gave them.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // This drop discards every MesDeviceEntityId value written since Up. After rollback,
            // the only tie between a unit and its device is device_id, renamed back below.
            migrationBuilder.DropColumn(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // config_uid values are discarded too. A later Up adds the column back empty, so a
            // down-and-up cycle does not bring them back.
            migrationBuilder.DropColumn(
                name: "config_uid",
                table: "lorvilio_mes_unit");

            // MesUnitEntityId and its values go the same way, leaving unit_id as the only link
            // from a reading definition to its unit.
            migrationBuilder.DropColumn(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.DropColumn(
                name: "config_uid",
                table: "lorvilio_mes_reading_def");

            // The rename back keeps the values, so device_id holds whatever device_uid held at
            // rollback. The index and the cascading key below are built on this column, so the
            // rename must come before them.
            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_unit",
                newName: "device_id");

            // This rename restores unit_id the same way. It must also come before the index and
            // the key that Down builds on that column.
            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_reading_def",
                newName: "unit_id");

            // address comes back as a required int with a default of 0, so every existing reading
            // definition gets 0. The values Up dropped are not restored. The default gives rows
            // already present a value for the new NOT NULL column.
            migrationBuilder.AddColumn<int>(
                name: "address",
                table: "lorvilio_mes_reading_def",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // The old indexes are re-created under their old names before the keys. MySQL then
            // uses them for the keys instead of creating its own, and the names match the ones Up
            // drops.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id");

            // This index on unit_id is in place before the key that checks unit_id against
            // lorvilio_mes_unit.id.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id");

            // This step checks each unit_id against lorvilio_mes_unit.id and fails on a reading
            // definition whose value has no matching unit. MySQL commits each schema change on its
            // own, so the steps before a failing one stay applied.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // Re-adding this key checks every existing device_id against lorvilio_mes_device.id.
            // The rollback fails here if any unit row holds a value with no matching device id.
            // With cascade restored, deleting one device also deletes its units and, through the
            // key above, every reading definition of those units.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The annotations record settings of the model this step targets. The Proxies entries
            // record lazy-loading proxies switched on and change-tracking proxies switched off.
            // MaxIdentifierLength 64 is MySQL's limit on names, beyond which EF shortens the names
            // it generates. FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId is
            // 3+24+1+17+1+15 = 61 characters and
            // FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId is 58, so both keys Up
            // adds keep their full names.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alerts, like the counter, stoppage, test production and work order tables below,
            // refer to units and reading definitions only through Guid columns such as unit_uid
            // and reading_def_uid. The model declares no relationship for them, so the database
            // neither checks those values nor cascades deletes to these rows.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // Each table is keyed on a char(36) Guid id marked ValueGeneratedOnAdd. EF
                    // therefore assigns a new Guid when an entity is added with its key unset,
                    // rather than expecting the database to produce one.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    // DateTimeOffset values are stored in datetime(6), which keeps six fractional
                    // digits of seconds and has no offset part. The seventh digit of a .NET tick
                    // (100 ns) is not stored, so a value read back can differ from the one written
                    // by less than a microsecond.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Every table in this model carries the same required purge, remove and sync
                    // flags. The flags have no column default, so EF writes false on insert for
                    // any flag left unset on the entity.
                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    // tenant_id is nullable on every table here, and a filter such as TenantId =
                    // value never matches rows where it is NULL.
                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // MySQL uses a composite index only from its leftmost column on. This one
                    // serves lookups that give TenantId, then optionally UnitUid, then
                    // ReadingDefUid. A query on UnitUid alone cannot seek in it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // ExcludeFromOee is nullable in code but has a column default of false plus
                    // ValueGeneratedOnAdd. When an insert leaves it null, EF omits the column and
                    // MySQL stores false. The same setup repeats on counter status, reading
                    // definitions, stoppages and stoppage slices.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("signal_type");

                    // SliceOn is the last of the seven members of the index below. A lookup can
                    // seek on it only when the six columns before it are all fixed by equality;
                    // for example, given TenantId, UnitUid, ReadingDefUid, Index, SignalType and
                    // MeasureUnit, a SliceOn range is a single index range. Index is nullable, and
                    // rows with NULL there need IS NULL to be matched.
                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("double")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // MySQL cannot index a longtext column without a prefix length, so MeasureUnit
                    // and SignalType are varchar(255) in this table. The same names are longtext
                    // in lorvilio_mes_counter_status, where they are not indexed.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("longtext")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index has the same first three members as the alert index, followed by
                    // Index. Like every index in this model, it is not unique, so two status rows
                    // with the same tenant, unit, reading definition and Index are both stored.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // The property DataCollectorType maps to the column collector_type, and
                    // DataCollectorTypeName maps to collector_type_name. SQL written by hand must
                    // use the column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("longtext")
                        .HasColumnName("collector_type_name");

                    // The device's own device_uid is separate from its id. Units now have a
                    // device_uid column as well, but the only database link from a unit to a
                    // device is MesDeviceEntityId, which points at id, not at this column.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("longtext")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("longtext")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // The index leads with TenantId, then InstanceId, so looking up a device by
                    // DeviceUid alone cannot seek in it.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid");

                    b.ToTable("lorvilio_mes_device");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // ExternalId, FormulaName and MeasurementUnit are varchar(255), while the
                    // other strings of this entity are longtext. These three are the string
                    // members of the two composite indexes below.
                    b.Property<string>("ExternalId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_id");

                    b.Property<string>("ExternalSignalCategory")
                        .HasColumnType("longtext")
                        .HasColumnName("external_signal_category");

                    b.Property<string>("ExternalSignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("external_signal_type");

                    b.Property<string>("FormulaName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // The property MeasurementUnit maps to the column si_unit, and the
                    // ReadingDefinition properties below map to readingdef_ columns. SQL written
                    // by hand must use the column names.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("si_unit");

                    // This is a shadow foreign key with no column name set, so its column is named
                    // MesUnitEntityId, the name Up uses. Being nullable makes the relationship to
                    // units optional.
                    b.Property<Guid?>("MesUnitEntityId")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<string>("ReadingDefinitionDisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("readingdef_display_text");

                    b.Property<string>("ReadingDefinitionName")
                        .HasColumnType("longtext")
                        .HasColumnName("readingdef_name");

                    b.Property<Guid>("ReadingDefinitionUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("readingdef_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    // UnitUid is required here, while MesUnitEntityId is optional. After Up, every
                    // existing row has UnitUid set from the renamed unit_id and MesUnitEntityId
                    // set to NULL.
                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This is the index Up creates as IX_lorvilio_mes_reading_def_MesUnitEntityId,
                    // and it backs the foreign key to units.
                    b.HasIndex("MesUnitEntityId");

                    b.HasIndex("TenantId", "ReadingDefinitionUid", "ExternalId");

                    // ReadingDefinitionUid appears in both composite indexes, but behind TenantId
                    // and, in this one, InstanceId, so a lookup must give those columns first to
                    // seek on it.
                    b.HasIndex("TenantId", "InstanceId", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // UsedPlannedDurationMilliseconds is required, so every insert writes a value
                    // (0 when unset), while PlannedDurationMilliseconds may be null.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index leads with IsPlanned and Priority and has no tenant column. It
                    // serves queries that fix both values across all tenants and can return those
                    // rows in StartedOnUtc order. The stoppage slice table has the same pair of
                    // indexes.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Slices have the stoppage columns except UsedPlannedDurationMilliseconds, and
                    // add a nullable DurationMilliseconds of their own.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc maps to heartbeat_on, and EndedOnUtc to ended_on, as on the
                    // other tables. The Utc suffix appears only in property names.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Unlike alerts, counters and stoppages, this table has no unit or reading
                    // definition column. Its index leads with TenantId and then the start time, so
                    // range queries on StartedOnUtc within one tenant can seek, while EndedOnUtc
                    // only narrows rows inside that range.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    // The table name lorvilio_mes_status does not follow the entity name, so
                    // queries and scripts must use this name.
                    b.ToTable("lorvilio_mes_status");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Test production rows carry a unit but no reading definition column, so this
                    // index goes from UnitUid straight to Index.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // ConfigUid matches the config_uid column Up adds to this table. It holds null
                    // for every unit that existed before Up.
                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // DeviceUid maps to the device_uid column Up renamed from device_id. No
                    // relationship is declared on it, so EF does not use it to load a device.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("longtext")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // This is a shadow foreign key with no column name set, so its column is named
                    // MesDeviceEntityId, as in Up. Being nullable makes a unit's device optional.
                    b.Property<Guid?>("MesDeviceEntityId")
                        .HasColumnType("char(36)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    b.HasIndex("MesDeviceEntityId");

                    // The unit's own UnitUid is indexed only as the last member after TenantId and
                    // InstanceId.
                    b.HasIndex("TenantId", "InstanceId", "UnitUid");

                    b.ToTable("lorvilio_mes_unit");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    // DeviceUid has a column default and ValueGeneratedOnAdd, so EF leaves it out
                    // of an insert while the property still holds its CLR default, and MySQL fills
                    // the column from its default.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) is what gives this column the type varchar(50). EF does not
                    // check the length when saving, so a longer value reaches MySQL, which rejects
                    // or truncates it depending on its sql_mode. StockExternalId below has the
                    // same limit.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("longtext")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // The property Source maps to the column stock_source, not to a column named
                    // source.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<double?>("StockCycle")
                        .HasColumnType("double")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_type");

                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This six-column index has the widest set of link columns in the model.
                    // ExternalId and StockExternalId are varchar(50), so they can sit in it. Since
                    // no index here is unique, two work orders with equal values in all six
                    // columns are both stored.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });

            // Relationships are configured in a second pass, after every entity's properties.
            // HasOne with null gives reading definitions no navigation back to their unit, while
            // the unit side gets the ReadingDefs collection. HasForeignKey ties the relationship
            // to the shadow column MesUnitEntityId, not to UnitUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.HasOne("Lorvilio.Mes.Entities.MesUnitEntity", null)
                        .WithMany("ReadingDefs")
                        .HasForeignKey("MesUnitEntityId");
                });

            // Units relate to devices the same way: no navigation from unit to device, a Units
            // collection on the device, and MesDeviceEntityId as the key, not DeviceUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.HasOne("Lorvilio.Mes.Entities.MesDeviceEntity", null)
                        .WithMany("Units")
                        .HasForeignKey("MesDeviceEntityId");
                });

            // Navigation marks Units as the collection side of the relationship above. With
            // lazy-loading proxies switched on in the annotations, reading the collection on a
            // tracked device loads its units on first access.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Navigation("Units");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    // ReadingDefs is filled from rows whose MesUnitEntityId equals the unit's id.
                    // Reading definitions that only have unit_uid set, as every row carried over
                    // by Up does, do not appear in it.
                    b.Navigation("ReadingDefs");
                });
#pragma warning restore 612, 618
        }
    }
}
