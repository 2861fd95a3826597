/*
 * Adds a nullable is_test_prod flag column to the work order, stoppage slice, stoppage and counter
 * slice tables, and Down drops the same four columns again. The partial class pairs with the model
 * snapshot that lists IsTestProd as a bool? on those four entities, so schema and model agree
 * after Up runs.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class CounterSliceStoppageStoppageSliceTestProduction : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so existing rows read as NULL rather than false; the
            // SQLite provider stores bool values in an INTEGER column.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage_slice",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored is_test_prod value in all four tables, since
            // dropped columns cannot be restored by Up.
            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_stoppage");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice");
        }
    }
}
