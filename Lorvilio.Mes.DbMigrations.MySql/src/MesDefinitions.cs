/*
 * Creates the MySQL schema for devices, the units under each device and the reading definitions
 * under each unit, and removes it again. Up builds the three tables parent-first and links unit to
 * device and reading definition to unit with cascading foreign keys. It adds the secondary indexes
 * only once all tables exist. Down drops the tables child-first. Each table carries the same
 * bookkeeping columns: tenant, instance, external identifiers, remote id and the sync, remove and
 * purge flags. Guids are stored as 36-character ASCII text and free text as utf8mb4. The columns
 * and indexes here must describe the same schema as the target model declared in this class's
 * BuildTargetModel.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class MesDefinitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Devices come first because lorvilio_mes_unit holds a foreign key to this table, and
            // MySQL rejects a foreign key whose principal table does not exist yet.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_device",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    displaytext = table.Column<string>(name: "display_text", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    configuid = table.Column<Guid>(name: "config_uid", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    deviceuid = table.Column<Guid>(name: "device_uid", type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    insertedon = table.Column<DateTimeOffset>(name: "inserted_on", type: "datetime(6)", nullable: false),
                    collectortype = table.Column<int>(name: "collector_type", type: "int", nullable: true),
                    collectortypename = table.Column<string>(name: "collector_type_name", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    tenantid = table.Column<Guid>(name: "tenant_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    instanceid = table.Column<Guid>(name: "instance_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    externalid = table.Column<string>(name: "external_id", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    externalgroupcode = table.Column<string>(name: "external_group_code", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    remoteid = table.Column<Guid>(name: "remote_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    remove = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the text form of a Guid, 32 hex digits plus 4 hyphens, which
                    // makes 36 characters. Under ascii_general_ci each character takes one byte,
                    // so a key value occupies 36 bytes instead of the up to 144 a utf8mb4 column
                    // would reserve. Being case-insensitive, the collation treats upper- and
                    // lower-case hex digits as equal.
                    table.PrimaryKey("PK_lorvilio_mes_device", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // device_id is non-nullable, so once the foreign key below exists every unit row must
            // name an existing device id. unit_uid is a separate required Guid that the composite
            // index at the end of Up looks up per tenant and instance.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_unit",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    deviceid = table.Column<Guid>(name: "device_id", type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    unituid = table.Column<Guid>(name: "unit_uid", type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    insertedon = table.Column<DateTimeOffset>(name: "inserted_on", type: "datetime(6)", nullable: false),
                    tenantid = table.Column<Guid>(name: "tenant_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    instanceid = table.Column<Guid>(name: "instance_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    externalid = table.Column<string>(name: "external_id", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    externalgroupcode = table.Column<string>(name: "external_group_code", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    remoteid = table.Column<Guid>(name: "remote_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    remove = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_unit", x => x.id);
                    // Cascade means a DELETE on a device removes its units in the same statement,
                    // and the reading_def key below carries it one level further. For example, a
                    // device with 2 units holding 3 reading definitions each takes 2 + 6 = 8
                    // dependent rows with it.
                    table.ForeignKey(
                        name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                        column: x => x.deviceid,
                        principalTable: "lorvilio_mes_device",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Reading definitions are created last because they depend on lorvilio_mes_unit
            // through unit_id.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_reading_def",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    unitid = table.Column<Guid>(name: "unit_id", type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    address = table.Column<int>(type: "int", nullable: false),
                    readingdefname = table.Column<string>(name: "readingdef_name", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    readingdefdisplaytext = table.Column<string>(name: "readingdef_display_text", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    readingdefuid = table.Column<Guid>(name: "readingdef_uid", type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    formulaname = table.Column<string>(name: "formula_name", type: "varchar(255)", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    siunit = table.Column<string>(name: "si_unit", type: "varchar(255)", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    insertedon = table.Column<DateTimeOffset>(name: "inserted_on", type: "datetime(6)", nullable: false),
                    externalsignaltype = table.Column<string>(name: "external_signal_type", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    externalsignalcategory = table.Column<string>(name: "external_signal_category", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    excludefromoee = table.Column<bool>(name: "exclude_from_oee", type: "tinyint(1)", nullable: true, defaultValue: false),
                    tenantid = table.Column<Guid>(name: "tenant_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    instanceid = table.Column<Guid>(name: "instance_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    externalid = table.Column<string>(name: "external_id", type: "varchar(255)", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    externalgroupcode = table.Column<string>(name: "external_group_code", type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    remoteid = table.Column<Guid>(name: "remote_id", type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    remove = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_reading_def", x => x.id);
                    // unit_id is required and cascades like the unit-to-device key, so removing a
                    // unit removes its reading definitions. Inserting a reading definition whose
                    // unit_id matches no unit row fails.
                    table.ForeignKey(
                        name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                        column: x => x.unitid,
                        principalTable: "lorvilio_mes_unit",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // None of the six indexes is unique, so duplicate (tenant_id, instance_id, device_uid)
            // triples are accepted. The B-tree serves lookups on tenant_id alone or on tenant_id
            // with instance_id, but not on device_uid alone, since only a leftmost prefix of the
            // columns can be searched.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                columns: new[] { "tenant_id", "instance_id", "device_uid" });

            // The generated name ran past MySQL's 64-character identifier limit, so it was cut to
            // exactly 64 characters ending in ~. Any later migration that drops or renames this
            // index must use this shortened name.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_ui~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

            // formula_name, si_unit and external_id are varchar(255) in this table while its other
            // text columns are longtext. MySQL cannot put a TEXT column in an index without a
            // prefix length, and these three appear in the composite indexes. Unlike the index
            // above, this one leaves out instance_id, so a lookup by tenant and reading definition
            // uid matches across instances.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

            // Index on the foreign key column, named to match the model. InnoDB needs an index on
            // a referencing column, and this one also lets the cascade from a deleted unit find
            // its reading definitions without a full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id");

            // Same role for the unit-to-device foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id");

            // Mirrors the device index one level down, keyed by unit_uid instead of device_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "unit_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in reverse order of their dependencies, children first. Dropping
            // lorvilio_mes_unit or lorvilio_mes_device first would fail because a foreign key
            // still points at it. Any data in these tables is lost.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_reading_def");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_unit");

            // Dropping a table also removes its indexes and the foreign keys it declares, so Down
            // needs no DropIndex or DropForeignKey calls.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_device");
        }
    }
}
