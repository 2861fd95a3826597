/*
 * Reshapes the work-order table and can undo that reshaping. Up drops two indexes, narrows
 * stock_external_id from 255 to 50 characters, adds five columns, then builds one six-column index
 * over the new and existing keys. Down runs the same steps in reverse order. The order matters
 * because SQL Server will not alter or drop a column that an index still depends on.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class WorkOrder : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both indexes go first because the first one covers stock_external_id, whose type
            // changes next.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder");

            // Shrinking from 255 to 50 characters fails on any row whose value is longer than 50,
            // because SQL Server will not truncate existing data during this alter.
            migrationBuilder.AlterColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "nvarchar(50)",
                maxLength: 50,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(255)",
                oldMaxLength: 255,
                oldNullable: true);

            migrationBuilder.AddColumn<string>(
                name: "description",
                table: "lorvilio_mes_workorder",
                type: "nvarchar(max)",
                nullable: true);

            // The column is non-nullable, so rows already in the table take the default given here
            // when it is added.
            migrationBuilder.AddColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_workorder",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            migrationBuilder.AddColumn<string>(
                name: "display_name",
                table: "lorvilio_mes_workorder",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "external_group_code",
                table: "lorvilio_mes_workorder",
                type: "nvarchar(max)",
                nullable: true);

            // It is capped at 50 characters rather than nvarchar(max) because SQL Server cannot
            // use nvarchar(max) columns as index keys, and this column joins the index below.
            migrationBuilder.AddColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_workorder",
                type: "nvarchar(50)",
                maxLength: 50,
                nullable: true);

            // This runs last because it needs device_uid and external_id to exist. Like the
            // indexes it replaces, it is not unique.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_device_uid_unit_uid_reading_def_uid_external_id_stock_external_id",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "device_uid", "unit_uid", "reading_def_uid", "external_id", "stock_external_id" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This index goes first because it depends on device_uid and external_id, which are
            // dropped next.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_device_uid_unit_uid_reading_def_uid_external_id_stock_external_id",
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

            migrationBuilder.DropColumn(
                name: "external_id",
                table: "lorvilio_mes_workorder");

            // Widening back to 255 characters cannot fail on length. It runs before the old index
            // on this column is rebuilt.
            migrationBuilder.AlterColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "nvarchar(255)",
                maxLength: 255,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(50)",
                oldMaxLength: 50,
                oldNullable: true);

            // Rebuilds the two non-unique indexes that Up removed. Data in the dropped columns is
            // not recovered.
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
