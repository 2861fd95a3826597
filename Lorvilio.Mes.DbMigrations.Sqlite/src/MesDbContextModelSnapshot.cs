/*
 * Describes the EF Core model of MesDbContext as mapped to SQLite: eight entity types, each on its
 * own lorvilio_mes_ table, with column names, SQLite storage types, nullability, defaults, keys
 * and indexes. When a migration is added, EF Core compares the current model with this snapshot,
 * emits an operation for each difference, and then rewrites the snapshot. The description here
 * must therefore agree with the schema the applied migrations built, or the next migration will
 * try to change tables that are already right. BuildModel configures the entities one after
 * another, and none declares a relationship, so the snapshot holds no foreign keys.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.Sqlite.Migrations
{
    [DbContext(typeof(MesDbContext))]
    partial class MesDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Entities are named by string rather than by CLR type, so this method needs no entity
        /// classes to compile. The differ still matches entities, properties and columns by these
        /// names, so renaming one here without a migration shows up as a drop plus an add.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "7.0.0");

            // These three annotations record the context's proxy settings: lazy-loading proxies
            // on, change-tracking proxies off, and proxy equality checks off. No entity below
            // declares a navigation, so lazy loading has nothing to load in this model.
            modelBuilder.HasAnnotation("Proxies:ChangeTracking", false);
            modelBuilder.HasAnnotation("Proxies:CheckEquality", false);
            modelBuilder.HasAnnotation("Proxies:LazyLoading", true);

            // Alert has no relationships, so unit_uid and reading_def_uid are plain NOT NULL Guid
            // columns. No foreign key checks that the referenced unit or reading definition
            // exists.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // Every entity's Id uses this pattern: a Guid stored as TEXT that EF assigns
                    // when an entity is added without one. Inserts therefore never depend on a
                    // database-side generator for the key.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // Millisecond durations are int, so one row can hold at most 2,147,483,647 ms,
                    // about 24.8 days. The column is nullable, so rows may be written with no
                    // duration.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    // EF's SQLite provider stores DateTimeOffset as TEXT with the offset kept in
                    // the string. The Utc suffix on the property name is not enforced by the
                    // mapping.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    // bool columns are INTEGER holding 0 or 1. A non-nullable bool such as
                    // is_array is NOT NULL, while a bool? such as is_unit_on also allows NULL as a
                    // third state.
                    b.Property<bool>("IsArray")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    // purge, sync, remote_id and tenant_id appear on all eight tables with the
                    // same types: two NOT NULL bools and two nullable Guids.
                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("TEXT")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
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

                    // Value is a string on Alert, while CounterSlice maps a property of the same
                    // name to REAL and TestProduction maps one to INTEGER. The column name is
                    // shared across tables but its type is not.
                    b.Property<string>("Value")
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // With a composite index, a query filtering on TenantId, or on TenantId and
                    // UnitUid, can seek into it. A query filtering on UnitUid or ReadingDefUid
                    // alone cannot use it for a seek.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // The null second argument means no schema, which fits SQLite because it has
                    // no schemas. The table name is fixed here, so renaming the entity class does
                    // not rename the table.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // CounterSlice keeps value, prev_value and current_value as non-nullable REAL, so each
            // slice row stores all three, as 0 if never set. The anomaly pair and
            // is_potential_anomaly are nullable and may be absent.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("REAL")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // This is a bool? with a database default of false, marked
                    // ValueGeneratedOnAdd. When the property is null at insert, EF leaves the
                    // column out and SQLite stores 0; an explicit true or false is sent as it is.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("Hint")
                        .HasColumnType("TEXT")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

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

                    // received_on and slice_on are both NOT NULL, unlike the optional time columns
                    // on other tables. A slice cannot be saved without both timestamps.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<string>("SignalType")
                        .HasColumnType("TEXT")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("TEXT")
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

                    // The seven columns are ordered TenantId, UnitUid, ReadingDefUid, Index,
                    // SignalType, MeasureUnit, SliceOn. A query with equality on the first six can
                    // range-scan SliceOn, but one that skips Index can use only the first three
                    // columns.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("REAL")
                        .HasColumnName("current_value");

                    // This uses the same default-on-insert rule as CounterSlice: a null
                    // ExcludeFromOee is omitted from the insert and stored as 0.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    // is_pulse is a NOT NULL bool, so every counter status row records it, as 0
                    // when the entity leaves it false.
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

                    // reset_on and updated_on are nullable, so a counter status can exist before
                    // either has been set.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("TEXT")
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

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("TEXT")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // This index stops at Index and has no time column, keyed only by tenant,
                    // unit, reading definition and index.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // MesStatus is the only entity here without unit_uid or reading_def_uid, so its rows
            // are scoped only by tenant and time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    // DurationInMilliseconds maps to duration_milliseconds, the column name other
                    // tables use for DurationMilliseconds. Renaming the property leaves the table
                    // unchanged, but changing the column name here would need a migration.
                    b.Property<int?>("DurationInMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("heartbeat_on");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_online");

                    // is_planned is nullable on this table but NOT NULL on lorvilio_mes_stoppage
                    // and lorvilio_mes_stoppage_slice, so the same column name allows NULL only
                    // here.
                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("INTEGER")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("TEXT")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // This must match the index created by the migration for lorvilio_mes_status,
                    // or the next diff will drop and recreate it.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    // The table name must match the one lorvilio_mes_status was created with in
                    // its migration, or the differ plans a rename.
                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Stoppage has used_planned_duration_milliseconds, a NOT NULL int written as 0 when
            // left unset, and has no duration_milliseconds column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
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

                    // started_on_system is nullable, while started_on is required, so a stoppage
                    // may be saved with only the latter.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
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

                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index leads with IsPlanned then Priority, so a filter on those two with
                    // ordering by StartedOnUtc can use it. Priority is nullable, and SQLite sorts
                    // NULLs before other values in ascending order.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // StoppageSlice mirrors Stoppage's columns and its two indexes. It adds
            // duration_milliseconds and lacks used_planned_duration_milliseconds.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("INTEGER")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("INTEGER")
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

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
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

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // TestProduction stores value as a NOT NULL bool. It has no reading_def_uid, so its
            // index covers tenant, unit and index only.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("INTEGER")
                        .HasColumnName("index");

                    b.Property<bool>("Purge")
                        .HasColumnType("INTEGER")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("TEXT")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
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

                    b.Property<bool>("Value")
                        .HasColumnType("INTEGER")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Index is a nullable int, and rows with NULL index are still entered in the
                    // index. No index in this model is unique, so duplicate key combinations are
                    // accepted on every table.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // WorkOrder keeps stock-related columns alongside order columns, with is_stock and
            // is_work_order as two separate NOT NULL flags.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT")
                        .HasColumnName("display_name");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("INTEGER")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("TEXT")
                        .HasColumnName("external_group_code");

                    // ExternalId is the only string in this model marked IsRequired, so
                    // external_id is NOT NULL. With nullable reference types disabled, every other
                    // string maps to a nullable column. SQLite does not enforce the 50-character
                    // limit on TEXT.
                    b.Property<string>("ExternalId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("external_id");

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

                    // The property Source maps to column stock_source, so code querying with raw
                    // SQL must use the column name.
                    b.Property<string>("Source")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("TEXT")
                        .HasColumnName("started_on");

                    // stock_cycle is a nullable REAL, and its two companion type columns are
                    // nullable strings, so a row may carry none of the three.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("REAL")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("TEXT")
                        .HasColumnName("stock_cycle_type");

                    // stock_external_id has the same 50-character model limit as external_id but
                    // allows NULL.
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

                    // The index leads with TenantId, then DeviceUid, UnitUid and ReadingDefUid. A
                    // lookup by tenant and ExternalId alone can use only the TenantId prefix,
                    // because ExternalId sits fifth.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // This is the last entity. Any entity or column added to the context later
                    // must also appear in this method, or the next migration will add it again.
                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
