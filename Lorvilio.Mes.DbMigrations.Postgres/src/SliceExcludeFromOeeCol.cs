/*
 * Adds a nullable boolean exclude_from_oee column, defaulting to false, to the stoppage-slice and
 * counter-slice tables, and drops both columns again on rollback; the target model also gives this
 * column to the counter-status and stoppage tables, which this migration leaves untouched.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Entities;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    public partial class SliceExcludeFromOeeCol : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default false fills existing rows when the column is added, and fills new rows
            // that omit the value.
            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage_slice",
                type: "boolean",
                nullable: true,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_slice",
                type: "boolean",
                nullable: true,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any stored flags; running Up again restores every row
            // as false.
            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropColumn(
                name: "exclude_from_oee",
                table: "lorvilio_mes_counter_slice");
        }
    }
}
