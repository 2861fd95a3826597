/*
 * Moves the SQL Server schema to the model that BuildTargetModel describes in the companion
 * partial class. Up renames identifier and text columns in the unit, device and reading-definition
 * tables and renames the indexes whose names spell out those columns. It also adds a device_uid
 * column to lorvilio_mes_reading_def and rebuilds that table's composite index around it. Down
 * undoes these steps so the schema returns to its earlier shape. Index drops and creations sit
 * before and after the column changes they depend on.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <summary>
    /// Mes Definitions Additional Cols
    /// </summary>
    public partial class MesDefinitionsAdditionalCols : Migration
    {
        /// <summary>
        /// Up
        /// </summary>
        /// <param name="migrationBuilder"></param>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old index lists readingdef_uid, which is renamed below, and lacks device_uid. It
            // is dropped first and replaced by a new index at the end of Up.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Only lorvilio_mes_unit loses its unit_uid name here. lorvilio_mes_reading_def keeps
            // its own unit_uid column, and the new index still uses it.
            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_unit",
                newName: "uid");

            // Renaming a column does not rename the indexes on it. The index name is changed so it
            // spells out the new column name, as the model's naming expects, because later
            // migrations refer to indexes by name.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid");

            migrationBuilder.RenameColumn(
                name: "readingdef_uid",
                table: "lorvilio_mes_reading_def",
                newName: "uid");

            // These renames only relabel columns; the stored values stay in place. Values formerly
            // under readingdef_name now read as name, and those under external_signal_type now
            // read as signal_type. Each target name is free before its rename, so the order here
            // is not forced.
            migrationBuilder.RenameColumn(
                name: "readingdef_name",
                table: "lorvilio_mes_reading_def",
                newName: "name");

            migrationBuilder.RenameColumn(
                name: "readingdef_display_text",
                table: "lorvilio_mes_reading_def",
                newName: "display_text");

            migrationBuilder.RenameColumn(
                name: "external_signal_type",
                table: "lorvilio_mes_reading_def",
                newName: "signal_type");

            migrationBuilder.RenameColumn(
                name: "external_signal_category",
                table: "lorvilio_mes_reading_def",
                newName: "signal_category");

            // The device table's column becomes uid, and the name device_uid is then reused for a
            // new column on lorvilio_mes_reading_def.
            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_device",
                newName: "uid");

            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_uid");

            // The column is NOT NULL, so the given default fills it in every existing row. No
            // value is copied in from the device table.
            migrationBuilder.AddColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // This must follow AddColumn and the uid rename because the index lists both columns.
            // The column order matches HasIndex for MesReadingDefEntity in BuildTargetModel.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Down
        /// </summary>
        /// <param name="migrationBuilder"></param>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped before device_uid because SQL Server will not drop a column that an index
            // still uses.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Any values stored in device_uid since Up ran are discarded with the column.
            migrationBuilder.DropColumn(
                name: "device_uid",
                table: "lorvilio_mes_reading_def");

            // The renames from Up are reversed here, each with its index name restored next to it.
            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_unit",
                newName: "unit_uid");

            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid");

            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_uid");

            migrationBuilder.RenameColumn(
                name: "signal_type",
                table: "lorvilio_mes_reading_def",
                newName: "external_signal_type");

            migrationBuilder.RenameColumn(
                name: "signal_category",
                table: "lorvilio_mes_reading_def",
                newName: "external_signal_category");

            migrationBuilder.RenameColumn(
                name: "name",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_name");

            migrationBuilder.RenameColumn(
                name: "display_text",
                table: "lorvilio_mes_reading_def",
                newName: "readingdef_display_text");

            migrationBuilder.RenameColumn(
                name: "uid",
                table: "lorvilio_mes_device",
                newName: "device_uid");

            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid");

            // Recreated last, once readingdef_uid exists again under that name. It leaves out
            // device_uid because that column was dropped above.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_readingdef_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });
        }
    }
}
