/*
 * Builds the initial SQLite schema of six independent tables (alerts, counter slices, counter
 * status, stoppages, stoppage slices and work orders), then adds seven non-unique lookup indexes.
 * Up creates every table first and every index after it, because an index can only be created on a
 * table that already exists. Down reverses the whole migration by dropping the six tables.
 * BuildTargetModel in this same partial class records the matching entity model that EF Core
 * compares against when the next migration is scaffolded, so a column renamed here without
 * changing it there would produce a spurious diff later.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Guids and DateTimes use SQLite TEXT and booleans use INTEGER (0 or 1), since SQLite
            // has no native types for them. The id column has no database default, so the
            // inserting code must supply the Guid. Columns declared nullable: false reject a raw
            // SQL insert that omits them.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_alert",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    started_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ended_on = table.Column<DateTime>(type: "TEXT", nullable: true),
                    index = table.Column<int>(type: "INTEGER", nullable: true),
                    is_array = table.Column<bool>(type: "INTEGER", nullable: false),
                    is_unit_on = table.Column<bool>(type: "INTEGER", nullable: true),
                    value = table.Column<string>(type: "TEXT", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Because id is TEXT rather than INTEGER, this key is not an alias for
                    // SQLite's rowid; SQLite backs it with its own automatic unique index.
                    table.PrimaryKey("PK_lorvilio_mes_alert", x => x.id);
                });

            // prev_value, current_value and value are non-null REAL (double) columns, so a missing
            // reading cannot be stored as NULL and must be written as some number.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    index = table.Column<int>(type: "INTEGER", nullable: true),
                    signal_type = table.Column<string>(type: "TEXT", nullable: true),
                    triggered_by = table.Column<string>(type: "TEXT", nullable: true),
                    measure_unit = table.Column<string>(type: "TEXT", nullable: true),
                    prev_value = table.Column<double>(type: "REAL", nullable: false),
                    current_value = table.Column<double>(type: "REAL", nullable: false),
                    value = table.Column<double>(type: "REAL", nullable: false),
                    hint = table.Column<string>(type: "TEXT", nullable: true),
                    is_unit_on = table.Column<bool>(type: "INTEGER", nullable: true),
                    slice_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    received_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The alert table gets no secondary index, but this table gets the
                    // seven-column composite index created further down.
                    table.PrimaryKey("PK_lorvilio_mes_counter_slice", x => x.id);
                });

            // Holds one row per counter; the columns are prev_value, current_value, updated_on and
            // reset_on, with no slice_on. Both updated_on and reset_on are non-null, so a counter
            // that was never reset still needs a value in reset_on.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    index = table.Column<int>(type: "INTEGER", nullable: true),
                    signal_type = table.Column<string>(type: "TEXT", nullable: true),
                    measure_unit = table.Column<string>(type: "TEXT", nullable: true),
                    prev_value = table.Column<double>(type: "REAL", nullable: false),
                    current_value = table.Column<double>(type: "REAL", nullable: false),
                    is_pulse = table.Column<bool>(type: "INTEGER", nullable: false),
                    updated_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    reset_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The table keeps its primary key as its only constraint: no uniqueness rule
                    // on tenant_id, unit_uid, reading_def_uid and index, so duplicate counters for
                    // one key are not prevented here.
                    table.PrimaryKey("PK_lorvilio_mes_counter_status", x => x.id);
                });

            // unit_uid is listed before tenant_id here, unlike the other tables; this changes only
            // the physical column order, since EF Core maps columns by name.
            // used_planned_duration_milliseconds is non-null, so EF Core writes 0 when the
            // property keeps its default.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    reading_def_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    started_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ended_on = table.Column<DateTime>(type: "TEXT", nullable: true),
                    is_planned = table.Column<bool>(type: "INTEGER", nullable: false),
                    priority = table.Column<int>(type: "INTEGER", nullable: true),
                    triggered_by = table.Column<string>(type: "TEXT", nullable: true),
                    is_unit_on = table.Column<bool>(type: "INTEGER", nullable: true),
                    planned_duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    used_planned_duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Duration columns are CLR int, so the largest duration they can hold is
                    // 2,147,483,647 ms, about 24.8 days.
                    table.PrimaryKey("PK_lorvilio_mes_stoppage", x => x.id);
                });

            // Has the same shape as the stoppage table, except that
            // used_planned_duration_milliseconds is replaced by a nullable duration_milliseconds.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    started_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ended_on = table.Column<DateTime>(type: "TEXT", nullable: true),
                    is_planned = table.Column<bool>(type: "INTEGER", nullable: false),
                    planned_duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    priority = table.Column<int>(type: "INTEGER", nullable: true),
                    triggered_by = table.Column<string>(type: "TEXT", nullable: true),
                    is_unit_on = table.Column<bool>(type: "INTEGER", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Gets the same pair of secondary indexes as the stoppage table, created
                    // below.
                    table.PrimaryKey("PK_lorvilio_mes_stoppage_slice", x => x.id);
                });

            // is_work_order and is_stock are independent non-null flags, and the schema does
            // nothing to stop both being set on one row.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_workorder",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    tenant_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    unit_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "TEXT", nullable: false),
                    started_on = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ended_on = table.Column<DateTime>(type: "TEXT", nullable: true),
                    order_no = table.Column<string>(type: "TEXT", nullable: true),
                    is_work_order = table.Column<bool>(type: "INTEGER", nullable: false),
                    is_stock = table.Column<bool>(type: "INTEGER", nullable: false),
                    is_unit_on = table.Column<bool>(type: "INTEGER", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    remote_id = table.Column<Guid>(type: "TEXT", nullable: true),
                    sync = table.Column<bool>(type: "INTEGER", nullable: false),
                    purge = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // This is the last table; every index is created only after all six tables
                    // exist.
                    table.PrimaryKey("PK_lorvilio_mes_workorder", x => x.id);
                });

            // The index is non-unique, so repeated slices with identical keys are allowed. As a
            // B-tree it helps most when a query constrains its leading columns: for example,
            // tenant_id plus unit_uid plus reading_def_uid can use it, but a filter on slice_on
            // alone cannot seek with it.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_slice_tenant_id_unit_uid_reading_def_uid_index_signal_type_measure_unit_slice_on",
                table: "lorvilio_mes_counter_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index", "signal_type", "measure_unit", "slice_on" });

            // Built on the same leading columns as the counter slice index, so a query for one
            // counter matches this index's full key.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_status_tenant_id_unit_uid_reading_def_uid_index",
                table: "lorvilio_mes_counter_status",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index" });

            // This index fits queries that filter on is_planned and priority and then order by or
            // range over started_on. Since started_on is stored as TEXT, that ordering is a text
            // comparison, which is only chronological while every value uses the same format.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "is_planned", "priority", "started_on" });

            // Every per-unit index puts tenant_id first. That column is nullable, and a query
            // comparing it with = NULL matches no rows in SQL, so rows without a tenant must be
            // looked up with IS NULL.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // Mirrors the stoppage index on is_planned, priority and started_on, so both tables
            // can be searched the same way.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "is_planned", "priority", "started_on" });

            // Mirrors the stoppage per-unit index on tenant_id, unit_uid and reading_def_uid.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // The work order table gets only this per-unit index; nothing indexes order_no, so a
            // search by order number scans the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down never drops the indexes by name, because dropping a SQLite table also removes
            // the indexes defined on it. Every row in these tables is lost.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_alert");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_counter_slice");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_counter_status");

            // No table has a foreign key to another, so the tables can be dropped in any order.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_stoppage");

            migrationBuilder.DropTable(
                name: "lorvilio_mes_stoppage_slice");

            // After this drop the database holds none of the tables this migration created.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_workorder");
        }
    }
}
