/*
 * Reshapes the lorvilio_mes_workorder table for the WorkOrder entity. Up narrows
 * stock_external_id, adds five columns and replaces two older indexes with one six-column
 * composite index. Down undoes these steps in reverse order, so Up and Down should be changed
 * together. The partial class's BuildTargetModel describes the model as it stands once Up has run.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class WorkOrder : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both old indexes are removed before any column change, and their coverage is taken
            // over by the composite index created at the end of Up.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_stock_external_id",
                table: "lorvilio_mes_workorder");

            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder");

            // Shrinks the column from 255 to 50 characters, matching HasMaxLength(50) in the
            // target model. Stored values longer than 50 characters do not fit the new type, and
            // how MySQL treats them depends on its SQL mode.
            migrationBuilder.AlterColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "varchar(50)",
                maxLength: 50,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "varchar(255)",
                oldMaxLength: 255,
                oldNullable: true)
                .Annotation("MySql:CharSet", "utf8mb4")
                .OldAnnotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "description",
                table: "lorvilio_mes_workorder",
                type: "longtext",
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Non-nullable with a default, so rows already in the table get a value when the
            // column is added; ascii_general_ci is the collation used for char(36) Guid columns
            // here.
            migrationBuilder.AddColumn<Guid>(
                name: "device_uid",
                table: "lorvilio_mes_workorder",
                type: "char(36)",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                collation: "ascii_general_ci");

            migrationBuilder.AddColumn<string>(
                name: "display_name",
                table: "lorvilio_mes_workorder",
                type: "longtext",
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "external_group_code",
                table: "lorvilio_mes_workorder",
                type: "longtext",
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Uses the same varchar(50) limit as stock_external_id so both can sit in the
            // composite index created next.
            migrationBuilder.AddColumn<string>(
                name: "external_id",
                table: "lorvilio_mes_workorder",
                type: "varchar(50)",
                maxLength: 50,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Column order follows the HasIndex call in the target model. The name ends in a tilde
            // because the full name would exceed the 64-character identifier limit set in the
            // model annotations.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_device_uid_unit_uid_reading~",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "device_uid", "unit_uid", "reading_def_uid", "external_id", "stock_external_id" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first because it covers device_uid and external_id, which are removed just
            // after.
            migrationBuilder.DropIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_device_uid_unit_uid_reading~",
                table: "lorvilio_mes_workorder");

            // Dropping these columns discards any data written to them since Up ran.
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

            // Widening back to 255 keeps every existing value, since none can exceed 50
            // characters.
            migrationBuilder.AlterColumn<string>(
                name: "stock_external_id",
                table: "lorvilio_mes_workorder",
                type: "varchar(255)",
                maxLength: 255,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "varchar(50)",
                oldMaxLength: 50,
                oldNullable: true)
                .Annotation("MySql:CharSet", "utf8mb4")
                .OldAnnotation("MySql:CharSet", "utf8mb4");

            // Recreates the two indexes removed at the start of Up, with their former names and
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
