/*
 * Changes eight duration columns in six tables between integer and double precision. Up and Down
 * both read the same list, so the two directions always touch the same columns. Each entry's
 * Nullable flag is passed as both nullable and oldNullable, so only the type changes and the null
 * rule stays. The services store TotalMilliseconds values, such as 1500.5, which need the
 * fractional type.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// Widens the eight millisecond duration columns from integer to double precision, as in the
    /// other providers' version of this step. No target model is recorded for this step.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811151401_DurationMillisecondsDouble")]
    public class DurationMillisecondsDouble : Migration
    {
        /// <summary>
        /// used_planned_duration_milliseconds is the only required column, matching its non-null
        /// integer column in Initial; the other seven are nullable.
        /// </summary>
        private static readonly (string Table, string Column, bool Nullable)[] Columns =
        {
            ("lorvilio_mes_workorder", "duration_milliseconds", true),
            ("lorvilio_mes_test_prod", "duration_milliseconds", true),
            ("lorvilio_mes_stoppage_slice", "planned_duration_milliseconds", true),
            ("lorvilio_mes_stoppage_slice", "duration_milliseconds", true),
            ("lorvilio_mes_stoppage", "used_planned_duration_milliseconds", false),
            ("lorvilio_mes_stoppage", "planned_duration_milliseconds", true),
            ("lorvilio_mes_status", "duration_milliseconds", true),
            ("lorvilio_mes_alert", "duration_milliseconds", true),
        };

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Double precision holds every 32-bit integer exactly, so a stored 1500 becomes
            // 1500.0.
            foreach (var (table, column, nullable) in Columns)
                migrationBuilder.AlterColumn<double>(
                    name: column,
                    table: table,
                    type: "double precision",
                    nullable: nullable,
                    oldClrType: typeof(int),
                    oldType: "integer",
                    oldNullable: nullable);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down walks the same list back to integer; the old type values describe the state Up
            // left.
            foreach (var (table, column, nullable) in Columns)
                migrationBuilder.AlterColumn<int>(
                    name: column,
                    table: table,
                    type: "integer",
                    nullable: nullable,
                    oldClrType: typeof(double),
                    oldType: "double precision",
                    oldNullable: nullable);
        }
    }
}
