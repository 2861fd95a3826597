/*
 * Makes updated_on and reset_on of lorvilio_mes_counter_status nullable in Up and makes both
 * required again in Down. The column type stays timestamp with time zone in both directions. Up
 * only relaxes a rule, so existing rows keep their values. In Down each column gets a default, the
 * smallest DateTimeOffset value at zero offset, which an insert that leaves the column out
 * receives.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Postgres.Migrations
{
    /// <summary>
    /// Lets a counter status row exist before it has been updated or reset, as in the other
    /// providers' version of this step. No target model is recorded for this step.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230124150335_CounterStatus_UpdateOn_ResetOn_Nullable")]
    public class CounterStatusUpdateOnResetOnNullable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // oldClrType and oldType match the new type, so only the null rule changes and the
            // stored timestamps are untouched.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "timestamp with time zone",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "timestamp with time zone");

            // reset_on gets the same change as updated_on, so a row can exist before its counter
            // has ever been reset.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "timestamp with time zone",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "timestamp with time zone");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // oldNullable true describes the state Up left, and nullable false restores the
            // required rule.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "timestamp with time zone",
                oldNullable: true);

            // reset_on is restored the same way, with the same smallest-value default.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "timestamp with time zone",
                oldNullable: true);
        }
    }
}
