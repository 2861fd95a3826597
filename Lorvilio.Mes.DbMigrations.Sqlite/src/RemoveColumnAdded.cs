/*
 * Changes the SQLite schema of eight MES tables and records the entity model that results. Up
 * switches every timestamp column from TEXT, read as DateTimeOffset, to INTEGER, read as long,
 * while leaving each column's nullability unchanged. It also adds a non-null boolean remove
 * column, defaulting to false, to each table. Down drops those columns first and then turns each
 * timestamp back into TEXT, with exactly one Down step for every Up step. BuildTargetModel
 * describes the model as it stands once Up has run, with long timestamps and Remove flags, so it
 * must agree with the column types Up writes.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to MesDbContext, so only that context's migrator
    /// applies it. The id in the Migration attribute sets its place in the ordered list of
    /// migrations and is the key written to the migrations history table once it runs.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230821112837_RemoveColumnAdded")]
    public class RemoveColumnAdded : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // AlterColumn names the current CLR and store type through oldClrType and oldType, so
            // the provider knows the starting shape. SQLite cannot change a column's type in
            // place, so the EF Core SQLite provider carries this out by rebuilding the table with
            // the new column type and copying the rows across. Both nullable and oldNullable are
            // true here, so rows without a system start time keep null.
            migrationBuilder.AlterColumn<long>(
                name: "started_on_system",
                table: "lorvilio_mes_workorder",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // Leaving out oldNullable means false, so started_on is required both before and
            // after. Only the storage type changes, and every existing row must already hold a
            // value for it.
            migrationBuilder.AlterColumn<long>(
                name: "started_on",
                table: "lorvilio_mes_workorder",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // ended_on stays optional on both sides, so open work orders that carry no end keep
            // null through the conversion.
            migrationBuilder.AlterColumn<long>(
                name: "ended_on",
                table: "lorvilio_mes_workorder",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // A non-null column added to a table that may already hold rows needs a default. With
            // defaultValue false, every existing work order gets false, which SQLite stores as 0
            // in an INTEGER column. New rows take whatever value the insert supplies.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_workorder",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The test production table has no started_on_system column, so only two of its
            // timestamps change. Down has matching steps for just these two.
            migrationBuilder.AlterColumn<long>(
                name: "started_on",
                table: "lorvilio_mes_test_prod",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // The optional end time follows the same rule as in the other tables: nullable before
            // and after, with only the type pair swapped.
            migrationBuilder.AlterColumn<long>(
                name: "ended_on",
                table: "lorvilio_mes_test_prod",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // This gives the test production rows the same remove flag as every other table here,
            // with existing rows set to false.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_test_prod",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The stoppage slice table carries all three timestamps, like the work order table, so
            // all three are converted.
            migrationBuilder.AlterColumn<long>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // This start time is required. oldNullable is absent, so it defaults to false, and the
            // column's non-null rule carries over.
            migrationBuilder.AlterColumn<long>(
                name: "started_on",
                table: "lorvilio_mes_stoppage_slice",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // The slice end time is optional and stays so. Unfinished slices with null end times
            // pass through unchanged.
            migrationBuilder.AlterColumn<long>(
                name: "ended_on",
                table: "lorvilio_mes_stoppage_slice",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The remove flag for stoppage slices. The same non-null, default-false rule applies
            // as for the other seven tables.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The stoppage table mirrors the stoppage slice table: an optional system start time,
            // a required start and an optional end, all moved from TEXT to INTEGER.
            migrationBuilder.AlterColumn<long>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The required stoppage start. Any row here must already hold a value, because the
            // column stays non-null.
            migrationBuilder.AlterColumn<long>(
                name: "started_on",
                table: "lorvilio_mes_stoppage",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // The optional stoppage end time, converted with its nullability kept.
            migrationBuilder.AlterColumn<long>(
                name: "ended_on",
                table: "lorvilio_mes_stoppage",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The remove flag for stoppages, added after the three timestamp changes on the same
            // table.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_stoppage",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The status table has no started_on_system. Instead it carries heartbeat_on, so its
            // three converted columns differ from those of the stoppage tables.
            migrationBuilder.AlterColumn<long>(
                name: "started_on",
                table: "lorvilio_mes_status",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // heartbeat_on is optional on both sides, so status rows that never recorded a
            // heartbeat keep null.
            migrationBuilder.AlterColumn<long>(
                name: "heartbeat_on",
                table: "lorvilio_mes_status",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The optional status end time is converted the same way as the other end columns.
            migrationBuilder.AlterColumn<long>(
                name: "ended_on",
                table: "lorvilio_mes_status",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The remove flag for status rows. Existing rows get false.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_status",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The counter status table has no start or end columns. Its two timestamps, updated_on
            // and reset_on, are both optional, so neither conversion has to deal with a required
            // value.
            migrationBuilder.AlterColumn<long>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // reset_on stays nullable, so counters that were never reset keep null after the
            // change.
            migrationBuilder.AlterColumn<long>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The remove flag for counter status rows, non-null with a default of false.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_status",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // In the counter slice table both timestamps are required. Neither slice_on nor
            // received_on gives oldNullable, so both stay non-null.
            migrationBuilder.AlterColumn<long>(
                name: "slice_on",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // received_on is converted like slice_on. The model maps it to a property named
            // ReceivedOn, without the Utc suffix the other timestamps carry.
            migrationBuilder.AlterColumn<long>(
                name: "received_on",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // The remove flag for counter slices, defaulting to false for existing rows.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_counter_slice",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The alert table has only a start and an end timestamp. The start is required.
            migrationBuilder.AlterColumn<long>(
                name: "started_on",
                table: "lorvilio_mes_alert",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // The optional alert end time. This is the last type change in Up.
            migrationBuilder.AlterColumn<long>(
                name: "ended_on",
                table: "lorvilio_mes_alert",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // The eighth and last remove column. After this, every table touched by Up has one.
            migrationBuilder.AddColumn<bool>(
                name: "remove",
                table: "lorvilio_mes_alert",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes the added flags before reverting types. Whatever the remove columns
            // held is lost here and cannot be recovered by running Up again, which writes false
            // into every row.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_workorder");

            // Each DropColumn undoes exactly one AddColumn from Up, table for table.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_test_prod");

            // This drops the stoppage slice flag added in Up.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_stoppage_slice");

            // This drops the stoppage flag added in Up.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_stoppage");

            // This drops the status flag added in Up.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_status");

            // This drops the counter status flag added in Up.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_counter_status");

            // This drops the counter slice flag added in Up.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_counter_slice");

            // This drops the alert flag added in Up. After this, only type reversals remain.
            migrationBuilder.DropColumn(
                name: "remove",
                table: "lorvilio_mes_alert");

            // Each reversal swaps the type pairs used in Up: the target becomes TEXT and
            // DateTimeOffset, and the old type becomes INTEGER and long. Nullability is kept, so
            // this column stays optional.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_workorder",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The required work order start goes back to TEXT. nullable is false and oldNullable
            // is absent, so the non-null rule is kept.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on",
                table: "lorvilio_mes_workorder",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The optional work order end goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ended_on",
                table: "lorvilio_mes_workorder",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The test production table reverts only its two converted columns, matching Up.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on",
                table: "lorvilio_mes_test_prod",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The optional test production end goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ended_on",
                table: "lorvilio_mes_test_prod",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The stoppage slice reversal covers all three timestamps, beginning with the optional
            // system start time.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage_slice",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The required stoppage slice start goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on",
                table: "lorvilio_mes_stoppage_slice",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The optional stoppage slice end goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ended_on",
                table: "lorvilio_mes_stoppage_slice",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The stoppage reversal mirrors the stoppage slice reversal, column for column.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on_system",
                table: "lorvilio_mes_stoppage",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The required stoppage start goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on",
                table: "lorvilio_mes_stoppage",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The optional stoppage end goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ended_on",
                table: "lorvilio_mes_stoppage",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The status reversal covers started_on, heartbeat_on and ended_on. Only started_on is
            // required.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on",
                table: "lorvilio_mes_status",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The optional heartbeat column goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "heartbeat_on",
                table: "lorvilio_mes_status",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The optional status end goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ended_on",
                table: "lorvilio_mes_status",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The counter status reversal covers its two optional timestamps.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "updated_on",
                table: "lorvilio_mes_counter_status",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The optional reset time goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "reset_on",
                table: "lorvilio_mes_counter_status",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // Both counter slice timestamps are required and stay so when reverted.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "slice_on",
                table: "lorvilio_mes_counter_slice",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The required received time goes back to TEXT.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "received_on",
                table: "lorvilio_mes_counter_slice",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The alert reversal covers the required start and then the optional end.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "started_on",
                table: "lorvilio_mes_alert",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The optional alert end goes back to TEXT. This is the last step of Down.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ended_on",
                table: "lorvilio_mes_alert",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Each entity is named by a string rather than a CLR type, so this model does not
            // depend on the entity classes as they exist now. HasColumnName maps each property to
            // its snake_case column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // For a Guid key marked ValueGeneratedOnAdd, EF Core creates a new Guid on the
                    // client when an entity is added with an empty Id. The key is stored as TEXT.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Durations are stored as REAL doubles in milliseconds, apart from the INTEGER
                    // timestamp columns.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    // The property EndedOnUtc maps to the column ended_on. LINQ queries use the
                    // property name, and the long? type matches the nullable INTEGER column Up
                    // creates.
                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    // Index is an optional integer. It is part of the indexes of several other
                    // entities, but not this one.
                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // Non-null bools are stored as INTEGER 0 or 1. Nullable ones, such as IsUnitOn
                    // below, may also hold null.
                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // Purge, Remove and Sync are non-null flags that appear on every entity in
                    // this model.
                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    // ReadingDefUid is a required Guid stored as TEXT. It is the third column of
                    // this entity's index.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    // Remove has no default in the model. The false default exists only in the
                    // AddColumn from Up, so inserts through EF Core write the property's own
                    // value.
                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // A required long, matching the non-null INTEGER started_on column.
                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    // TenantId is optional but leads most indexes here. A null tenant is allowed,
                    // and SQLite sorts nulls before other values in an ascending index.
                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    // The alert's Value is free text, while the counter slice and test production
                    // entities store Value as a double and a bool.
                    b.Property<string>("Value")
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // A non-unique composite index. A lookup can seek on it when it filters on
                    // TenantId, then TenantId with UnitUid, then all three, left to right. A
                    // filter on UnitUid alone cannot seek on it.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // A null schema places the table in the database's default namespace, since
                    // SQLite has no schemas.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // The counter slice entity holds counter readings, with previous and current values,
            // anomaly data and a required slice time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // The anomaly values are optional doubles, left null when no anomaly is
                    // recorded.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_value");

                    // CurrentValue, PrevValue and Value are required doubles. A row cannot be
                    // saved with any of them missing.
                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // ExcludeFromOee is a bool? with a store default of false and is marked
                    // ValueGeneratedOnAdd. If the property is null at insert, EF Core leaves the
                    // column out and the database writes false. An explicit true or false is
                    // written as given.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("TEXT")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsPotentialAnomaly is optional, so a null is stored apart from an explicit
                    // false.
                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    // ReceivedOn is a required long on the INTEGER received_on column that Up
                    // converts.
                    b.Property<long>("ReceivedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    // SliceOn is the last column of the seven-column index below, which makes it
                    // the range or ordering key within a fixed prefix.
                    b.Property<long>("SliceOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("TEXT")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("REAL")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Example: with equal TenantId, UnitUid, ReadingDefUid, Index, SignalType and
                    // MeasureUnit, the matching rows lie together in the index, ordered by
                    // SliceOn. A range on slice_on can then seek straight to its first row.
                    // Skipping a middle column, such as SignalType, stops the seek at that column.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // The counter status entity keeps one running state per counter, with current and
            // previous values, optional update and reset times, and a pulse flag.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // The same null-to-false store default as on counter slices. A status inserted
                    // with null ExcludeFromOee is stored as false.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsPulse is a required flag, stored as 0 or 1.
                    b.Property<bool>("IsPulse")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_pulse");

                    b.Property<string>("MeasureUnit")
                        .HasColumnType("TEXT")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // ResetOn is optional, matching the nullable reset_on column from Up.
                    b.Property<long?>("ResetOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    // UpdatedOn is optional, matching the nullable updated_on column from Up.
                    b.Property<long?>("UpdatedOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // The index covers TenantId, UnitUid, ReadingDefUid and Index, but not
                    // SignalType or MeasureUnit, unlike the counter slice index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // The MES status entity has no unit or reading columns. Its rows are keyed only by
            // tenant and time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc is optional, matching the nullable heartbeat_on column from
                    // Up.
                    b.Property<long?>("HeartbeatOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsOnline is required here, while IsPlanned on this entity is nullable.
                    // Stoppages, by contrast, declare IsPlanned as non-null.
                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // With TenantId fixed, rows are ordered by StartedOnUtc and then EndedOnUtc.
                    // Example: a tenant's statuses starting after a given long value can be found
                    // by a seek on the first two columns.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // The stoppage entity adds planned-duration accounting to the start, end and system
            // start times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    // The same null-to-false store default for ExcludeFromOee as on the counter
                    // entities.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsPlanned is non-null here and leads the first stoppage index.
                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // PlannedDurationMilliseconds is optional, while
                    // UsedPlannedDurationMilliseconds further down is required.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("planned_duration_milliseconds");

                    // Priority is an optional int. Null priorities sort before numbered ones
                    // inside the IsPlanned index.
                    b.Property<int?>("Priority")
                        .HasColumnType("INTEGER")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // StartedOnSystemTimeUtc maps to started_on_system. It is an optional long,
                    // matching the column converted in Up.
                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    // TriggeredBy is optional free text.
                    b.Property<string>("TriggeredBy")
                        .HasColumnType("TEXT")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    // UsedPlannedDurationMilliseconds is a required double. Only the stoppage
                    // entity has it; the stoppage slice entity does not.
                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Example: for IsPlanned true and Priority 2, the matching rows are ordered by
                    // StartedOnUtc, so the earliest start can be read from the index without
                    // sorting.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // A second index serves lookups by tenant, unit and reading definition. It is
                    // the same as the alert index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // The stoppage slice entity repeats the stoppage columns, but adds
            // DurationMilliseconds and has no UsedPlannedDurationMilliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    // The same null-to-false store default for ExcludeFromOee.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("INTEGER")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // The optional system start time, matching the started_on_system column
                    // converted in Up.
                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("TEXT")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Both stoppage indexes are repeated here with the same column order, so
                    // queries on slices can seek the same way as queries on stoppages.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // The test production entity stores a boolean Value for each unit and index, with a
            // start and an optional end time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    // Value is a required bool here, stored as INTEGER 0 or 1.
                    b.Property<bool>("Value")
                        .HasColumnType("INTEGER")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // This index has no ReadingDefUid: it orders rows by tenant, unit and then
                    // Index.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // The work order entity carries order and stock details together with the three
            // timestamps converted in Up.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // DeviceUid is a required Guid with a store default and is marked
                    // ValueGeneratedOnAdd, so EF Core may leave it out of an insert and let the
                    // database supply it. It is the second column of the work order index.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("REAL")
                        .HasColumnName("duration_milliseconds");

                    b.Property<long?>("EndedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) is kept in the model, but SQLite does not enforce declared
                    // lengths on TEXT columns.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("TEXT")
                        .HasColumnName("instance_id");

                    // IsStock and IsWorkOrder are two separate required flags, each stored as 0 or
                    // 1.
                    b.Property<bool>("IsStock")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("TEXT")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .HasColumnType("INTEGER")
                        .HasColumnName("remove");

                    // The property Source maps to a column named stock_source, so raw SQL must use
                    // the column name.
                    b.Property<string>("Source")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_source");

                    // The optional system start time for work orders, on the started_on_system
                    // column converted in Up.
                    b.Property<long?>("StartedOnSystemTimeUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on_system");

                    b.Property<long>("StartedOnUtc")
                        .HasColumnType("INTEGER")
                        .HasColumnName("started_on");

                    // StockCycle is an optional double. Its cycle and duration types are stored as
                    // text.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("REAL")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_type");

                    // The stock external id has the same unenforced 50-character limit as
                    // ExternalId.
                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // The six-column index goes from tenant and device down to the two external
                    // ids. A lookup by ExternalId can seek on it only when all four columns before
                    // it are also fixed.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
