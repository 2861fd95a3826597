/*
 * Adds the lorvilio_mes_status table with its primary key and a three-column index; Down drops the
 * table, which also removes the index. Up must create the table before the index that refers to
 * it.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class addtrexmesstatus : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // These columns must agree with the MesStatus mapping in the model snapshot, for
            // example a nullable is_planned and NOT NULL is_online, sync and purge.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    started_on = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    heartbeat_on = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    is_planned = table.Column<bool>(type: "INTEGER", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    is_online = table.Column<bool>(type: "INTEGER", nullable: false),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_status", x => x.id);
                });

            // The name follows the IX_ table_columns pattern, so HasIndex on TenantId,
            // StartedOnUtc and EndedOnUtc maps onto this same index.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_status_tenant_id_started_on_ended_on",
                table: "lorvilio_mes_status",
                columns: new[] { "tenant_id", "started_on", "ended_on" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "lorvilio_mes_status");
        }
    }
}
