/*
 * Up and Down walk one shared Columns table and issue one AlterColumn per entry, so both
 * directions touch the same twelve columns in the same order and change only the store type, never
 * the nullability or the CLR type.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// Moves the twelve time columns that Initial creates from timestamp without time zone to
    /// timestamp with time zone (the other providers' versions of this step are empty). No target
    /// model is recorded for this step.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20221209122448_PostgreTimestampWithZone")]
    public class PostgreTimestampWithZone : Migration
    {
        /// <summary>
        /// Each entry gives table, column and whether it allows NULL; that flag is passed as both
        /// the old and the new nullability, so ("lorvilio_mes_alert", "ended_on", true) stays
        /// nullable both ways.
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
        /// PostgreSQL converts each existing timestamp without time zone by reading it as local
        /// time in the session's TimeZone setting, so under a UTC session the stored clock values
        /// become the same UTC instants.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No index handling is needed here, since PostgreSQL rebuilds the indexes on a column
            // itself when its type changes.
            foreach (var (table, column, nullable) in Columns)
                migrationBuilder.AlterColumn<DateTime>(
                    name: column,
                    table: table,
                    type: "timestamp with time zone",
                    nullable: nullable,
                    oldClrType: typeof(DateTime),
                    oldType: "timestamp without time zone",
                    oldNullable: nullable);
        }

        /// <summary>
        /// The reverse cast renders each instant in the session's TimeZone and drops the offset, so
        /// Down restores the values Up started from only under the same session time zone.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            foreach (var (table, column, nullable) in Columns)
                migrationBuilder.AlterColumn<DateTime>(
                    name: column,
                    table: table,
                    type: "timestamp without time zone",
                    nullable: nullable,
                    oldClrType: typeof(DateTime),
                    oldType: "timestamp with time zone",
                    oldNullable: nullable);
        }
    }
}
