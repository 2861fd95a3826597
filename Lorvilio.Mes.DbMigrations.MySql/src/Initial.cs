/*
 * Builds the MySQL schema for the six tables that BuildTargetModel maps, and removes it again. Up
 * first sets the database character set, then creates each table with a char(36) Guid primary key
 * named id. Only after all tables exist does it add seven non-unique indexes, because each index
 * names a table that must already be there. Down drops the six tables, which also removes their
 * indexes and every stored row. No table holds a foreign key to another, so neither method depends
 * on the order of the tables among themselves.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Making utf8mb4 the database default means tables or columns created later without
            // their own character set get four-byte UTF-8. Each table and string column below also
            // states it explicitly.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Every Guid column is char(36), the 36-character hyphenated text form, with
            // ascii_general_ci collation so each character takes one byte; under utf8mb4 the same
            // key could reserve up to 144 bytes. datetime(6) keeps microseconds, so DateTime ticks
            // finer than one microsecond do not survive a round trip. The nullable flags follow
            // the model: ended_on, index, is_unit_on, value, tenant_id and remote_id may be NULL,
            // while sync and purge must always be supplied.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_alert",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    unit_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    reading_def_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    started_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    index = table.Column<int>(type: "int", nullable: true),
                    is_array = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    is_unit_on = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    value = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on id is the table's only constraint, so two rows can never
                    // share an id; nothing ties this table to the others.
                    table.PrimaryKey("PK_lorvilio_mes_alert", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // signal_type and measure_unit are varchar(255) here, not longtext as in
            // counter_status, because both sit in the composite index created below, and MySQL
            // cannot index a TEXT column without a prefix length. prev_value, current_value and
            // value are non-null doubles, and slice_on and received_on are both required.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    unit_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    reading_def_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    index = table.Column<int>(type: "int", nullable: true),
                    signal_type = table.Column<string>(type: "varchar(255)", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    triggered_by = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    measure_unit = table.Column<string>(type: "varchar(255)", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    prev_value = table.Column<double>(type: "double", nullable: false),
                    current_value = table.Column<double>(type: "double", nullable: false),
                    value = table.Column<double>(type: "double", nullable: false),
                    hint = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    is_unit_on = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    slice_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    received_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // Rows are keyed by id alone, and the seven-column index below is not unique,
                    // so several slices may share the same tenant, unit, reading definition,
                    // index, signal type, measure unit and slice_on.
                    table.PrimaryKey("PK_lorvilio_mes_counter_slice", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table keeps signal_type and measure_unit as longtext because its index below
            // stops at index and leaves both columns out. Putting either column into an index
            // would first require a varchar type or a prefix length.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_counter_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    unit_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    reading_def_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    index = table.Column<int>(type: "int", nullable: true),
                    signal_type = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    measure_unit = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    prev_value = table.Column<double>(type: "double", nullable: false),
                    current_value = table.Column<double>(type: "double", nullable: false),
                    is_pulse = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    updated_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    reset_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // Because the tenant, unit, reading definition and index lookup is a separate
                    // non-unique index, more than one status row can exist for the same
                    // combination.
                    table.PrimaryKey("PK_lorvilio_mes_counter_status", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // used_planned_duration_milliseconds is the only non-null duration column, so every
            // insert must carry a value for it, whereas planned_duration_milliseconds and priority
            // may be NULL. All millisecond columns are signed int, capping them at 2,147,483,647
            // ms, about 24.8 days.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    unit_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    reading_def_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    started_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    is_planned = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    priority = table.Column<int>(type: "int", nullable: true),
                    triggered_by = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    is_unit_on = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    planned_duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    used_planned_duration_milliseconds = table.Column<int>(type: "int", nullable: false),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // Both lookup indexes for this table are added further down, after every table
                    // has been created.
                    table.PrimaryKey("PK_lorvilio_mes_stoppage", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Has the same shape as the stoppage table, except that it carries a nullable
            // duration_milliseconds in place of the used planned duration. It gets the same two
            // indexes below.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_stoppage_slice",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    unit_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    reading_def_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    started_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    is_planned = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    planned_duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    priority = table.Column<int>(type: "int", nullable: true),
                    triggered_by = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    is_unit_on = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_stoppage_slice", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // order_no is longtext and no index created here covers it. is_work_order and is_stock
            // are required booleans stored as tinyint(1), holding 0 or 1.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_workorder",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    unit_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    reading_def_uid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    started_on = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    ended_on = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    order_no = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    is_work_order = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    is_stock = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    is_unit_on = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lorvilio_mes_workorder", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The name is cut to 64 characters and ends in ~. IX_ (3) plus
            // lorvilio_mes_counter_slice_ (27) plus tenant_id_ (10) plus unit_uid_ (9) plus
            // reading_def_ui (14) gives 63, and the ~ makes 64, the Relational:MaxIdentifierLength
            // recorded in BuildTargetModel. Column order matters for a B-tree index: equality on
            // the first six columns followed by a range on slice_on can use it fully, while a
            // filter on slice_on alone cannot seek with it.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_slice_tenant_id_unit_uid_reading_def_ui~",
                table: "lorvilio_mes_counter_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index", "signal_type", "measure_unit", "slice_on" });

            // This name is also cut to 64 characters and ends in ~. Because tenant_id leads and is
            // nullable, rows with no tenant are still indexed and can be found with IS NULL.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_counter_status_tenant_id_unit_uid_reading_def_u~",
                table: "lorvilio_mes_counter_status",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid", "index" });

            // With is_planned first and priority second, queries that fix both and range over
            // started_on can read rows in time order straight from the index. A filter on priority
            // or started_on alone skips the leftmost column and cannot seek with this index.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "is_planned", "priority", "started_on" });

            // At 59 characters (IX_ 3, lorvilio_mes_stoppage_ 22, tenant_id_ 10, unit_uid_ 9,
            // reading_def_uid 15), the name fits under the 64-character limit and is kept whole.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_stoppage",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // Mirrors the stoppage index on the slice table, so the same leftmost-column rule
            // applies.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_is_planned_priority_started_on",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "is_planned", "priority", "started_on" });

            // The full name would be 65 characters, one over the limit: 50 characters up to
            // unit_uid_, plus reading_def_uid at 15. Cutting it to reading_def_u and adding ~
            // brings it to exactly 64.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_stoppage_slice_tenant_id_unit_uid_reading_def_u~",
                table: "lorvilio_mes_stoppage_slice",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });

            // This name adds up to 60 characters (IX_ 3, lorvilio_mes_workorder_ 23, then 10, 9
            // and 15), so it needs no truncation.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_workorder_tenant_id_unit_uid_reading_def_uid",
                table: "lorvilio_mes_workorder",
                columns: new[] { "tenant_id", "unit_uid", "reading_def_uid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also drops its primary key and indexes, so Down needs no DropIndex
            // calls.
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

            // After this last drop, the utf8mb4 database default set at the start of Up stays in
            // place, because Down contains no AlterDatabase call.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_workorder");
        }
    }
}
