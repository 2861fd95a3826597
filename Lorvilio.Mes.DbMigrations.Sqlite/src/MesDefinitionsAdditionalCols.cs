/*
 * Renames the key and label columns of the SQLite MES definition tables and gives each reading
 * definition a device reference. Up first drops the composite reading-definition index. It then
 * renames the unit, reading-definition and device identifier columns to uid and shortens the
 * reading-definition name, display text and signal columns. Last, it adds a non-null device_uid
 * column and builds a new composite index that includes it. Down undoes these steps in reverse,
 * removing the new index and column first so the old index can be rebuilt over the restored names.
 * BuildTargetModel issues no SQL; it records how the entities map once Up has run.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext only. EF Core applies migrations
    /// in the order of the ID given in the Migration attribute, and records that ID in its
    /// migrations history table once Up completes. Changing the ID makes an already migrated
    /// database see this step as pending again.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825144511_MesDefinitions_AdditionalCols")]
    public class MesDefinitionsAdditionalCols : Migration
    {
        /// <summary>
        /// Applies the renames and the new device reference. Renames relabel columns in place and
        /// do not copy data. For example, values stored under readingdef_name before this step are
        /// read back as name afterwards, and values under external_signal_type come back as
        /// signal_type.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // naming changes
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // In the target model each table's own identifier is called uid. Columns named
            // unit_uid remain in the other tables, lorvilio_mes_reading_def among them, so after
            // this step unit_uid never names the unit table's own column.
            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_unit",
                newName: "uid");

            // Only the index name changes: the index still covers the same columns, one of which
            // is now called uid. The new name matches the name EF Core derives from the table and
            // column names for the unit index in the target model. If the two names differed, the
            // next generated migration would try to rename the index again.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid");

            // This rename runs after the composite index that listed readingdef_uid was dropped at
            // the start of Up. The replacement index is created only at the end, once every column
            // it lists exists under its final name.
            migrationBuilder.RenameColumn(
                name: "readingdef_uid",
                table: "lorvilio_mes_reading_def",
                newName: "uid");

            // These four renames keep each value under the property it was written for: the
            // definition's name and display text, and the external signal type and category.
            // Each target name must be free in this table when its rename runs.
            migrationBuilder.RenameColumn(
                name: "readingdef_name",
                table: "lorvilio_mes_reading_def",
                newName: "name");

            migrationBuilder.RenameColumn(
                name: "readingdef_display_text",
                table: "lorvilio_mes_reading_def",
                newName: "display_text");

            // This column takes the label signal_type, which the entity maps as SignalType.
            migrationBuilder.RenameColumn(
                name: "external_signal_type",
                table: "lorvilio_mes_reading_def",
                newName: "signal_type");

            migrationBuilder.RenameColumn(
                name: "external_signal_category",
                table: "lorvilio_mes_reading_def",
                newName: "signal_category");

            // After this step the device table's own identifier is uid, while lorvilio_mes_unit
            // keeps device_uid and lorvilio_mes_reading_def gains one below. Those are different
            // tables, so the later AddColumn does not depend on this rename to avoid a name clash.
            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_device",
                newName: "uid");

            // Like the unit index rename above, this keeps the stored index name equal to the one
            // the target model derives for the device table's tenant, instance and uid index.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_uid");

            // The column is NOT NULL, so SQLite requires a non-null default when it is added to a
            // table that may already hold rows. Every existing reading definition therefore
            // receives the default given here. It keeps that value until application code writes a
            // real device reference.
            migrationBuilder.AddColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // The index is not unique, so duplicate combinations are allowed. Its column order
            // matters for lookups: a query filtering on tenant_id, instance_id and device_uid can
            // use the leading three columns. A query filtering on tenant_id and device_uid but not
            // instance_id can use only the tenant_id part. This list must stay equal to the
            // HasIndex call on the reading-definition entity in the target model.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Reverts Up step by step in reverse order. Anything removed here cannot be recovered by
        /// running Up again, so device references in reading definitions are lost on a round trip.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The new index lists device_uid, so it has to go before that column is dropped. It
            // also lists uid, which is renamed back further down.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Dropping the column discards every device reference stored in reading definitions. A
            // later Up fills the column with its default again rather than the earlier values.
            migrationBuilder.DropColumn(
                name: "device_uid",
                table: "lorvilio_mes_reading_def");

            // Restores the unit table's identifier name. The index rename that follows only
            // relabels the index that covers this column.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_unit",
                newName: "unit_uid");

            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid");

            // This has to run before the CreateIndex at the end of Down, which lists
            // readingdef_uid by its old name.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_uid");

            // Moves the signal columns back to their prefixed names. Only lorvilio_mes_reading_def
            // is touched; the signal_type columns of the counter tables keep their name.
            migrationBuilder.RenameColumn(
                name: "signal_type",
                table: "lorvilio_mes_reading_def",
                newName: "external_signal_type");

            migrationBuilder.RenameColumn(
                name: "signal_category",
                table: "lorvilio_mes_reading_def",
                newName: "external_signal_category");

            // Each label goes back to the column it came from. Only the labels change, so the
            // relative order among these renames only matters for name clashes.
            migrationBuilder.RenameColumn(
                name: "name",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_name");

            migrationBuilder.RenameColumn(
                name: "display_text",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_display_text");

            // Restores device_uid as the device table's own identifier column. The
            // reading-definition column of that name was already dropped earlier in Down, and the
            // two live in different tables anyway.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_device",
                newName: "device_uid");

            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid");

            // Rebuilds the composite index without device_uid, over columns that now carry their
            // old names again. It runs last because readingdef_uid exists only after the rename
            // above.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Describes the complete model as it stands once Up has run, including tables this
        /// migration does not alter. Any change to an entity mapping belongs in a new migration,
        /// not in this method.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Alert rows are keyed by Id. They are indexed by tenant, unit and reading definition,
            // without the instance column that the definition tables include in their indexes.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // With ValueGeneratedOnAdd on a Guid key, EF Core creates a new Guid on the
                    // client when an entity is added with its key left at the default. The
                    // database never generates it. The same pattern holds for the Id key of every
                    // entity in this model.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Durations are stored as REAL doubles in milliseconds and may be null, while
                    // start and end moments are INTEGER longs. Note that the EndedOnUtc property
                    // maps to a column simply called ended_on.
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

                    // The SQLite provider stores each bool as an INTEGER holding 0 or 1. Nullable
                    // flags such as IsUnitOn can also be NULL, which is distinct from 0.
                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // The Purge, Remove and Sync flags, together with RemoteId, TenantId and
                    // InstanceId, appear on every entity in this model with identical column
                    // names.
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

                    // The column named value has a different type in each table: TEXT here, REAL
                    // in counter slices and INTEGER (bool) in test production. Code that reads it
                    // must use the entity's own type.
                    b.Property<string>("Value")
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // Counter slices share the identifying columns of counter status. They add
            // slice-specific fields such as SliceOn, ReceivedOn, anomaly values, a hint and a
            // trigger source.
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

                    // ExcludeFromOee has a database default of false, and ValueGeneratedOnAdd
                    // makes EF Core omit the column on insert when the property is null. Inserting
                    // with null therefore stores false, while true or false are written as given.
                    // The same mapping appears on every entity that has this property.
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

                    // This signal_type column belongs to the counter-slice table and was already
                    // named so. The signal renames in Up and Down touch only
                    // lorvilio_mes_reading_def.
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

                    // This seven-column index is not unique. For example, a lookup by tenant and
                    // unit alone can use its first two columns. A lookup by reading definition
                    // without tenant and unit cannot use it for seeking.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // Counter status mirrors the slice's identifying columns, indexed by tenant, unit,
            // reading definition and Index. It keeps nullable ResetOn and UpdatedOn moments
            // instead of slice timestamps.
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

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Device rows carry their own identifier in Uid, which maps to the column renamed to
            // uid in Up.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    // The property names differ from the column names here: DataCollectorType maps
                    // to collector_type and DataCollectorTypeName to collector_type_name. Queries
                    // written in raw SQL must use the column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("TEXT")
                        .HasColumnName("collector_type_name");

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

                    b.Property<Guid>("Uid")
                        .HasColumnType("TEXT")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // EF Core derives this index's name from the table and the tenant_id,
                    // instance_id and uid columns. That yields the name Up gives the device index
                    // by RenameIndex.
                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device", (string)null);
                });

            // This is the entity whose table this migration reshapes. Its Name, DisplayText,
            // SignalType, SignalCategory and Uid map to the renamed columns, and DeviceUid maps to
            // the added one.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("config_uid");

                    // DeviceUid is a non-nullable Guid, matching the NOT NULL column added in Up.
                    // Rows that existed before Up hold the column default until they are updated.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_text");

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

                    b.Property<string>("FormulaName")
                        .HasColumnType("TEXT")
                        .HasColumnName("formula_name");

                    b.Property<long>("InsertedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // MeasurementUnit maps to the si_unit column, which is why the composite index
                    // lists si_unit while HasIndex below names MeasurementUnit.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("si_unit");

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

                    b.Property<string>("SignalCategory")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("TEXT")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // The property order here gives the same column order as the CreateIndex in
                    // Up. If the two ever diverge, the next generated migration rebuilds the
                    // index.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def", (string)null);
                });

            // Stoppages carry two indexes: one by planned flag, priority and start time, and one
            // by tenant, unit and reading definition. Either can serve a query that filters on its
            // leading columns.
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

                    // Two start moments are kept. StartedOnUtc maps to started_on and is required,
                    // while StartedOnSystemTimeUtc maps to started_on_system and may be null.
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

                    // UsedPlannedDurationMilliseconds is a required REAL, unlike the nullable
                    // PlannedDurationMilliseconds above. Rows must always hold a number for it.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // Stoppage slices share the stoppage columns and both of its indexes. They add a
            // nullable DurationMilliseconds, and they have no UsedPlannedDurationMilliseconds
            // column.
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

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // System status rows have no unit or reading-definition columns. They map to the table
            // lorvilio_mes_status and are indexed by tenant, start and end.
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

                    // Because ended_on is nullable, rows still open (with a NULL end) sort
                    // together within a tenant and start time in this index.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Test production periods store their Value as a bool in an INTEGER column and are
            // indexed by tenant, unit and Index.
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

                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // Unit rows keep a required device_uid alongside their own uid. The index orders them
            // by tenant, instance, device and then uid, matching the name given by RenameIndex in
            // Up.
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

                    b.Property<Guid>("Uid")
                        .HasColumnType("TEXT")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit", (string)null);
                });

            // Work orders reference device, unit and reading definition by Guid. Stock-related
            // fields sit in the same row as order fields, with the IsStock and IsWorkOrder flags
            // alongside them.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // DeviceUid carries a database default and ValueGeneratedOnAdd. EF Core omits
                    // the column on insert while the property still holds the CLR default for
                    // Guid, and the database default then applies.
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

                    // HasMaxLength(50) is recorded in the model, but SQLite does not enforce a
                    // length on TEXT columns. Longer values are stored unless application code
                    // checks them. The same applies to StockExternalId.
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

                    // The Source property maps to the stock_source column, unlike most properties,
                    // whose column name follows the property name.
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

                    // This index leads with tenant and device, then unit and reading definition,
                    // and ends with the two external ids. A lookup by external id alone cannot
                    // seek on it.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
