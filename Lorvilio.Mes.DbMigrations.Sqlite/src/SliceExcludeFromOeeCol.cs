/*
 * Adds a nullable boolean exclude_from_oee flag to the stoppage and counter slice tables, and Down
 * removes both columns.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class SliceExcludeFromOeeCol : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite has no boolean type, so the flag is stored as INTEGER 0 or 1. The default
            // makes existing rows read as false rather than NULL, though NULL can still be written
            // later.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage_slice",
                type: "INTEGER",
                nullable: true,
                defaultValue: false);

            // Counter slices get the same column definition as stoppage slices.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: true,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored flag value in both tables.
            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_slice");
        }
    }
}
