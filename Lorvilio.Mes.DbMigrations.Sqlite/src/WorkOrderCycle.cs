/*
 * Adds four nullable stock columns and a non-unique index over tenant and external id to the
 * work-order table, and Down removes them. Up and Down must stay mirror images, and these names
 * and types must match the WorkOrder mapping in the model snapshot so later migrations diff
 * correctly.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class WorkOrderCycle : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows stay valid without a default and read back with no cycle
            // value.
            migrationBuilder.AddColumn<double>(
                name: "stock_cycle",
                table: "lorvilio_mes_workorder",
                type: "REAL",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "stock_cycle_type",
                table: "lorvilio_mes_workorder",
                type: "TEXT",
                nullable: true);

            // The 255 limit mirrors HasMaxLength in the snapshot; SQLite does not enforce length
            // on TEXT columns.
            migrationBuilder.AddColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "TEXT",
                maxLength: 255,
                nullable: true);

            // This column backs the model property Source, whose name differs from the column's.
            migrationBuilder.AddColumn<string>(
                name: "stock_source",
                table: "lorvilio_mes_workorder",
                type: "TEXT",
                nullable: true);

            // Not unique, so work orders in one tenant may share an external id.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "stock_external_id" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index goes before stock_external_id because it depends on that column.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_cycle",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_cycle_type",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "stock_source",
                table: "lorvilio_mes_workorder");
        }
    }
}
