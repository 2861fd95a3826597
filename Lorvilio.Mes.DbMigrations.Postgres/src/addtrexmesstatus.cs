/*
 * Adds the PostgreSQL table lorvilio_mes_status, which backs the MesStatus entity described in
 * this class's BuildTargetModel. Up creates the table and then its index, and Down drops the
 * table, so applying Down after Up returns the schema to its earlier state.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811100733_add lorvilio_mes_status")]
    public partial class addtrexmesstatus : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Column names and nullability match the MesStatus mapping. The id column has no
            // database default, so every insert must supply its own value.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    started_on = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    heartbeat_on = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    is_planned = table.Column<bool>(type: "boolean", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    is_online = table.Column<bool>(type: "boolean", nullable: false),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    sync = table.Column<bool>(type: "boolean", nullable: false),
                    purge = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The key covers id only, so tenant_id is not part of row identity.
                    table.PrimaryKey("PK_lorvilio_mes_status", x => x.id);
                });

            // tenant_id comes first in this index, so it best serves lookups scoped to one tenant
            // and then narrowed by start and end times.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_status_tenant_id_started_on_ended_on",
                table: "lorvilio_mes_status",
                columns: new[] { "tenant_id", "started_on", "ended_on" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its key and index, so no separate DropIndex call is
            // needed.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_status");
        }
    }
}
