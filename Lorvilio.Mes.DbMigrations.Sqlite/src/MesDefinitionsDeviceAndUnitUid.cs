/*
 * Reshapes the links between devices, units and reading definitions in the SQLite schema. Up turns
 * the unit's device_id and the reading definition's unit_id from enforced foreign keys into plain
 * columns renamed to device_uid and unit_uid. It then adds separate nullable MesDeviceEntityId and
 * MesUnitEntityId columns that carry the relationships to the id keys, plus a nullable config_uid
 * on both tables. Down undoes each step in reverse order and restores the cascading keys on the
 * old columns. The partial class's BuildTargetModel, under the same Migration id, records the
 * model that Up leaves behind.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825111012_MesDefinitions_DeviceAndUnitUid")]
    public partial class MesDefinitionsDeviceAndUnitUid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old foreign keys and their indexes are dropped before the renames, so the
            // renamed uid columns end up with neither a constraint nor an index of their own.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def");

            // Renaming keeps existing values: each row's former device id stays in device_uid, but
            // nothing now checks that it matches a device row.
            migrationBuilder.RenameColumn(
                name: "device_id",
                table: "lorvilio_mes_unit",
                newName: "device_uid");

            migrationBuilder.RenameColumn(
                name: "unit_id",
                table: "lorvilio_mes_reading_def",
                newName: "unit_uid");

            // This column is nullable, so existing rows get null and stay valid. The target model
            // maps it as the key behind MesDeviceEntity's Units navigation.
            migrationBuilder.AddColumn<Guid>(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                type: "TEXT",
                nullable: true);

            // config_uid is added to both tables as a nullable column with no index or constraint.
            migrationBuilder.AddColumn<Guid>(
                name: "config_uid",
                table: "lorvilio_mes_unit",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "config_uid",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: true);

            // The indexes are created only after their columns exist, and before the foreign keys
            // that use them.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit",
                column: "MesDeviceEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId");

            // No onDelete is given here, so deletes no longer cascade from unit to reading
            // definition as they did through the dropped key.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def",
                column: "MesUnitEntityId",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id");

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
            // Down runs Up backwards: the new keys and indexes go first, before the columns they
            // reference are dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.DropForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_unit_MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            // Dropping these columns discards any links and config_uid values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "MesDeviceEntityId",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropColumn(
                name: "config_uid",
                table: "lorvilio_mes_unit");

            migrationBuilder.DropColumn(
                name: "MesUnitEntityId",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.DropColumn(
                name: "config_uid",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_unit",
                newName: "device_id");

            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_reading_def",
                newName: "unit_id");

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_unit_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id");

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id");

            // The restored keys cascade again, so deleting a unit removes its reading definitions
            // and deleting a device removes its units.
            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_reading_def_lorvilio_mes_unit_unit_id",
                table: "lorvilio_mes_reading_def",
                column: "unit_id",
                principalTable: "lorvilio_mes_unit",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_lorvilio_mes_unit_lorvilio_mes_device_device_id",
                table: "lorvilio_mes_unit",
                column: "device_id",
                principalTable: "lorvilio_mes_device",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
