/*
 * Changes the SQLite schema so that units no longer reference devices, and reading definitions no
 * longer reference units, through foreign-key columns. After the change, the unconstrained Guid
 * columns device_uid and unit_uid sit inside two new composite indexes. Up removes the two foreign
 * keys, the indexes and columns they used, and three composite indexes, then creates the two wider
 * indexes. Down undoes each of those steps in mirror order. BuildTargetModel only describes
 * entities, columns and indexes as they stand once Up has run, with no relationships between
 * entities. EF Core matches the class to MesDbContext through its attributes and calls Up or Down
 * while migrating.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext. The Migration attribute gives
    /// the identifier that EF sorts migrations by and writes to its history table once Up succeeds.
    /// Changing that string makes EF treat the migration as not yet applied and run it again.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825112431_MesDefinitions_RemoveRelations")]
    public class MesDefinitionsRemoveRelations : Migration
    {
        /// <summary>
        /// Runs in dependency order: constraints first, then indexes, then columns, then the new
        /// indexes. Each foreign key references its column and an index covers it, so dropping
        /// either column while its constraint or index still exists would fail and abort the
        /// migration.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite cannot drop a constraint from an existing table. The EF Core SQLite provider
            // therefore carries out this call, and the later column drops, by rebuilding the
            // table: it creates a new table, copies the rows across and renames it.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Both links are dropped before any index, so neither is still enforced while its
            // index and column are being removed.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // This index covers only MesDeviceEntityId, so it has to go before that column is
            // dropped further down.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // The replacement index created below shares the leading tenant_id and instance_id
            // columns but puts device_uid before unit_uid. A query on tenant_id, instance_id and
            // unit_uid without device_uid can then seek only on the first two columns of the new
            // index.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit");

            // This index covers only MesUnitEntityId, so it is dropped before that column.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // The replacement index below inserts unit_uid after instance_id. A lookup by
            // tenant_id, instance_id and readingdef_uid without unit_uid can afterwards seek only
            // on the first two columns.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // This index has no replacement. Afterwards a lookup by tenant_id, readingdef_uid and
            // external_id can seek only on tenant_id, the leading column of the new
            // reading-definition index.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def");

            // Any values held in this column are lost here. Down re-adds the column empty rather
            // than restoring them.
            migrationBuilder.DropColumn(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // Same as the unit column above: the values go with the column, and this is safe only
            // now that both the constraint and the index are gone.
            migrationBuilder.DropColumn(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Neither created index is unique, so rows with duplicate key tuples stay allowed. The
            // name is the one EF derives from the table and its column names, IX_ followed by the
            // table and the columns joined by underscores. It therefore matches the index
            // MesUnitEntity declares in BuildTargetModel.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid" });

            // Column order decides which queries can seek. With tenant_id, instance_id and
            // unit_uid leading, all reading definitions of one unit within a tenant and instance
            // come from a seek on three columns. readingdef_uid, formula_name and si_unit then
            // narrow that range further.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Reverses Up in mirror order: drop the new indexes, restore the columns, recreate the old
        /// indexes, and add the foreign keys last, because a constraint needs its column to exist.
        /// The columns come back nullable and empty. Every existing row therefore holds NULL in
        /// them, and no unit or reading definition is linked again until values are written.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The indexes created last in Up are dropped first here, before the columns and
            // indexes of the earlier layout return.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Guids are stored as TEXT, like every Guid column in this schema. The column is
            // nullable because SQLite can add a NOT NULL column to a table that already has rows
            // only if a non-null default is given, and none is given here.
            migrationBuilder.AddColumn<Guid>(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                type: "TEXT",
                nullable: true);

            // Same shape as MesDeviceEntityId above, on the reading-definition table, with NULL in
            // every existing row.
            migrationBuilder.AddColumn<Guid>(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: true);

            // Indexes on the restored columns are created before the foreign keys that use those
            // columns.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId");

            // Restores the three-column unit index that Up dropped, with the same name and column
            // order, tenant_id, instance_id, unit_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "unit_uid" });

            // Index over the restored MesUnitEntityId column, mirroring the one Up dropped.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId");

            // Restores the earlier reading-definition index, which leaves out unit_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

            // Restores the index that Up dropped with no replacement, keyed by tenant_id,
            // readingdef_uid and external_id.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

            // No onDelete is passed, so MigrationBuilder uses ReferentialAction.NoAction. The
            // database neither cascades a delete of a unit row to reading definitions nor sets
            // their reference to NULL. Under SQLite this is also done by rebuilding the table.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id");

            // The same rule holds for the unit-to-device link. Because the restored column is NULL
            // in every row, the constraint accepts existing data.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id");
        }

        /// <summary>
        /// Builds only metadata, with no SQL coming from it: eleven entity types, each mapped to a
        /// lorvilio_mes_ table with a Guid key named id and explicit snake_case column names. No
        /// HasOne or HasMany appears between them, which matches the removal of both foreign keys
        /// in Up. Indexes declared here by property names yield the same database names as those Up
        /// creates.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Model-wide proxy settings: change-tracking proxies and their equality checks are off
            // and lazy-loading proxies are on.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // An alert names its unit and reading definition only by the Guid values in unit_uid
            // and reading_def_uid. No constraint ties them to lorvilio_mes_unit or
            // lorvilio_mes_reading_def, so the database accepts Guids that match no row.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key makes EF create the Guid on the client
                    // when an added entity's Id is unset, so inserts need not supply it.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    // Times are long values in INTEGER columns. The Utc suffix of the property is
                    // not part of the column name, so raw SQL must use ended_on and started_on.
                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // SQLite has no boolean type, so bool is stored as INTEGER 0 or 1.
                    // Non-nullable bool columns such as is_array, purge, remove and sync are NOT
                    // NULL, while bool? ones such as is_unit_on accept NULL.
                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    // ReadingDefUid and UnitUid are required, while TenantId and InstanceId are
                    // nullable. A row with NULL tenant_id is never matched by a filter tenant_id =
                    // @t, even though tenant_id leads the index below.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    // Non-unique composite index. A query on tenant_id and unit_uid seeks on the
                    // first two columns. A query on unit_uid alone cannot seek here, because
                    // tenant_id comes first.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slices share the unit and reading-definition columns of alerts and add
            // value, previous value and anomaly columns, all REAL.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // On insert, when this bool? is null, EF leaves the column out and SQLite
                    // stores the default 0. An explicit true or false is written as given. A row
                    // saved with null therefore reads back as false, not null.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("TEXT")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // measure_unit is nullable TEXT yet sits in the index below, where NULL values
                    // group together and are not matched by equality filters.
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

                    b.Property<long>("ReceivedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<long>("SliceOn")
                        .HasColumnType("INTEGER")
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

                    // Seven columns in this order. A filter on tenant_id, unit_uid and
                    // reading_def_uid seeks on three of them, while a filter on slice_on alone
                    // cannot seek on this index at all.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // The index covers tenant_id, unit_uid, reading_def_uid and index. It is not unique,
            // so several rows may share those four values.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // ResetOn and UpdatedOn are nullable INTEGER times, so a row may carry
                    // neither.
                    b.Property<long?>("ResetOn")
                        .HasColumnType("INTEGER")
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

                    b.Property<long?>("UpdatedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // In this model no foreign key refers to device rows. Units keep the device's Guid in
            // their own device_uid column, which nothing ties to this table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    // Property and column names differ here: DataCollectorType is stored in
                    // collector_type and DataCollectorTypeName in collector_type_name. Raw SQL
                    // must use the column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("TEXT")
                        .HasColumnName("collector_type_name");

                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // tenant_id, instance_id and device_uid match the first three columns of the
                    // new unit index, so the same leading filter can seek in both tables.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid");

                    b.ToTable("lorvilio_mes_device");
                });

            // Keeps the UnitUid property that the new index covers and has no MesUnitEntityId
            // property, in step with the column Up drops.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<string>("ExternalSignalCategory")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_signal_category");

                    b.Property<string>("ExternalSignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_signal_type");

                    b.Property<string>("FormulaName")
                        .HasColumnType("TEXT")
                        .HasColumnName("formula_name");

                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // MeasurementUnit is stored in si_unit, the column name that the index created
                    // in Up lists.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("si_unit");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<string>("ReadingDefinitionDisplayText")
                        .HasColumnType("TEXT")
                        .HasColumnName("readingdef_display_text");

                    b.Property<string>("ReadingDefinitionName")
                        .HasColumnType("TEXT")
                        .HasColumnName("readingdef_name");

                    // ReadingDefinitionUid maps to readingdef_uid without an underscore between
                    // reading and def. That differs from the reading_def_uid column the other
                    // tables use for the same kind of value.
                    b.Property<Guid>("ReadingDefinitionUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("readingdef_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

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

                    // The same columns and order as the index Up creates. EF turns these property
                    // names into column names, for example MeasurementUnit into si_unit, and
                    // derives the identical index name from them.
                    b.HasIndex("TenantId", "InstanceId", "UnitUid", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            // Stoppages carry both a required start time and an optional one, plus two
            // planned-duration columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("REAL")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // started_on is required and started_on_system is nullable, so a row may carry
                    // only the first of the two start times.
                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    // NOT NULL REAL, unlike the nullable planned_duration_milliseconds, so every
                    // stoppage row holds a value here.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Serves filters on the planned flag and priority. For example, is_planned = 1
                    // and priority = 2 ordered by started_on seeks on the first two columns and
                    // reads started_on already in order.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Same columns and both indexes as MesStoppageEntity, except that
            // used_planned_duration_milliseconds is absent and duration_milliseconds is added.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("REAL")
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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

            // Mapped to lorvilio_mes_status, a table name not built from the entity name. Unlike
            // most entities here, it has no unit_uid or reading-definition column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<long?>("HeartbeatOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // A filter such as tenant_id = @t and started_on >= @a seeks on the first two
                    // columns. ended_on can then be tested from the index entries themselves.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // Value here is a required bool stored as INTEGER, while alerts keep value as TEXT and
            // counter slices as REAL. A column named value therefore holds a different type in
            // each table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    b.Property<bool>("Value")
                        .HasColumnType("INTEGER")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Index on tenant_id, unit_uid and index, with no reading-definition column,
                    // unlike the alert and counter tables.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            // Has no MesDeviceEntityId property, in step with the column Up drops. DeviceUid is a
            // required Guid with no constraint to lorvilio_mes_device.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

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

                    // Same columns and order as the index Up creates. For instance, all units of
                    // one device within a tenant and instance come from a seek on the first three
                    // columns.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid");

                    b.ToTable("lorvilio_mes_unit");
                });

            // Work orders carry unit and reading-definition Guids like the other unit-scoped
            // tables, plus device_uid and stock columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // ValueGeneratedOnAdd with a column default means that when DeviceUid still
                    // holds its CLR default on insert, EF omits the column and SQLite fills in the
                    // column default instead.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) is recorded in the model, but the column type stays TEXT
                    // and SQLite does not enforce declared lengths. Longer values are stored
                    // unchanged unless something outside the database checks them.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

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

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // The Source property maps to stock_source, so raw SQL must use the column
                    // name.
                    b.Property<string>("Source")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_source");

                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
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

                    // Same 50-character model limit as external_id, and likewise not enforced by
                    // SQLite.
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

                    // Starts with tenant_id and device_uid, unlike the alert, counter, stoppage
                    // and test-production indexes, which leave out device_uid. Both external
                    // identifiers come last, so a lookup by external_id alone cannot seek here.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
