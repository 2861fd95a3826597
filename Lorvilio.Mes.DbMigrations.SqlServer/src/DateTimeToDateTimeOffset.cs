/*
 * Up and Down both delegate to Alter, passing the same two store types in swapped order. Alter
 * drops the indexes listed in Indexes, alters every entry of Columns, then recreates the same
 * indexes, all queued on one MigrationBuilder so they run in that order. Columns and Indexes must
 * stay in step: an index over an altered column that is missing from Indexes makes that column
 * change fail.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <summary>
    /// Moves the twelve datetime2 columns that Initial creates to datetimeoffset, which later
    /// target models expect (existing values are read as offset +00:00). SQL Server cannot alter a
    /// column that an index covers, so the three indexes on slice_on and started_on are dropped
    /// first and rebuilt afterwards. No target model is recorded for this step.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20221223072911_DateTimeToDateTimeOffset")]
    public class DateTimeToDateTimeOffset : Migration
    {
        /// <summary>
        /// The nullability flag is used as both the old and the new value, so only the store type
        /// changes, and each ended_on column stays nullable.
        /// </summary>
        private static readonly (string Table, string Column, bool Nullable)[] Columns =
        {
            ("lorvilio_mes_alert", "started_on", false),
            ("lorvilio_mes_alert", "ended_on", true),
            ("lorvilio_mes_counter_slice", "slice_on", false),
            ("lorvilio_mes_counter_slice", "received_on", false),
            ("lorvilio_mes_counter_status", "updated_on", false),
            ("lorvilio_mes_counter_status", "reset_on", false),
            ("lorvilio_mes_stoppage", "started_on", false),
            ("lorvilio_mes_stoppage", "ended_on", true),
            ("lorvilio_mes_stoppage_slice", "started_on", false),
            ("lorvilio_mes_stoppage_slice", "ended_on", true),
            ("lorvilio_mes_workorder", "started_on", false),
            ("lorvilio_mes_workorder", "ended_on", true),
        };

        /// <summary>
        /// Each name must equal the existing index name exactly, or DropIndex fails. The column
        /// arrays are in index key order, which CreateIndex keeps; for example, the counter slice
        /// index has seven key columns and ends with slice_on.
        /// </summary>
        private static readonly (string Name, string Table, string[] Columns)[] Indexes =
        {
            ("IX_lorvilio_mes_counter_slice_tenant_id_unit_uid_reading_def_uid_index_signal_type_measure_unit_slice_on",
                "lorvilio_mes_counter_slice",
                new[] { "tenant_id", "unit_uid", "reading_def_uid", "index", "signal_type", "measure_unit", "slice_on" }),
            ("IX_lorvilio_mes_stoppage_is_planned_priority_started_on",
                "lorvilio_mes_stoppage",
                new[] { "is_planned", "priority", "started_on" }),
            ("IX_lorvilio_mes_stoppage_slice_is_planned_priority_started_on",
                "lorvilio_mes_stoppage_slice",
                new[] { "is_planned", "priority", "started_on" }),
        };

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            Alter(migrationBuilder, "datetime2", "datetimeoffset");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Converting datetimeoffset to datetime2 keeps the local clock time and drops the
            // offset, so 10:00 +02:00 comes back as 10:00, not 08:00.
            Alter(migrationBuilder, "datetimeoffset", "datetime2");
        }

        /// <summary>
        /// oldType and type are the SQL types before and after the change. The passes must run
        /// drop, alter, create: an index still covering a column blocks the alter, and recreating
        /// it any earlier would block the alter the same way.
        /// </summary>
        private static void Alter(MigrationBuilder migrationBuilder, string oldType, string type)
        {
            foreach (var (name, table, _) in Indexes)
                migrationBuilder.DropIndex(name: name, table: table);

            foreach (var (table, column, nullable) in Columns)
                migrationBuilder.AlterColumn<DateTimeOffset>(
                    name: column,
                    table: table,
                    type: type,
                    nullable: nullable,
                    oldClrType: typeof(DateTime),
                    oldType: oldType,
                    oldNullable: nullable);

            // CreateIndex is called without a unique argument, so every rebuilt index is
            // non-unique and carries the same name and table it had when it was dropped.
            foreach (var (name, table, columns) in Indexes)
                migrationBuilder.CreateIndex(name: name, table: table, columns: columns);
        }
    }
}
