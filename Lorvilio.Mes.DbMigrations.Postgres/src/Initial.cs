/*
 * Creates six MES tables with their lookup indexes, and Down drops the same six. Each table has a
 * uuid primary key id, a nullable tenant_id, required unit_uid and reading_def_uid, and remote_id,
 * purge and sync columns. The other columns depend on the kind of record. Durations start as
 * integer milliseconds here, and later steps such as DurationMillisecondsDouble and
 * CounterStatusUpdateOnResetOnNullable change some of these columns. No table declares a foreign
 * key, so each table stands alone.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// The six tables as the other providers' Initial migrations create them, in PostgreSQL types.
    /// The time columns start as timestamp without time zone; PostgreTimestampWithZone turns them
    /// into timestamp with time zone. No target model is recorded for this step.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20221202144350_Initial")]
    public class Initial : Migration
    {
        /// <summary>
        /// All tables are created before any index, since each CreateIndex needs its table to
        /// exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ended_on and duration_milliseconds are nullable, so an alert row can exist before it
            // has an end. value keeps the reading as text, is_array is a required flag, and
            // is_unit_on can be true, false or null.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_alert",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    started_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ended_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    index = table.Column<int>(type: "integer", nullable: true),
                    is_array = table.Column<bool>(type: "boolean", nullable: false),
                    is_unit_on = table.Column<bool>(type: "boolean", nullable: true),
                    value = table.Column<string>(type: "text", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    sync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Each table's key is named PK_ followed by the table name, on the id column
                    // alone.
                    table.PrimaryKey("PK_lorvilio_mes_alert", x => x.id);
                });

            // prev_value, current_value and value are required doubles, so a slice row always has
            // all three numbers. slice_on and received_on are both required, while hint,
            // signal_type, triggered_by and measure_unit are optional text.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    index = table.Column<int>(type: "integer", nullable: true),
                    signal_type = table.Column<string>(type: "text", nullable: true),
                    triggered_by = table.Column<string>(type: "text", nullable: true),
                    measure_unit = table.Column<string>(type: "text", nullable: true),
                    prev_value = table.Column<double>(type: "double precision", nullable: false),
                    current_value = table.Column<double>(type: "double precision", nullable: false),
                    value = table.Column<double>(type: "double precision", nullable: false),
                    hint = table.Column<string>(type: "text", nullable: true),
                    is_unit_on = table.Column<bool>(type: "boolean", nullable: true),
                    slice_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    received_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    sync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Slices have no uniqueness rule beyond the id, so two rows may share every
                    // other column.
                    table.PrimaryKey("PK_lorvilio_mes_counter_slice", x => x.id);
                });

            // A status row has required prev_value, current_value and is_pulse. updated_on and
            // reset_on start out required here, and CounterStatusUpdateOnResetOnNullable later
            // makes them nullable.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    index = table.Column<int>(type: "integer", nullable: true),
                    signal_type = table.Column<string>(type: "text", nullable: true),
                    measure_unit = table.Column<string>(type: "text", nullable: true),
                    prev_value = table.Column<double>(type: "double precision", nullable: false),
                    current_value = table.Column<double>(type: "double precision", nullable: false),
                    is_pulse = table.Column<bool>(type: "boolean", nullable: false),
                    updated_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    reset_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    sync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Status rows are found through the four-column index below rather than
                    // through the key.
                    table.PrimaryKey("PK_lorvilio_mes_counter_status", x => x.id);
                });

            // is_planned is required, while priority and planned_duration_milliseconds are
            // optional. used_planned_duration_milliseconds is required, so each stoppage row
            // carries a used amount, zero included.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    reading_def_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    started_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ended_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    is_planned = table.Column<bool>(type: "boolean", nullable: false),
                    priority = table.Column<int>(type: "integer", nullable: true),
                    triggered_by = table.Column<string>(type: "text", nullable: true),
                    is_unit_on = table.Column<bool>(type: "boolean", nullable: true),
                    planned_duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    used_planned_duration_milliseconds = table.Column<int>(type: "integer", nullable: false),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    sync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // A stoppage row, like every row here, can be open, since ended_on is
                    // nullable.
                    table.PrimaryKey("PK_lorvilio_mes_stoppage", x => x.id);
                });

            // A stoppage slice repeats the stoppage's planned, priority, trigger and unit state
            // columns and adds its own duration_milliseconds; it has no used planned duration
            // column.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    started_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ended_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    is_planned = table.Column<bool>(type: "boolean", nullable: false),
                    planned_duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    priority = table.Column<int>(type: "integer", nullable: true),
                    triggered_by = table.Column<string>(type: "text", nullable: true),
                    is_unit_on = table.Column<bool>(type: "boolean", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    sync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Slices are keyed by their own id and hold no column pointing to a stoppage
                    // row.
                    table.PrimaryKey("PK_lorvilio_mes_stoppage_slice", x => x.id);
                });

            // order_no is optional text, while is_work_order and is_stock are required flags, so
            // each row states which kind of order it is.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_workorder",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uuid", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uuid", nullable: false),
                    started_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ended_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    order_no = table.Column<string>(type: "text", nullable: true),
                    is_work_order = table.Column<bool>(type: "boolean", nullable: false),
                    is_stock = table.Column<bool>(type: "boolean", nullable: false),
                    is_unit_on = table.Column<bool>(type: "boolean", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "integer", nullable: true),
                    remote_id = table.Column<Guid>(type: "uuid", nullable: true),
                    purge = table.Column<bool>(type: "boolean", nullable: false),
                    sync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Work orders get the same three-column lookup index as stoppages, created
                    // below.
                    table.PrimaryKey("PK_lorvilio_mes_workorder", x => x.id);
                });

            // Index names are cut to PostgreSQL's 63-character limit the way EF Core cuts them.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_slice_tenant_id_unit_uid_reading_def_u~",
                table: "lorvilio_mes_counter_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index", "signal_type", "measure_unit", "slice_on" });

            // A B-tree index serves filters on its leading columns, so a lookup by tenant, unit,
            // reading definition and index can use it.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_status_tenant_id_unit_uid_reading_def_~",
                table: "lorvilio_mes_counter_status",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index" });

            // With is_planned and priority ahead of started_on, stoppages of one planned state and
            // priority can be read in start order from the index.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "is_planned", "priority", "started_on" });

            // Stoppages of one tenant, unit and reading definition are found through this index; a
            // filter on unit alone skips its leading tenant_id column.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // The same planned, priority and start order index as on stoppages, for slices.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "is_planned", "priority", "started_on" });

            // The EF Core style shortened name keeps this index under PostgreSQL's identifier
            // limit.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_tenant_id_unit_uid_reading_def_~",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // Orders of one tenant, unit and reading definition, the keys used to find a signal's
            // open orders, are found through this index.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });
        }

        /// <summary>
        /// Dropping a table drops its indexes and primary key with it, so Down needs no DropIndex
        /// calls.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No foreign keys link the tables, so the drop order does not matter.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_alert");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_counter_slice");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_counter_status");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_stoppage");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_stoppage_slice");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_workorder");
        }
    }
}
