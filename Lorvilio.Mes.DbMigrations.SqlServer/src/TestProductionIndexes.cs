/*
 * An Entity Framework Core migration that adds two composite indexes, each leading with tenant_id,
 * and removes them again on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class TestProductionIndexes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Column order matters: a lookup filtering on tenant_id alone, or on tenant_id plus
            // unit_uid, can still use this index; one filtering only on index cannot seek on it.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_test_prod_tenant_id_unit_uid_index",
                table: "lorvilio_mes_test_prod",
                columns: new[] { "tenant_id", "unit_uid", "index" });

            // No unique flag is given, so duplicate key combinations stay allowed.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_alert_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_alert",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping by name means these strings must match Up exactly, or rollback fails.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_test_prod_tenant_id_unit_uid_index",
                table: "lorvilio_mes_test_prod");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_alert_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_alert");
        }
    }
}
