/*
 * Makes the updated_on and reset_on columns of lorvilio_mes_counter_status nullable, and Down
 * makes them required again. Both columns keep their datetime(6) type, so only nullability
 * changes. The Designer half of this partial class records the resulting model, where
 * CounterStatus maps UpdatedOn and ResetOn as nullable DateTimeOffset.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    public partial class CounterStatusUpdateOnResetOnNullable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old and new store type are both datetime(6), so existing values are not
            // converted; only NULL becomes allowed.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "datetime(6)",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetime(6)");

            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "datetime(6)",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetime(6)");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Making the column NOT NULL again comes with a default of midnight on 1 January of
            // year 1 at zero offset, the same instant as DateTimeOffset.MinValue.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "datetime(6)",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetime(6)",
                oldNullable: true);

            // Uses the same default and the same datetime(6) type as updated_on above, so both
            // columns end up with matching definitions.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "datetime(6)",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetime(6)",
                oldNullable: true);
        }
    }
}
