/*
 * Adds the lorvilio_mes_status table to a MySQL database through Entity Framework Core migrations,
 * and records the model that holds once that table exists. EF runs Up when the migration is
 * applied and Down when it is reverted. Up creates the table with its primary key and a composite
 * index, and Down drops the table, which takes the key and index with it. BuildTargetModel shares
 * no state with Up or Down, but it must describe the same schema. It lists eight entity mappings,
 * and MesStatus is the only one whose table this migration creates; the other seven are described
 * but left unchanged.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// DbContext binds this migration to MesDbContext, so the migrations tooling applies it only
    /// for that context. The id in the Migration attribute is recorded in EF's history table once
    /// Up succeeds. EF orders migrations by ordinal comparison of these ids, so the leading digits
    /// decide where this one runs relative to the others.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    [Migration("20230811100743_add lorvilio_mes_status")]
    public class addtrexmesstatus : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates one column per MesStatus property. Each Guid column is char(36) with an
            // ascii collation, so a Guid is stored as its 36-character text form. Nullability
            // follows the C# type: tenant_id is Guid? and may be NULL, while id is Guid and may
            // not. datetime(6) keeps microseconds, but no offset is stored with the DateTimeOffset
            // values.
            migrationBuilder.CreateTable(
                name: "lorvilio_mes_status",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    tenant_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    started_on = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    ended_on = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    heartbeat_on = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    is_planned = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    duration_milliseconds = table.Column<int>(type: "int", nullable: true),
                    is_online = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    remote_id = table.Column<Guid>(type: "char(36)", nullable: true, collation: "ascii_general_ci"),
                    purge = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    sync = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on id is the table's only uniqueness rule. Inserting a
                    // second row with an existing id fails, but nothing stops two rows that share
                    // the same tenant and times.
                    table.PrimaryKey("PK_lorvilio_mes_status", x => x.id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Creates a non-unique composite index. Under MySQL's leftmost-prefix rule it serves
            // lookups on tenant_id, on tenant_id with started_on, or on all three columns, but not
            // on started_on alone. Its name has 52 characters: 3 for IX_, 19 for the table, and
            // 10, 11 and 9 for the three column parts. That is under the 64-character limit, so
            // the name is used as written.
            migrationBuilder.CreateIndex(
                name: "IX_lorvilio_mes_status_tenant_id_started_on_ended_on",
                table: "lorvilio_mes_status",
                columns: new[] { "tenant_id", "started_on", "ended_on" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its primary key and index, so Down needs no
            // DropIndex. Reverting this migration deletes every row stored in lorvilio_mes_status.
            migrationBuilder.DropTable(
                name: "lorvilio_mes_status");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Model-wide annotations. The proxy entries record that lazy-loading proxies are on
            // while change-tracking proxies are off. MaxIdentifierLength 64 matches MySQL's
            // identifier limit, and EF uses it to shorten any generated key or index name that
            // would be longer.
            modelBuilder.HasAnnotation("ProductVersion", "7.0.0")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alert mapping. In every Entity block the key property comes first and the remaining
            // properties follow in alphabetical order of property name, so a property added later
            // belongs at its sorted place.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Alert", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key with no configured default means EF
                    // generates the Id on the client when an Alert is added with an unset key. The
                    // database does not generate it.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Nullable int in milliseconds. A NULL row has no recorded duration, and int
                    // caps the value at 2,147,483,647 ms, which is a little under 25 days.
                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // index is a MySQL reserved word. The provider quotes column names with
                    // backticks in the SQL it generates, which lets the word serve as a column
                    // name.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    // IsArray is a plain bool, so the column is NOT NULL; IsUnitOn just below is
                    // bool?, so its column accepts NULL.
                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    // ReadingDefUid and UnitUid are required Guids, while TenantId and RemoteId
                    // are nullable. An Alert row must carry both reading-definition and unit ids,
                    // but it can lack a tenant or remote id.
                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Value is a free-form string stored as longtext here. The same property name
                    // is double on CounterSlice and bool on TestProduction, because each entity's
                    // column follows its own CLR type.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Non-unique index that starts with TenantId. A query must constrain the
                    // tenant for the index to seek; UnitUid and then ReadingDefUid narrow the
                    // match further.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // A null schema leaves the table in the connection's database under the name
                    // given.
                    b.ToTable("lorvilio_mes_alert", (string)null);
                });

            // CounterSlice mapping. It holds double readings with a previous value and optional
            // anomaly values, keyed by unit, reading definition, index, signal type, measure unit
            // and slice time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Both anomaly values are nullable doubles, so a slice with no anomaly can
                    // leave them NULL. CurrentValue, PrevValue and Value are non-nullable doubles
                    // and are always written.
                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // The column default is false and the property is bool?. While ExcludeFromOee
                    // is null, EF leaves the column out of the INSERT, so the row stores false.
                    // Setting true or false writes that value, because neither equals null.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // measure_unit is varchar(255) here, unlike the longtext used for the same
                    // name on CounterStatus. MySQL cannot put a longtext column into a normal
                    // index without a prefix length, and this column is part of the index below;
                    // signal_type is varchar(255) for the same reason.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    // ReceivedOn and SliceOn are both required datetime(6) values. SliceOn is the
                    // time that takes part in the index.
                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<string>("SignalType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    // TriggeredBy is longtext and unindexed, so it can hold text of any length but
                    // cannot be used for index lookups.
                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<double>("Value")
                        .HasColumnType("double")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Seven-column non-unique index. By the leftmost-prefix rule it helps only
                    // queries that constrain TenantId first, then UnitUid, and so on in this
                    // order. The generated name reaches 64 characters by the reading_def_uid part,
                    // before the remaining four columns, so EF shortens it to fit.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice", (string)null);
                });

            // CounterStatus mapping. It keeps one current and one previous value per counter, with
            // optional reset and update times.
            modelBuilder.Entity("Lorvilio.Mes.Entities.CounterStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    // IsPulse is a required bool, so every CounterStatus row records whether the
                    // counter is pulse-based.
                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    // measure_unit and signal_type are longtext here. That works only because
                    // neither is part of this entity's index, unlike on CounterSlice.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("longtext")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // ResetOn and UpdatedOn are nullable, so a counter that was never reset or
                    // updated can keep NULL in these columns.
                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<DateTimeOffset?>("UpdatedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("updated_on");

                    b.HasKey("Id");

                    // The index includes Index, an int? column. Rows with a NULL Index still go
                    // into the index, and any number of them can share a key because the index is
                    // not unique.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status", (string)null);
                });

            // Describes the table that Up creates. Each store type and nullability here must agree
            // with the Up column of the same name; for example DurationInMilliseconds is int? and
            // duration_milliseconds is nullable in Up.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // The property name differs from the column name. HasColumnName keeps it on
                    // duration_milliseconds, the column Up creates.
                    b.Property<int?>("DurationInMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // HeartbeatOnUtc is nullable, matching heartbeat_on in Up, so a status row can
                    // exist before any heartbeat time is set.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("heartbeat_on");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_online");

                    // IsPlanned is bool? on MesStatus but bool on Stoppage and StoppageSlice, so
                    // only this table lets it be NULL.
                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Must match the index created in Up; its generated name
                    // IX_lorvilio_mes_status_tenant_id_started_on_ended_on comes from the table
                    // and column names, so renaming a column here changes the index name the next
                    // migration expects.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status", (string)null);
                });

            // Stoppage mapping. It records stoppages per unit and reading definition, with
            // planned-duration fields and a second start time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.Stoppage", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // Uses the same null-means-false insert rule as ExcludeFromOee on
                    // CounterSlice.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // Two start times are stored. StartedOnUtc in started_on is required, while
                    // StartedOnSystemTimeUtc in started_on_system is optional.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // UsedPlannedDurationMilliseconds is a non-nullable int with no configured
                    // default. A new Stoppage whose value was never set is written as 0.
                    b.Property<int>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // Index led by IsPlanned, then Priority and StartedOnUtc. It serves queries
                    // that filter planned state first; a filter on Priority alone cannot seek into
                    // it.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage", (string)null);
                });

            // StoppageSlice mapping. It has the Stoppage columns except
            // UsedPlannedDurationMilliseconds, adds a nullable duration_milliseconds, and uses the
            // same two indexes.
            modelBuilder.Entity("Lorvilio.Mes.Entities.StoppageSlice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasDefaultValue(false)
                        .HasColumnName("exclude_from_oee");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<int?>("PlannedDurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TriggeredBy")
                        .HasColumnType("longtext")
                        .HasColumnName("triggered_by");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
                });

            // TestProduction mapping. Its index covers TenantId, UnitUid and Index, and unlike
            // most of the other indexes it has no ReadingDefUid.
            modelBuilder.Entity("Lorvilio.Mes.Entities.TestProduction", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // Value is a required bool here, stored as tinyint(1), so every row holds a
                    // true or false flag.
                    b.Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod", (string)null);
                });

            // WorkOrder mapping. It covers work orders and stock records, told apart by
            // IsWorkOrder and IsStock, each with external identifiers.
            modelBuilder.Entity("Lorvilio.Mes.Entities.WorkOrder", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    // DeviceUid is a required Guid with a configured column default.
                    // ValueGeneratedOnAdd marks it as a value the database may supply when a row
                    // is inserted.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"))
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b.Property<int?>("DurationMilliseconds")
                        .HasColumnType("int")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) gives varchar(50), so the column holds at most 50
                    // characters. That short type is what lets ExternalId, and StockExternalId
                    // below, sit in the index, which the longtext columns could not do without a
                    // prefix.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("longtext")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    // The property Source maps to the column stock_source, so SQL written against
                    // the table must use the column name.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    // StockCycle is a nullable double. The related duration-type and cycle-type
                    // fields are longtext strings with no constraint on their values.
                    b.Property<double?>("StockCycle")
                        .HasColumnType("double")
                        .HasColumnName("stock_cycle");

                    b.Property<string>("StockCycleDurationType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_duration_type");

                    b.Property<string>("StockCycleType")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_cycle_type");

                    b.Property<string>("StockExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("stock_external_id");

                    b.Property<bool>("Sync")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // Six-column non-unique index led by TenantId and DeviceUid. Its generated
                    // name already reaches 71 characters by the reading_def_uid part, above the
                    // 64-character limit, so EF shortens it.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    b.ToTable("lorvilio_mes_workorder", (string)null);
                });
        }
    }
}
