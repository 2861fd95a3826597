/*
 * Adds three nullable anomaly columns to the counter slice table, and Down drops the same three so
 * a rollback restores the prior schema; the partial class's BuildTargetModel lists them on
 * CounterSlice as the model after Up.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class CounterSliceAnomalyColumns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and no default value is needed.
            migrationBuilder.AddColumn<double>(
                name: "anomaly_prev_value",
                table: "lorvilio_mes_counter_slice",
                type: "float",
                nullable: true);

            migrationBuilder.AddColumn<double>(
                name: "anomaly_value",
                table: "lorvilio_mes_counter_slice",
                type: "float",
                nullable: true);

            // bit maps to the bool? IsPotentialAnomaly property in the target model.
            migrationBuilder.AddColumn<bool>(
                name: "is_potential_anomaly",
                table: "lorvilio_mes_counter_slice",
                type: "bit",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any values written since Up ran; reapplying Up leaves them NULL.
            migrationBuilder.DropColumn(
                name: "anomaly_prev_value",
                table: "lorvilio_mes_counter_slice");

            migrationBuilder.DropColumn(
                name: "anomaly_value",
                table: "lorvilio_mes_counter_slice");

            migrationBuilder.DropColumn(
                name: "is_potential_anomaly",
                table: "lorvilio_mes_counter_slice");
        }
    }
}
