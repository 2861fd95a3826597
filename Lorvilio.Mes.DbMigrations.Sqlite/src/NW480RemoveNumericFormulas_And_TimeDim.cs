/*
 * Removes the formula_name column from the reading definition table and replaces its composite
 * index with one that omits that column; Down puts both back. Each direction drops the old index
 * first and creates the new index last, because an index cannot outlive a column it covers and
 * cannot be built before that column exists.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class NW480RemoveNumericFormulas_And_TimeDim : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def");

            // Any values stored in formula_name are lost at this step, and Down brings back only
            // an empty column.
            migrationBuilder.DropColumn(
                name: "formula_name",
                table: "lorvilio_mes_reading_def");

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "si_unit" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_si_unit",
                table: "lorvilio_mes_reading_def");

            // The column is nullable, so rows already present at rollback get null and the add
            // needs no default value.
            migrationBuilder.AddColumn<string>(
                name: "formula_name",
                table: "lorvilio_mes_reading_def",
                type: "TEXT",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_reading_def_tenant_id_instance_id_device_uid_unit_uid_uid_formula_name_si_unit",
                table: "lorvilio_mes_reading_def",
                columns: new[] { "tenant_id", "instance_id", "device_uid", "unit_uid", "uid", "formula_name", "si_unit" });
        }
    }
}
