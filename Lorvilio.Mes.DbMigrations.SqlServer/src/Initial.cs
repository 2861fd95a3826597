/*
 * Creates the SQL Server schema for six tables in Up and removes it in Down, as an Entity
 * Framework Core migration that shares the partial class Initial with BuildTargetModel, whose
 * model lists the same columns, keys and indexes. Up first creates each table with a single GUID
 * primary key, then adds seven non-unique composite indexes, so each index is created only after
 * the table it names exists. Every table carries tenant_id, unit_uid, reading_def_uid, remote_id,
 * purge and sync, while the other columns vary per table. No foreign keys link the tables, so
 * neither creation nor dropping depends on table order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // id has no database default; the model marks Id as ValueGeneratedOnAdd, so EF Core
            // supplies the Guid when it inserts a row. ended_on and duration_milliseconds are
            // nullable, so a row can be stored with only started_on set. Here value is an
            // nvarchar(max) string, while counter_slice stores value as a float.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_alert",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    started_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime2", nullable: true),
                    index = table.Column<int>(type: "int", nullable: true),
                    is_array = table.Column<bool>(type: "bit", nullable: false),
                    is_unit_on = table.Column<bool>(type: "bit", nullable: true),
                    value = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // The key is named PK_ plus the table name, and the same pattern repeats for
                    // every table below.
                    table.PrimaryKey("PK_lorvilio_mes_alert", x => x.id);
                });

            // signal_type and measure_unit are nvarchar(450) rather than nvarchar(max) because
            // both are key columns of the index created at the end of Up. SQL Server cannot use an
            // nvarchar(max) column as an index key, and 450 characters take at most 900 bytes.
            // triggered_by and hint are not indexed and stay nvarchar(max).
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    index = table.Column<int>(type: "int", nullable: true),
                    signal_type = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    triggered_by = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    measure_unit = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    prev_value = table.Column<double>(type: "float", nullable: false),
                    current_value = table.Column<double>(type: "float", nullable: false),
                    value = table.Column<double>(type: "float", nullable: false),
                    hint = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    is_unit_on = table.Column<bool>(type: "bit", nullable: true),
                    slice_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    received_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // prev_value, current_value and value are non-null floats, so an insert must
                    // send a number for each, even if it is 0.
                    table.PrimaryKey("PK_lorvilio_mes_counter_slice", x => x.id);
                });

            // Unlike counter_slice, signal_type and measure_unit are nvarchar(max) here, which
            // works because this table's index stops at the index column. Changing the index to
            // include either column would first require narrowing its type.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    index = table.Column<int>(type: "int", nullable: true),
                    signal_type = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    measure_unit = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    prev_value = table.Column<double>(type: "float", nullable: false),
                    current_value = table.Column<double>(type: "float", nullable: false),
                    is_pulse = table.Column<bool>(type: "bit", nullable: false),
                    updated_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    reset_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_counter_status", x => x.id);
                });

            // Columns are listed with unit_uid before tenant_id, which only changes their position
            // in the table, not how queries or the indexes treat them.
            // used_planned_duration_milliseconds is a non-null int while
            // planned_duration_milliseconds is nullable; the model maps the first to an int
            // property, so EF Core sends 0 when nothing is set.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    reading_def_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    started_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime2", nullable: true),
                    is_planned = table.Column<bool>(type: "bit", nullable: false),
                    priority = table.Column<int>(type: "int", nullable: true),
                    triggered_by = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    is_unit_on = table.Column<bool>(type: "bit", nullable: true),
                    planned_duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    used_planned_duration_milliseconds = table.Column<int>(type: "int", nullable: false),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_stoppage", x => x.id);
                });

            // Mirrors the stoppage columns except that it has duration_milliseconds in place of
            // used_planned_duration_milliseconds, and it receives the same two indexes.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    started_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime2", nullable: true),
                    is_planned = table.Column<bool>(type: "bit", nullable: false),
                    planned_duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    priority = table.Column<int>(type: "int", nullable: true),
                    triggered_by = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    is_unit_on = table.Column<bool>(type: "bit", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_stoppage_slice", x => x.id);
                });

            // is_work_order and is_stock are non-null bits, so every insert sets both; order_no is
            // nullable nvarchar(max) and therefore cannot be added to an index without changing
            // its type.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_workorder",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    tenant_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    unit_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    reading_def_uid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    started_on = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime2", nullable: true),
                    order_no = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    is_work_order = table.Column<bool>(type: "bit", nullable: false),
                    is_stock = table.Column<bool>(type: "bit", nullable: false),
                    is_unit_on = table.Column<bool>(type: "bit", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    purge = table.Column<bool>(type: "bit", nullable: false),
                    sync = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_workorder", x => x.id);
                });

            // Non-unique, so repeated combinations and null tenant_id, index, signal_type or
            // measure_unit values are all allowed. Key order matters: a query filtering on
            // tenant_id and unit_uid can seek on this index, one filtering only on slice_on
            // cannot. The name is 104 characters, under the 128-character identifier limit given
            // in the model annotations.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_slice_tenant_id_unit_uid_reading_def_uid_index_signal_type_measure_unit_slice_on",
                table: "lorvilio_mes_counter_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index", "signal_type", "measure_unit", "slice_on" });

            // Non-unique, so the database does not prevent two status rows for the same tenant,
            // unit, reading definition and index; any one-row-per-key rule must be kept by the
            // code that writes them.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_status_tenant_id_unit_uid_reading_def_uid_index",
                table: "lorvilio_mes_counter_status",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index" });

            // Leads with is_planned and priority, so lookups that fix both and then filter or sort
            // by started_on can read a contiguous range. Rows with null priority are still
            // indexed.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "is_planned", "priority", "started_on" });

            // Second index on the same table, keyed like the other per-unit indexes; every insert
            // into stoppage updates both indexes and the primary key.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // Same columns and order as the stoppage index at the start of this group, applied to
            // the slice table.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "is_planned", "priority", "started_on" });

            // Same per-unit key as on stoppage, so both tables can be searched the same way by
            // tenant, unit and reading definition.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // The only secondary index on workorder; order_no, started_on and the flags are not
            // indexed.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops tables in the order Up created them; with no foreign keys the order is
            // free. Dropping a table removes its rows and indexes, so no DropIndex calls precede
            // it and all stored data in these tables is lost.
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

            // Last of the six drops; after Down completes none of the tables created in Up remain.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_workorder");
        }
    }
}
