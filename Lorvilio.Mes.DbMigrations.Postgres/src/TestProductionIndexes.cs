/*
 * Adds two non-unique composite indexes to the PostgreSQL schema, one on the test-production table
 * and one on the alert table. Down removes the same two indexes by name, which reverses Up.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class TestProductionIndexes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Column order matters here, because queries that filter on tenant_id alone, or on
            // tenant_id and unit_uid, can also use this b-tree index through its leading columns.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_test_prod_tenant_id_unit_uid_index",
                table: "lorvilio_mes_test_prod",
                columns: new[] { "tenant_id", "unit_uid", "index" },
                unique: false);

            // Mirrors the Alert index in BuildTargetModel, which records the model this migration
            // produces.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_alert_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_alert",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" },
                unique: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down finds each index by name, so these names must stay identical to those in Up or
            // rollback fails.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_test_prod_tenant_id_unit_uid_index",
                table: "lorvilio_mes_test_prod");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_alert_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_alert");
        }
    }
}
