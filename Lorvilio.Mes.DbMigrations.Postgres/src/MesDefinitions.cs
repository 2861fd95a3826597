/*
 * Defines an Entity Framework Core migration that builds a three-level PostgreSQL hierarchy:
 * devices, units that each belong to one device, and reading definitions that each belong to one
 * unit. Up creates the tables parent-first, because each foreign key must name a table that
 * already exists. It then adds the lookup indexes. Down removes the tables child-first, so no
 * table is dropped while another still references it. Every table carries the same tail of tenant,
 * instance, external and remote identifiers plus three non-null boolean flags.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class MesDefinitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each anonymous-type member, such as displaytext, is only the handle that the
            // constraint lambdas use. The name argument sets the real column, such as
            // display_text, and index definitions must use those real names. Members without a
            // name argument, such as id, keep the member name as the column name.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_device",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    displaytext = table.Column<string>(name: "display_text", type: "text", nullable: true),
                    configuid = table.Column<Guid>(name: "config_uid", type: "uuid", nullable: true),
                    deviceuid = table.Column<Guid>(name: "device_uid", type: "uuid", nullable: false),
                    name = table.Column<string>(type: "text", nullable: true),
                    insertedon = table.Column<DateTimeOffset>(name: "inserted_on", type: "timestamp with time zone", nullable: false),
                    collectortype = table.Column<int>(name: "collector_type", type: "integer", nullable: true),
                    collectortypename = table.Column<string>(name: "collector_type_name", type: "text", nullable: true),
                    tenantid = table.Column<Guid>(name: "tenant_id", type: "uuid", nullable: true),
                    instanceid = table.Column<Guid>(name: "instance_id", type: "uuid", nullable: true),
                    externalid = table.Column<string>(name: "external_id", type: "text", nullable: true),
                    externalgroupcode = table.Column<string>(name: "external_group_code", type: "text", nullable: true),
                    remoteid = table.Column<Guid>(name: "remote_id", type: "uuid", nullable: true),
                    sync = table.Column<bool>(type: "boolean", nullable: false),
                    remove = table.Column<bool>(type: "boolean", nullable: false),
                    purge = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the caller-supplied uuid id. No default value is declared for it,
                    // so every insert must provide it.
                    table.PrimaryKey("PK_lorvilio_mes_device", x => x.id);
                });

            // Must run after the device table exists, because the foreign key below refers to it.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_unit",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    deviceid = table.Column<Guid>(name: "device_id", type: "uuid", nullable: false),
                    unituid = table.Column<Guid>(name: "unit_uid", type: "uuid", nullable: false),
                    name = table.Column<string>(type: "text", nullable: true),
                    insertedon = table.Column<DateTimeOffset>(name: "inserted_on", type: "timestamp with time zone", nullable: false),
                    tenantid = table.Column<Guid>(name: "tenant_id", type: "uuid", nullable: true),
                    instanceid = table.Column<Guid>(name: "instance_id", type: "uuid", nullable: true),
                    externalid = table.Column<string>(name: "external_id", type: "text", nullable: true),
                    externalgroupcode = table.Column<string>(name: "external_group_code", type: "text", nullable: true),
                    remoteid = table.Column<Guid>(name: "remote_id", type: "uuid", nullable: true),
                    sync = table.Column<bool>(type: "boolean", nullable: false),
                    remove = table.Column<bool>(type: "boolean", nullable: false),
                    purge = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The unit's own uuid primary key. The second uuid, unit_uid, is only covered
                    // by a non-unique index, so it may repeat.
                    table.PrimaryKey("PK_lorvilio_mes_unit", x => x.id);
                    // The lambda names the member deviceid, which maps to the device_id column.
                    // With Cascade, deleting a device row also deletes every unit that points to
                    // it. device_id is non-null, so every unit must reference an existing device.
                    table.ForeignKey(
                        name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                        column: x => x.deviceid,
                        principalTable: "lorvilio_mes_device",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Must follow the unit table for the same foreign-key reason. address is a non-null
            // integer, so every row needs an explicit value.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_reading_def",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    unitid = table.Column<Guid>(name: "unit_id", type: "uuid", nullable: false),
                    address = table.Column<int>(type: "integer", nullable: false),
                    readingdefname = table.Column<string>(name: "readingdef_name", type: "text", nullable: true),
                    readingdefdisplaytext = table.Column<string>(name: "readingdef_display_text", type: "text", nullable: true),
                    readingdefuid = table.Column<Guid>(name: "readingdef_uid", type: "uuid", nullable: false),
                    formulaname = table.Column<string>(name: "formula_name", type: "text", nullable: true),
                    siunit = table.Column<string>(name: "si_unit", type: "text", nullable: true),
                    insertedon = table.Column<DateTimeOffset>(name: "inserted_on", type: "timestamp with time zone", nullable: false),
                    externalsignaltype = table.Column<string>(name: "external_signal_type", type: "text", nullable: true),
                    externalsignalcategory = table.Column<string>(name: "external_signal_category", type: "text", nullable: true),
                    excludefromoee = table.Column<bool>(name: "exclude_from_oee", type: "boolean", nullable: true, defaultValue: false),
                    tenantid = table.Column<Guid>(name: "tenant_id", type: "uuid", nullable: true),
                    instanceid = table.Column<Guid>(name: "instance_id", type: "uuid", nullable: true),
                    externalid = table.Column<string>(name: "external_id", type: "text", nullable: true),
                    externalgroupcode = table.Column<string>(name: "external_group_code", type: "text", nullable: true),
                    remoteid = table.Column<Guid>(name: "remote_id", type: "uuid", nullable: true),
                    sync = table.Column<bool>(type: "boolean", nullable: false),
                    remove = table.Column<bool>(type: "boolean", nullable: false),
                    purge = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // excludefromoee above is nullable but defaults to false. An insert that omits
                    // the column stores false, while an explicit NULL is still accepted.
                    table.PrimaryKey("PK_lorvilio_mes_reading_def", x => x.id);
                    // Cascade here chains with the unit cascade. For example, deleting one device
                    // with 2 units, each holding 5 reading definitions, removes 2 unit rows and 10
                    // reading-definition rows in a single delete.
                    table.ForeignKey(
                        name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                        column: x => x.unitid,
                        principalTable: "lorvilio_mes_unit",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // None of these indexes sets a unique flag, so duplicate (tenant_id, instance_id,
            // device_uid) triples are allowed. Because tenant_id leads the B-tree, a query
            // filtering on tenant_id alone can also use this index.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                columns: new[] { "tenant_id", "instance_id", "device_uid" });

            // The name ends in a tilde because it was shortened to fit PostgreSQL's identifier
            // length limit. Any rename must also stay within that limit. The five columns cover
            // lookups by tenant, instance and reading uid, narrowed by formula and SI unit.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_f~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

            // Omits instance_id, so a lookup by tenant, reading uid and external id does not have
            // to know the instance.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

            // PostgreSQL does not index foreign key columns on its own. This index serves the
            // cascade from lorvilio_mes_unit and joins from a unit to its reading definitions.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id");

            // Serves the cascade from the device table and device-to-unit joins, the same way the
            // unit_id index serves reading definitions.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id");

            // Mirrors the device index on (tenant_id, instance_id, device_uid), applied here to
            // unit_uid, and it is likewise non-unique.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "unit_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The reading-definition table goes first because it references units. Dropping the
            // unit table while this foreign key still exists would fail.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_reading_def");

            // Dropping a table also removes its indexes and its own foreign-key constraint.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_unit");

            // Devices go last, since nothing references them once units are gone.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_device");
        }
    }
}
