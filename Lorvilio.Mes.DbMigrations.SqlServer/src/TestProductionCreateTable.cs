/*
 * Moves the test-production flag out of per-row columns on the work order and counter slice tables
 * into a table of its own. Up drops the is_test_prod column from both tables and then creates
 * lorvilio_mes_test_prod; Down undoes these steps in reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class TestProductionCreateTable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column deletes the values stored in it, and Down re-adds the column
            // empty, so rolling back does not bring those values back.
            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice");

            // Columns match the TestProduction entity in the target model; id has no database
            // default because the model marks it ValueGeneratedOnAdd, so EF Core generates the
            // Guid on the client.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_test_prod",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    started_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    index = table.Column<int>(type: "int", nullable: true),
                    value = table.Column<bool>(type: "bit", nullable: false),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Only the primary key is created; unlike most other tables in the model, this
                    // one gets no secondary index.
                    table.PrimaryKey("PK_lorvilio_mes_test_prod", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "lorvilio_mes_test_prod");

            // Re-added as nullable bit so existing rows take NULL without needing a default value.
            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_workorder",
                type: "bit",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "is_test_prod",
                table: "lorvilio_mes_counter_slice",
                type: "bit",
                nullable: true);
        }
    }
}
