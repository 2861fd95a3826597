/*
 * Creates, and in Down removes, three SQL Server tables in a parent-child chain: devices, units
 * that each belong to a device, and reading definitions that each belong to a unit. Up creates the
 * tables parent-first, so each foreign key points at a table that already exists, and only then
 * adds the indexes. Down drops the tables child-first for the same reason. All three tables carry
 * the same tenant, instance, external-reference and purge/remove/sync bookkeeping columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class MesDefinitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Device is the root table and has no foreign keys, so it must be created first. The
            // primary key is id, while device_uid is a separate non-null identifier used in the
            // composite index below.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_device",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    display_text = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    config_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    device_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    inserted_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    collector_type = table.Column<int>(type: "int", nullable: true),
                    collector_type_name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    instance_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    external_id = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    external_group_code = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    remove = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Only id is constrained here, and the later index on device_uid is created
                    // without unique: true. Nothing in this migration stops two rows from sharing
                    // a device_uid.
                    table.PrimaryKey("PK_lorvilio_mes_device", x => x.id);
                });

            // Unit must come after device, because its foreign key on device_id needs
            // lorvilio_mes_device to exist.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_unit",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    device_id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    inserted_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    instance_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    external_id = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    external_group_code = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    remove = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_unit", x => x.id);
                    // Cascade means deleting a device also deletes its units and, through the
                    // reading-definition cascade, their reading definitions. For example, deleting
                    // one device with 2 units of 3 definitions each removes 1 + 2 + 6 = 9 rows.
                    table.ForeignKey(
                        name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                        column: x => x.device_id,
                        principalTable: "lorvilio_mes_device",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // formula_name, si_unit and external_id are nvarchar(450) rather than max because they
            // are key columns of the indexes below, and SQL Server cannot use nvarchar(max) as an
            // index key. exclude_from_oee gets false when an insert omits it, yet an explicit NULL
            // is still accepted.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_reading_def",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    unit_id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    address = table.Column<int>(type: "int", nullable: false),
                    readingdef_name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    readingdef_display_text = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    readingdef_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    formula_name = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    si_unit = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    inserted_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    external_signal_type = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    external_signal_category = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    exclude_from_oee = table.Column<bool>(type: "bit", nullable: true, defaultValue: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    instance_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    external_id = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    external_group_code = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    remove = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // As in the other tables, the primary key is the surrogate id rather than
                    // readingdef_uid.
                    table.PrimaryKey("PK_lorvilio_mes_reading_def", x => x.id);
                    // Cascade from unit completes the chain: removing a unit removes its reading
                    // definitions.
                    table.ForeignKey(
                        name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                        column: x => x.unit_id,
                        principalTable: "lorvilio_mes_unit",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Column order matters. The index can seek on tenant_id, then instance_id, then
            // device_uid, but a filter on device_uid alone cannot seek on it.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                columns: new[] { "tenant_id", "instance_id", "device_uid" });

            // Serves lookups within one tenant and instance, by reading definition plus formula
            // and unit. This is why formula_name and si_unit have bounded lengths.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "readingdef_uid", "formula_name", "si_unit" });

            // Leaves out instance_id, so a lookup by tenant and readingdef_uid can seek across all
            // instances, with external_id as a further key.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_readingdef_uid_external_id",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "readingdef_uid", "external_id" });

            // Indexes the foreign-key column so that joins from a unit, and cascade deletes, find
            // child rows without a table scan.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id");

            // Does the same for units under a device.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id");

            // Mirrors the device index: tenant, then instance, then the unit's own uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_unit_uid",
                table: "lorvilio_mes_unit",
                columns: new[] { "tenant_id", "instance_id", "unit_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reading definitions are dropped first because they reference units. Dropping them
            // removes their indexes and foreign keys with them.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_reading_def");

            // Units go next, now that no reading definition references them.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_unit");

            // Device is dropped last, once no unit refers to it.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_device");
        }
    }
}
