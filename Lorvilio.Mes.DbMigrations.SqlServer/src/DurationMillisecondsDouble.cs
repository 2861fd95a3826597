/*
 * Converts eight millisecond-duration columns across six tables from SQL Server int to float,
 * keeping each column's name and nullability. Up and Down mirror each other: Down walks the same
 * columns in the same order and turns each back to int. The designer half of this partial class
 * ties it to MesDbContext and to its place in the migration sequence, and its target model already
 * maps these columns as double.
 */
using Lorvilio.Mes.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Lorvilio.Mes.DbMigrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class DurationMillisecondsDouble : Migration
    {
        /// <summary>
        /// Each int value widens to float exactly, since a double holds every 32-bit integer
        /// without rounding; for example 2147483647 becomes 2147483647.0, so existing rows keep
        /// their values.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AlterColumn<double>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_workorder",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.AlterColumn<double>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_test_prod",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            // stoppage_slice and stoppage each get two columns changed here, the planned duration
            // plus a second duration column, so those two tables appear twice in both Up and Down.
            migrationBuilder.AlterColumn<double>(
                name: "planned_duration_milliseconds",
                table: "lorvilio_mes_stoppage_slice",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.AlterColumn<double>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_stoppage_slice",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            // Unlike the other seven columns this one is NOT NULL before and after, so oldNullable
            // stays at its default of false and SQL Server needs no default value to fill existing
            // rows.
            migrationBuilder.AlterColumn<double>(
                name: "used_planned_duration_milliseconds",
                table: "lorvilio_mes_stoppage",
                type: "float",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int");

            migrationBuilder.AlterColumn<double>(
                name: "planned_duration_milliseconds",
                table: "lorvilio_mes_stoppage",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.AlterColumn<double>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_status",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.AlterColumn<double>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_alert",
                type: "float",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);
        }

        /// <summary>
        /// Narrowing back to int runs each stored value through SQL Server's float-to-int
        /// conversion, which truncates any fraction, so 1500.75 ms becomes 1500. A value above
        /// 2147483647, about 24.8 days in milliseconds, makes that column's ALTER fail with an
        /// arithmetic overflow error.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AlterColumn<int>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_workorder",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_test_prod",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "planned_duration_milliseconds",
                table: "lorvilio_mes_stoppage_slice",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_stoppage_slice",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);

            // Stays NOT NULL on the way back, matching the Up step for this column, so only the
            // type changes and no row is set to null.
            migrationBuilder.AlterColumn<int>(
                name: "used_planned_duration_milliseconds",
                table: "lorvilio_mes_stoppage",
                type: "int",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "float");

            migrationBuilder.AlterColumn<int>(
                name: "planned_duration_milliseconds",
                table: "lorvilio_mes_stoppage",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_status",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "duration_milliseconds",
                table: "lorvilio_mes_alert",
                type: "int",
                nullable: true,
                oldClrType: typeof(double),
                oldType: "float",
                oldNullable: true);
        }
    }
}
