/*
 * Takes away the database links from reading definitions to units and from units to devices, as an
 * Entity Framework Core migration for SQL Server. After Up, rows are tied together only by
 * matching Guid values in device_uid and unit_uid. Up drops the two foreign keys, the indexes that
 * rest on the doomed columns or on external_id, and then the columns themselves. It then widens
 * reading_def.external_id and builds wider lookup indexes. Down runs the same steps in reverse,
 * and BuildTargetModel records the full model of all eleven entities as Up leaves it, with no
 * relationship between any of them.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Lorvilio.Mes.Data;
#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional


namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <summary>
    /// Binds the migration to MesDbContext so the EF tooling applies it only for that context. The
    /// Migration attribute's id string is the value stored in the migrations history table and the
    /// key EF sorts by to decide run order. Renaming it makes EF treat this as a new, unapplied
    /// migration.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825112420_MesDefinitions_RemoveRelations")]
    public class MesDefinitionsRemoveRelations : Migration
    {
        /// <summary>
        /// The order of steps is forced by SQL Server. A column cannot be dropped while a foreign
        /// key or index still uses it, and an nvarchar(max) column cannot be an index key. So the
        /// constraints go first, then every index touching a column about to change, then the
        /// columns. The new indexes come last, once the table shape is final.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Removed first because the MesUnitEntityId column it is built on is dropped further
            // down, and SQL Server rejects dropping a column that a constraint still references.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // After this and the previous drop, no constraint ties a unit to a device or a reading
            // definition to a unit. From here on those relations exist only as equal Guid values,
            // which the database does not check.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // This index covers only MesDeviceEntityId, so it has to go before that column is
            // dropped a few steps below.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // Dropped although all its columns survive. The unit lookup index is rebuilt at the
            // end of Up with device_uid between instance_id and unit_uid, and the old three-column
            // form is not kept beside it.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit");

            // Index on the reading definition's MesUnitEntityId, removed ahead of that column for
            // the same reason as the device one above.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Replaced at the end of Up by a six-column index that adds unit_uid after
            // instance_id. Because EF names indexes after their columns, the new one also gets a
            // new name.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // The only index on external_id. It must go before the column widens to nvarchar(max)
            // below, since SQL Server does not allow an nvarchar(max) column as an index key. Up
            // creates no replacement, and the target model declares no index on ExternalId for
            // reading definitions.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def");

            // Dropping the column discards every device id it held. Down adds the column back but
            // has no way to bring those values back.
            migrationBuilder.DropColumn(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // The stored unit ids are lost here as well, so after a later Down every reading
            // definition has MesUnitEntityId null.
            migrationBuilder.DropColumn(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Widening keeps every existing value, since no stored string can exceed the old
            // 450-character cap. That cap is 900 bytes at two bytes per character, the size EF
            // Core gives string columns used as index keys. With the index above gone, the limit
            // is no longer needed.
            migrationBuilder.AlterColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_reading_def",
                type: "nvarchar(max)",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(450)",
                oldNullable: true);

            // Non-unique, because no unique flag is passed, so several rows may share the same
            // tenant, instance, device and unit values. With device_uid before unit_uid, a query
            // filtering on tenant, instance and device can seek on the leading columns and reach
            // every unit of one device.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid" });

            // Also non-unique. Placing unit_uid right after instance_id keeps all reading
            // definitions of one unit next to each other in the index. formula_name and si_unit
            // can be key columns because the target model keeps both at nvarchar(450).
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });


        }

        /// <summary>
        /// Undoes Up in reverse. The new indexes go first so nothing depends on the columns being
        /// reshaped. Then the shadow columns return and external_id narrows. The old indexes are
        /// rebuilt on the restored columns, and the foreign keys come last, once their columns and
        /// indexes exist.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first so the unit table goes back to the index set it had before Up.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit");

            // The reading definition index from Up goes before its five-column predecessor is
            // recreated further down.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Comes back as a nullable uniqueidentifier with no default, so every existing unit
            // row gets NULL. That is why the foreign key at the end of Down can be created without
            // error: SQL Server does not check null foreign key values against the device table.
            migrationBuilder.AddColumn<Guid>(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                type: "uniqueidentifier",
                nullable: true);

            // Must run before the external_id index below is recreated. If any stored external_id
            // is longer than 450 characters, SQL Server rejects the ALTER because it would
            // truncate data, and Down stops at this step.
            migrationBuilder.AlterColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_reading_def",
                type: "nvarchar(450)",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(max)",
                oldNullable: true);

            // Reading definitions likewise get NULL for their restored unit link, so no link data
            // from before Up is recovered.
            migrationBuilder.AddColumn<Guid>(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                type: "uniqueidentifier",
                nullable: true);

            // EF's IX_table_column naming gives this the same name that Up dropped, so a later Up
            // finds it again.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId");

            // The old three-column unit index. Unlike the one Up builds, it leaves out device_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "unit_uid" });

            // Built on the freshly added column, which holds only NULLs at this point.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId");

            // The five-column predecessor of the index Up creates; it has no unit_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

            // Created only after external_id is back to nvarchar(450) above, since an index key on
            // the nvarchar(max) form would be refused.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

            // Points at lorvilio_mes_unit.id. No onDelete argument is passed, so the
            // MigrationBuilder default of no action applies, and deleting a unit that a reading
            // definition still references is rejected rather than cascaded.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id");

            // This foreign key points at lorvilio_mes_device.id, the Guid primary key, not at
            // device_uid. A value written into MesDeviceEntityId has to be a device row id.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id");

        }

        /// <summary>
        /// Describes the whole model that exists once Up has run and emits no SQL itself. Entities
        /// are named by type-name strings and properties by name and CLR type, so the description
        /// does not depend on the entity classes keeping their current shape. None of the eleven
        /// entities declares a navigation, foreign key or unique index here.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These annotations record the EF Core version that built the model and that
            // lazy-loading proxies are on while change-tracking proxies are off.
            // MaxIdentifierLength 128 is SQL Server's name limit, past which EF shortens generated
            // names. The longest name in Up, the six-column reading_def index, is 94 characters,
            // so it is used as written.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes identity columns seeded at 1 with step 1 the default for integer keys. Every
            // key in this model is a Guid, so no table here gets an identity column.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder, 1L, 1);

            // Alert rows reach their unit and reading definition only through the Guid values in
            // unit_uid and reading_def_uid. The single index on tenant, unit and reading
            // definition is where lookups by that chain can seek. A null schema in ToTable leaves
            // the table in the connection's default schema.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // A Guid key marked ValueGeneratedOnAdd. EF Core supplies the value when a row
                    // is added without one, so inserts through EF need not set it.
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

                    b.Property<bool>("IsArray")
                        .HasColumnType("bit")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("bit")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync are non-nullable bit columns on every entity in this
                    // model, so each row always holds a value for all three. RemoteId, TenantId
                    // and InstanceId, in contrast, are nullable Guids on every entity.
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

                    // Non-unique, since HasIndex is not followed by IsUnique. tenant_id leads, so
                    // a query that does not filter on tenant cannot seek on this index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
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

                    // A nullable bool with a database default of false. When the property is null
                    // at insert, EF leaves the column out of the INSERT and the row stores false.
                    // An explicit true or false is sent as given.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    // Capped at 450 characters because MeasureUnit is a key of this entity's index
                    // below, as is SignalType. The counter status entity stores both as
                    // nvarchar(max) because its index leaves them out.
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

                    // Seven key columns with SliceOn last. For one tenant, unit, reading
                    // definition, index, signal type and measure unit, slices lie in slice_on
                    // order, so a time-range filter on that prefix becomes a range scan.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // Holds the same value trio as the slice entity, current_value, prev_value and a
            // unit-wide key, but indexes only up to Index. Its string columns can therefore stay
            // nvarchar(max).
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("float")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("bit")
                        .HasColumnName("is_pulse");

                    // Left at nvarchar(max), unlike the slice entity's MeasureUnit, because no
                    // index of this entity uses it.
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

                    // The index stops at Index, so lookups by signal type or measure unit scan
                    // within the tenant, unit, reading definition and index prefix.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Devices are identified by device_uid apart from the id key. After Up, a unit is
            // matched to its device only by equal device_uid values; no constraint in this model
            // enforces that match.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    // The property name and the column name differ here, as with
                    // DataCollectorTypeName and collector_type_name. SQL written by hand must use
                    // the column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("collector_type_name");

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

                    // Non-unique, so the database accepts two device rows with the same tenant,
                    // instance and device_uid.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid");

                    b.ToTable("lorvilio_mes_device", (string)null);
                });

            // Matches the table Up leaves behind: no MesUnitEntityId property, ExternalId as
            // nvarchar(max), and the six-column index Up creates.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_id");

                    b.Property<string>("ExternalSignalCategory")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_signal_category");

                    b.Property<string>("ExternalSignalType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_signal_type");

                    // Kept at nvarchar(450) because FormulaName is a key of this entity's index.
                    // Widening it would require dropping that index first, as Up does for
                    // external_id.
                    b.Property<string>("FormulaName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    // Stored in the si_unit column. The index lists it by the property name
                    // MeasurementUnit, while the database index name uses si_unit.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("si_unit");

                    b.Property<bool>("Purge")
                        .HasColumnType("bit")
                        .HasColumnName("purge");

                    b.Property<string>("ReadingDefinitionDisplayText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("readingdef_display_text");

                    b.Property<string>("ReadingDefinitionName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("readingdef_name");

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

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Same columns and order as the index Up creates, so the model and the
                    // database agree after this migration.
                    b.HasIndex("TenantId", "InstanceId", "UnitUid", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def", (string)null);
                });

            // Stoppage rows carry two indexes, one scoped by tenant and one that is not.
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
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    // Non-nullable while PlannedDurationMilliseconds is nullable. Every row must
                    // hold a number here even when no planned duration is stored.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("float")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Leads with is_planned and priority and has no tenant column. A query
                    // filtering on those two can seek here without a tenant filter and read rows
                    // in started_on order.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Same shape as the stoppage entity, including both indexes, except that it adds
            // DurationMilliseconds and lacks UsedPlannedDurationMilliseconds.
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
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // Has no unit or reading definition column, so its rows are scoped only by tenant and
            // instance. It maps to lorvilio_mes_status, a table name that does not follow the
            // entity name.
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

                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetimeoffset")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("bit")
                        .HasColumnName("is_online");

                    // Nullable here, whereas IsPlanned on the stoppage entities is a non-nullable
                    // bit.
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

                    // ended_on is nullable. In an ascending SQL Server index NULL sorts first, so
                    // for equal tenant and start time, rows without an end time come before those
                    // with one.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Unlike the alert entity, whose Value is a string, Value here is a single bit. The
            // index keys on tenant, unit and Index, with no reading definition column.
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

                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // Matches the unit table Up leaves behind: no MesDeviceEntityId, and device_uid joins
            // the index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("config_uid");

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

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("uniqueidentifier")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Same four columns and order as the index Up creates for lorvilio_mes_unit.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid");

                    b.ToTable("lorvilio_mes_unit", (string)null);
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

                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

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

                    // HasMaxLength(50) sets the column to nvarchar(50), but EF Core does not check
                    // lengths before saving. A longer string reaches SQL Server and fails there as
                    // truncation.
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

                    // The property Source is stored in the stock_source column.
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

                    // Also limited to 50 characters, which keeps this column and ExternalId small
                    // enough to be keys of the index below.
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

                    // Six-column non-unique index ending with both 50-character external ids, so
                    // rows sharing tenant, device, unit and reading definition are grouped and can
                    // be sought by their external ids.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
        }
    }
}
