/*
 * Renames identifier and descriptive columns on the unit, device and reading-definition tables to
 * shorter names, adds a device reference column to reading definitions, and rebuilds the
 * reading-definition index around it. Up and Down mirror each other. Each drops the index that
 * covers columns it is about to change before touching them. Each creates the replacement index
 * only after every column it lists exists under its final name. The partial class's
 * BuildTargetModel describes the model as it stands after Up.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    [DbContext(typeof(MesDbContext))]
    [Migration("20230825144516_MesDefinitions_AdditionalCols")]
    public partial class MesDefinitionsAdditionalCols : Migration
    {
        /// <summary>
        /// Order matters here: the old composite index is dropped first, then columns are renamed
        /// or added, and the new index comes last because it lists device_uid, which exists only
        /// after AddColumn.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The trailing tilde marks a name shortened to MySQL's 64-character identifier limit,
            // so this exact string is needed to find the index.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_read~",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.RenameColumn(
                name: "unit_uid",
                table: "lorvilio_mes_unit",
                newName: "uid");

            // Keeps the index name in step with the column renamed just above, as the target
            // model's index expects.
            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_unit_uid",
                table: "lorvilio_mes_unit",
                newName: "IX_lorvilio_mes_unit_tenant_id_instance_id_device_uid_uid");

            migrationBuilder.RenameColumn(
                name: "readingdef_uid",
                table: "lorvilio_mes_reading_def",
                newName: "uid");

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

            // Frees the name device_uid only on lorvilio_mes_device; the device_uid added below
            // belongs to lorvilio_mes_reading_def, so the two do not collide.
            migrationBuilder.RenameColumn(
                name: "device_uid",
                table: "lorvilio_mes_device",
                newName: "uid");

            migrationBuilder.RenameIndex(
                name: "IX_lorvilio_mes_device_tenant_id_instance_id_device_uid",
                table: "lorvilio_mes_device",
                newName: "IX_lorvilio_mes_device_tenant_id_instance_id_uid");

            // The column is not nullable, so existing rows are filled with the given default;
            // ascii_general_ci fits the char(36) text form of a Guid.
            migrationBuilder.AddColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_reading_def",
                type: "char(36)",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                collation: "ascii_general_ci");

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }

        /// <summary>
        /// Undoes Up in reverse dependency order: the new index goes before the column it covers is
        /// dropped, and the old index is recreated last, once readingdef_uid has its old name back.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_un~",
                table: "lorvilio_mes_reading_def");

            // Any device references stored since Up are lost here; a later Up refills the column
            // with its default instead.
            migrationBuilder.DropColumn(
                name: "device_uid",
                table: "lorvilio_mes_reading_def");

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

            // Lists readingdef_uid, so it must run after the rename back from uid above.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_unit_uid_read~",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "unit_uid", "readingdef_uid", "formula_name", "si_unit" });
        }
    }
}
