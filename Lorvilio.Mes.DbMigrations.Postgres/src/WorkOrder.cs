/*
 * Reshapes the lorvilio_mes_workorder table in PostgreSQL through Entity Framework Core
 * migrations. Up replaces two narrow indexes with one wide composite index, shortens
 * stock_external_id and adds five columns. Down undoes those steps in reverse order, so that
 * rolling back returns the table to its earlier schema. The two methods must stay mirror images:
 * every index, column and length changed in one has to be restored in the other.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class WorkOrder : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both old indexes are removed before the new composite index is built. Down recreates
            // them under these same names.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder");

            // Shrinking from 255 to 50 characters makes PostgreSQL reject the statement if any
            // stored value is longer than 50, so the migration fails instead of truncating the
            // data.
            migrationBuilder.AlterColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "character varying(50)",
                maxLength: 50,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "character varying(255)",
                oldMaxLength: 255);

            migrationBuilder.AddColumn<string>(
                name: "description",
                table: "lorvilio_mes_workorder",
                type: "text",
                nullable: true);

            // This column is non-nullable, so rows that already exist receive the supplied default
            // value when it is added.
            migrationBuilder.AddColumn<System.Guid>(
                name: "device_uid",
                table: "lorvilio_mes_workorder",
                type: "uuid",
                nullable: false,
                defaultValue: new System.Guid("00000000-0000-0000-0000-000000000000"));

            migrationBuilder.AddColumn<string>(
                name: "display_name",
                table: "lorvilio_mes_workorder",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "external_group_code",
                table: "lorvilio_mes_workorder",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_workorder",
                type: "character varying(50)",
                maxLength: 50,
                nullable: true);

            // The name ends in a tilde because it has been cut to fit PostgreSQL's identifier
            // length limit. Down drops the index by this exact spelling. The column order
            // determines which leading-column prefixes the index can serve.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_device_uid_unit_uid_reading_de~",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "device_uid", "unit_uid", "reading_def_uid", "external_id", "stock_external_id" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The composite index includes device_uid and external_id, so it is dropped before
            // those columns are removed below.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_device_uid_unit_uid_reading_de~",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "description",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "device_uid",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "display_name",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropColumn(
                name: "external_group_code",
                table: "lorvilio_mes_workorder");

            // Dropping the added columns discards whatever data they hold, so rolling back cannot
            // restore those values.
            migrationBuilder.DropColumn(
                name: "external_id",
                table: "lorvilio_mes_workorder");

            // Widening back to 255 keeps every existing value, since none can exceed 50 characters
            // at this point.
            migrationBuilder.AlterColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "character varying(255)",
                maxLength: 255,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "character varying(50)",
                oldMaxLength: 50);

            // This rebuilds the index dropped at the start of Up, with its original name and
            // columns.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "stock_external_id" });

            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });
        }
    }
}
