/*
 * Up removes two database-level links, from lorvilio_mes_reading_def to lorvilio_mes_unit and from
 * lorvilio_mes_unit to lorvilio_mes_device, along with their Guid link columns and the indexes on
 * those columns. It also widens reading_def.external_id from varchar(255) to longtext, and it
 * replaces the old composite lookup indexes with versions that carry the parent's uid: device_uid
 * on units and unit_uid on reading definitions. Down undoes those steps in reverse order and
 * restores the old names, but the dropped link values come back as NULL. BuildTargetModel
 * describes the model that holds once Up has run. In that model no entity declares a relationship,
 * so tables refer to each other only through Guid uid columns that MySQL does not check. Within
 * each method the order of operations matters, because MySQL ties indexes to foreign keys and
 * cannot index a longtext column without a prefix length.
 */
#nullable disable
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825112436_MesDefinitions_RemoveRelations")]
    public class MesDefinitionsRemoveRelations : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both foreign keys are dropped before anything else. MySQL refuses to drop an index
            // that a foreign key constraint still depends on, and it refuses to drop a column that
            // a constraint still uses. Moving the index or column drops above these two calls
            // would make Up fail part-way through.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // After this constraint is gone, a unit's device is known only through the device_uid
            // value. MySQL no longer checks that value against lorvilio_mes_device.id. The
            // composite index that Up creates last puts device_uid into the unit lookup path.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // This is the index backing the foreign key on MesDeviceEntityId. It can only be
            // dropped now that the constraint above no longer needs it. The name must match
            // exactly the one that Down recreates before it re-adds the constraint.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // This three-column index is replaced by the four-column one created at the end of Up,
            // which inserts device_uid between instance_id and unit_uid. A worked case: a lookup
            // on tenant_id, instance_id and unit_uid without device_uid can use only the first two
            // columns of the new index, because MySQL uses index columns left to right and stops
            // at the first one not matched.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit");

            // This is the index backing the reading_def to unit foreign key. Dropping the
            // constraint first frees it to be dropped here.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // The name is exactly 64 characters long. Counted: "IX_" is 3,
            // "lorvilio_mes_reading_def_" brings it to 28, "tenant_id_instance_id_" to 50,
            // "readingdef_ui" to 63, and "~" makes 64. That matches the model's
            // MaxIdentifierLength of 64, and DropIndex needs the stored name character for
            // character. The index's columns reappear in the new index with unit_uid added after
            // instance_id.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_ui~",
                table: "lorvilio_mes_reading_def");

            // This index contains external_id, so it has to be gone before the column is altered
            // to longtext. MySQL cannot keep a longtext column in an index without a prefix
            // length, so altering the column first would fail. Up does not rebuild this index,
            // which leaves external_id on this table without an index afterwards.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def");

            // Dropping the column discards every stored value. Down adds the column back empty, so
            // the link data cannot be restored by rolling back.
            migrationBuilder.DropColumn(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            // The constraint and index on MesUnitEntityId are already gone by this point, so MySQL
            // allows the column to be dropped. As with the unit column, the values are lost.
            migrationBuilder.DropColumn(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Only the column type changes here. Nullability stays true, and the utf8mb4 character
            // set appears on both the old and new side, so the charset is carried over unchanged.
            // Every existing varchar(255) value fits in longtext, so no data is lost in this
            // direction.
            migrationBuilder.AlterColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_reading_def",
                type: "longtext",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "varchar(255)",
                oldNullable: true)
                .Annotation("MySql:CharSet", "utf8mb4")
                .OldAnnotation("MySql:CharSet", "utf8mb4");

            // No unique flag is passed, so duplicate (tenant_id, instance_id, device_uid,
            // unit_uid) tuples are still allowed. The order of columns decides which lookups
            // benefit. A query that matches tenant_id, instance_id and device_uid can use three
            // columns of the index. A query that also matches unit_uid can use all four.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid" });

            // This name is also cut to 64 characters and ends in "~", so Down must drop it under
            // exactly this spelling. The new index puts unit_uid between instance_id and
            // readingdef_uid. A lookup that gives tenant, instance and readingdef_uid without
            // unit_uid can therefore use only the first two columns. Like the unit index, it is
            // not unique.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_read~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down starts from Up's last steps. The two indexes Up created are removed before the
            // older ones are rebuilt.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit");

            // The truncated 64-character name has to match the one Up created, or MySQL reports
            // that the index does not exist.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_read~",
                table: "lorvilio_mes_reading_def");

            // The column comes back nullable and with no default, so every existing row receives
            // NULL, and the foreign key added at the end of Down accepts those NULLs. For that
            // constraint to be created, MySQL requires this char column's character set and
            // collation to match those of the referenced lorvilio_mes_device.id column. That is
            // why the collation is stated explicitly here.
            migrationBuilder.AddColumn<Guid>(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // Narrowing longtext back to varchar(255) can meet values that do not fit. For
            // example, a 300-character external_id makes the ALTER fail under MySQL strict SQL
            // mode, and outside strict mode the value is truncated with a warning. This step has
            // to come before the index on tenant_id, readingdef_uid and external_id is rebuilt,
            // because that index needs the bounded type.
            migrationBuilder.AlterColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_reading_def",
                type: "varchar(255)",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "longtext",
                oldNullable: true)
                .Annotation("MySql:CharSet", "utf8mb4")
                .OldAnnotation("MySql:CharSet", "utf8mb4");

            // As with the unit column, rows get NULL here rather than their former unit id. The
            // collation is given explicitly so that the foreign key to lorvilio_mes_unit.id can be
            // created.
            migrationBuilder.AddColumn<Guid>(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // The index is created before the foreign key so that MySQL uses it, under this name,
            // to back the constraint. Otherwise MySQL would build its own index for the
            // constraint.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId");

            // This restores the three-column unit index that Up dropped, which has no device_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "unit_uid" });

            // This is the backing index for the reading_def to unit constraint added at the end of
            // Down. It comes first for the same reason as the unit index above.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId");

            // The name must be the exact 64-character truncation that Up drops. The columns are
            // those of Up's replacement index without unit_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_ui~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

            // This works only because external_id was altered back to varchar(255) earlier in
            // Down. A longtext column in this column list would be rejected by MySQL.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

            // No onDelete argument is passed, so the provider's default referential action
            // applies. Every existing row holds NULL in MesUnitEntityId at this point, so the
            // constraint check passes when it is added.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id");

            // The constraints are added last, after their columns and backing indexes exist. This
            // mirrors Up, which removes them first.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Relational:MaxIdentifierLength 64 limits table, column and index identifiers to 64
            // characters. That limit is why long index names in Up and Down are cut to 64 and end
            // in "~". Lazy-loading proxies are switched on, while change-tracking proxies are
            // switched off.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Each entity below declares only scalar properties, a Guid key, indexes and a table
            // name. None has HasOne or HasMany, so columns such as unit_uid and reading_def_uid
            // are plain Guids that EF Core neither joins through navigations nor cascades.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // ValueGeneratedOnAdd marks the key as generated when an entity is added. The
                    // char(36) column stores the Guid as 36 characters of text.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    // Properties ending in Utc map to column names without that suffix, for
                    // example EndedOnUtc to ended_on, so raw SQL has to use the column names.
                    // datetime(6) keeps six fractional digits, which is microseconds.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    // InstanceId and TenantId are nullable. Rows with NULL in TenantId still go
                    // into the non-unique index on this entity, but a lookup by tenant only
                    // matches them through IS NULL.
                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // Each bool maps to tinyint(1), and each bool? maps to the same type but
                    // allows NULL.
                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync appear as non-nullable bools on every entity in this
                    // model, together with nullable RemoteId, TenantId and InstanceId.
                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    // ReadingDefUid and UnitUid are non-nullable, but there is no foreign key
                    // behind them. MySQL accepts any Guid here, including one with no matching
                    // reading definition or unit row.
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

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Value is longtext and is not part of this entity's index, which MySQL could
                    // not hold without a prefix length anyway.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Column order is TenantId, UnitUid, ReadingDefUid. A query by tenant and unit
                    // uses the first two columns, while a query by ReadingDefUid alone cannot use
                    // this index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slices carry the widest index in the model, with seven columns ending in
            // SliceOn.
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

                    // ExcludeFromOee is a bool? with a database default of false. On insert, EF
                    // Core leaves a property out of the INSERT when it holds the CLR default,
                    // which is null here, so MySQL applies the default. For example, a slice saved
                    // with ExcludeFromOee null reads back as false, while an explicit true or
                    // false is written as given.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    // MeasureUnit is varchar(255) here, although the same property is longtext on
                    // the counter status entity. The bounded type is what lets it sit in this
                    // entity's seven-column index.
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

                    // SignalType is also varchar(255) so that it can be part of the index below.
                    // Changing it to longtext would require dropping it from that index.
                    b.Property<string>("SignalType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("signal_type");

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

                    // Column order: TenantId, UnitUid, ReadingDefUid, Index, SignalType,
                    // MeasureUnit, SliceOn. A range on SliceOn is served by the index only when
                    // all six earlier columns are matched by equality. If SignalType is not given,
                    // the index narrows only by the first four columns, and SliceOn is then
                    // filtered row by row.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status shares most columns with counter slice but has a shorter index and
            // unbounded text columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // As on counter slice, a null ExcludeFromOee on insert is omitted from the
                    // INSERT and stored as the database default false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    // MeasureUnit is longtext here and is left out of this entity's index, unlike
                    // the varchar(255) column of the same name on counter slice.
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

                    // SignalType is longtext and, like MeasureUnit, is not indexed on this table.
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

                    // The index covers TenantId, UnitUid, ReadingDefUid and Index, in that order.
                    // A lookup by tenant, unit and reading definition can use the first three
                    // columns even without Index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Devices are looked up by tenant, instance and device uid. After Up, no other table
            // references them through a foreign key.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // DataCollectorType maps to collector_type and DataCollectorTypeName to
                    // collector_type_name. The property and column names differ, so raw SQL has to
                    // use the column names.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("longtext")
                        .HasColumnName("collector_type_name");

                    // DeviceUid is the value that lorvilio_mes_unit.device_uid holds after Up. The
                    // match is by value only, with no constraint between the two tables.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // ExternalId is longtext and is not part of any index on this entity.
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

                    // Non-unique index in TenantId, InstanceId, DeviceUid order. Two device rows
                    // with the same three values are allowed.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid");

                    b.ToTable("lorvilio_mes_device");
                });

            // This entity's external_id type and its single index are the parts of the model that
            // Up reshapes on this table.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // Null on insert is stored as false through the database default, the same
                    // mechanism as on the counter entities.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // ExternalId is longtext, in line with Up's AlterColumn. It is no longer in
                    // any index, which is what allows the unbounded type.
                    b.Property<string>("ExternalId")
                        .HasColumnType("longtext")
                        .HasColumnName("external_id");

                    b.Property<string>("ExternalSignalCategory")
                        .HasColumnType("longtext")
                        .HasColumnName("external_signal_category");

                    b.Property<string>("ExternalSignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("external_signal_type");

                    // FormulaName is varchar(255) because it is part of the six-column index. A
                    // longtext column could not be indexed without a prefix length.
                    b.Property<string>("FormulaName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("formula_name");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // MeasurementUnit maps to the column si_unit. The index below lists it by
                    // property name, while the migration operations use the column name.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("si_unit");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<string>("ReadingDefinitionDisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("readingdef_display_text");

                    b.Property<string>("ReadingDefinitionName")
                        .HasColumnType("longtext")
                        .HasColumnName("readingdef_name");

                    // ReadingDefinitionUid maps to readingdef_uid, the column that the dropped and
                    // created indexes in Up refer to.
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

                    // UnitUid is a non-nullable Guid without a foreign key. After Up it is the
                    // only link from a reading definition to its unit.
                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This must agree with the index that Up creates on lorvilio_mes_reading_def.
                    // A mismatch in columns or order would make EF Core generate another
                    // migration.
                    b.HasIndex("TenantId", "InstanceId", "UnitUid", "ReadingDefinitionUid", "FormulaName", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            // Stoppages carry two independent indexes, one for tenant-scoped lookups and one that
            // spans tenants.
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
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // IsPlanned is non-nullable while Priority is nullable. Both are leading
                    // columns of this entity's first index.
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

                    // StartedOnSystemTimeUtc is nullable and maps to started_on_system.
                    // StartedOnUtc is non-nullable and maps to started_on.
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

                    // UsedPlannedDurationMilliseconds is a non-nullable double, unlike the
                    // nullable PlannedDurationMilliseconds above it. Inserts must therefore always
                    // carry a number for it.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index does not start with TenantId, so it serves queries across all
                    // tenants. A worked case: matching IsPlanned = true and Priority = 2 with a
                    // range on StartedOnUtc can use all three columns. Matching IsPlanned and
                    // StartedOnUtc without Priority uses only the first column.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // The second index serves tenant-scoped lookups by unit and reading
                    // definition, independently of the first.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // Stoppage slices repeat the stoppage columns without UsedPlannedDurationMilliseconds
            // and add a nullable DurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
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

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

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

                    // Same planned, priority and start-time index as on stoppages, so the same
                    // left-to-right matching applies.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // This is the tenant, unit and reading-definition index, matching the one on
                    // stoppages.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // System status rows are not tied to a unit or reading definition. Their index is
            // built on time columns instead.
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

                    // HeartbeatOnUtc is nullable and maps to heartbeat_on.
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

                    // Index order is TenantId, StartedOnUtc, EndedOnUtc. A tenant-scoped range on
                    // StartedOnUtc can use the first two columns. EndedOnUtc is then only refined
                    // within rows having the same StartedOnUtc.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    // The table name lorvilio_mes_status does not follow the entity name, so raw
                    // SQL has to use this name.
                    b.ToTable("lorvilio_mes_status");
                });

            // Test production rows are indexed by tenant, unit and index, with no
            // reading-definition column.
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

                    // Here Value is a non-nullable bool stored as tinyint(1), unlike the longtext
                    // Value on alerts and the double Value on counter slices.
                    b.Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The index covers TenantId, UnitUid and Index in that order.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    // The table name is shortened to lorvilio_mes_test_prod.
                    b.ToTable("lorvilio_mes_test_prod");
                });

            // Units no longer have a MesDeviceEntityId column. Their device is identified only by
            // DeviceUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // DeviceUid is non-nullable and is the second column added to the lookup path
                    // by Up.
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

                    // UnitUid is the value that reading definitions, alerts, counters and
                    // stoppages hold in their own unit_uid columns, with no constraint linking
                    // them.
                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This must agree with the index that Up creates on lorvilio_mes_unit, with
                    // device_uid before unit_uid.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid");

                    b.ToTable("lorvilio_mes_unit");
                });

            // Work orders have the only columns in this model that are capped at 50 characters.
            // Both capped columns are part of the index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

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

                    // HasMaxLength(50) together with varchar(50) bounds external_id. A
                    // 60-character value does not fit, and under MySQL strict SQL mode the write
                    // is rejected. The bound is what allows the column to appear in the index
                    // below.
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

                    // Source maps to the column stock_source. The property and column names
                    // differ.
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

                    // StockExternalId is capped at 50 characters like ExternalId, for the same
                    // reason: it is the last column of the index.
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

                    // The six-column index runs TenantId, DeviceUid, UnitUid, ReadingDefUid,
                    // ExternalId, StockExternalId. A lookup by tenant and ExternalId without
                    // device, unit and reading definition can use only the TenantId column.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder");
                });
#pragma warning restore 612, 618
        }
    }
}
