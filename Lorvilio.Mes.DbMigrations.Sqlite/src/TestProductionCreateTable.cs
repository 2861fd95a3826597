/*
 * An Entity Framework Core migration that replaces the per-row test-production flag on the work
 * order and counter slice tables with a separate table of test-production records, each holding a
 * unit id, start and end times, an optional index and duration, and purge, sync and value flags.
 * Up drops both flag columns and then creates the table, and Down reverses this in the opposite
 * order. Neither direction copies data between the flag columns and the new table.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class TestProductionCreateTable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any flag values already stored in existing work order
            // rows.
            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice");

            // Guid and DateTimeOffset columns are stored as TEXT and bool columns as INTEGER,
            // because SQLite has no native types for them.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_test_prod",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    started_on = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    index = table.Column<int>(type: "INTEGER", nullable: true),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false),
                    duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    value = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key covers only id, and unit_uid has no foreign key or index, so the
                    // database does not enforce a link to any unit.
                    table.PrimaryKey("PK_lorvilio_mes_test_prod", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "lorvilio_mes_test_prod");

            // The column is re-added as nullable, so existing rows get NULL rather than the flag
            // values that Up discarded.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "INTEGER",
                nullable: true);

            // The counter slice column is restored in the same way, and rows also start as NULL
            // here.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: true);
        }
    }
}
