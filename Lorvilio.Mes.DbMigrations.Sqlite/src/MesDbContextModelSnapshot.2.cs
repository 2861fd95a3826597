/*
 * Describes to Entity Framework Core the full shape of the MES database as stored in SQLite:
 * eleven entity types, each with its columns, SQLite storage types, primary key, secondary indexes
 * and table name. When a new migration is added, EF compares the model built from the live
 * MesDbContext configuration against the model built here, and the differences become that
 * migration's operations. Every entity follows one pattern: a Guid Id key, nullable tenant,
 * instance and remote ids, and three boolean flags marked as concurrency tokens, then its own
 * columns and one or two composite indexes. Nothing here touches rows at run time; it only builds
 * model metadata, so edits that don't match the applied migrations make the next diff add, drop or
 * rename columns unexpectedly.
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
    [DbContext(typeof(MesDbContext))]
    partial class MesDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Registers the model-level annotations first and then each entity by its fully qualified
        /// type name as a string. Because entities are named by string rather than by CLR type,
        /// this method still compiles and runs if an entity class is renamed or deleted; the next
        /// migration diff then shows the change as a dropped or added table.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the EF Core version that wrote the snapshot and the proxy settings:
            // lazy-loading proxies on, change-tracking proxies and their equality checks off. None
            // of the entities below declares a navigation or foreign key, so in this model lazy
            // loading has nothing to load, and each table stands alone with no relational
            // constraints between them.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.13")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Alert table: ties a unit and a reading definition to a start time, an optional end
            // time and duration, an optional position index and a string value. EndedOnUtc and
            // DurationMilliseconds are nullable, so a row can be stored with only a start and
            // completed by a later update.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
            {
                // Primary key kept as TEXT, which is how the SQLite provider stores Guid values.
                // ValueGeneratedOnAdd lets EF create a new Guid on the client when an entity is
                // added without one, so inserts never wait on SQLite to produce a key. The same
                // key setup repeats on every entity in this model.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                // Nullable REAL column; a null here means no duration has been stored, which is
                // different from a stored 0.0.
                b.Property<double?>("DurationMilliseconds")
                    .HasColumnType("REAL")
                    .HasColumnName("duration_milliseconds");

                // Times are kept as long values in INTEGER columns rather than as DateTime, so
                // ordering and range filters on started_on and ended_on compare plain numbers. The
                // property name carries a Utc suffix that the column name drops, so raw SQL must
                // use ended_on.
                b.Property<long?>("EndedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("ended_on");

                // The column is named index, an SQL keyword; EF delimits identifiers in the SQL it
                // writes, but hand-written queries against this table need to quote the name too.
                b.Property<int?>("Index")
                    .HasColumnType("INTEGER")
                    .HasColumnName("index");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                // SQLite has no boolean type, so bool properties are stored as INTEGER 0 or 1; a
                // non-nullable bool like this one always holds one of the two.
                b.Property<bool>("IsArray")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_array");

                b.Property<bool?>("IsUnitOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_unit_on");

                // Concurrency token: on UPDATE or DELETE, EF adds purge = the value it loaded to
                // the WHERE clause next to id. Example: this row is read with purge 0, another
                // writer sets it to 1, then this context saves a change to value; the WHERE
                // matches zero rows and SaveChanges throws DbUpdateConcurrencyException instead of
                // overwriting.
                b.Property<bool>("Purge")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                // Non-nullable Guid that is not configured as a foreign key, so SQLite does not
                // check that a matching reading definition row exists; keeping the two tables
                // consistent is left to the code that writes them.
                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                // Nullable Guid distinct from the primary key Id; because it sits outside every
                // index in this table, a lookup by remote_id scans the table.
                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                // Because remove is also a token, a save that changes only other columns still
                // fails if another writer changed remove after this entity was loaded.
                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<long>("StartedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on");

                // With purge, remove and sync all tokens, every UPDATE or DELETE on this table
                // compares all three with their loaded values; changing any of them from outside
                // the current context invalidates tracked copies of the row.
                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                // Nullable tenant id; a row with a null tenant still goes into the composite index
                // below, and a filter of tenant_id = some value never matches such a row, since
                // SQL comparisons with NULL are never true.
                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                // Free-form TEXT value; SQLite applies no length limit to it.
                b.Property<string>("Value")
                    .HasColumnType("TEXT")
                    .HasColumnName("value");

                // Id is the only key; no alternate keys are configured, so nothing at database
                // level stops two rows from sharing the same unit and reading definition ids.
                b.HasKey("Id");

                // Non-unique composite index. SQLite can use it when a query binds a leading run
                // of its columns: tenant_id alone, tenant_id with unit_uid, or all three. A filter
                // on unit_uid alone cannot use it because the first column is left unbound.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                // The second argument is the schema, passed as null because SQLite has no schemas;
                // the cast picks the ToTable overload that takes a schema string.
                b.ToTable("lorvilio_mes_alert", (string)null);
            });

            // Counter slice table: per unit and reading definition, a value stamped with slice_on
            // and received_on, the previous and current counter values, optional anomaly values
            // and flags, and text tags for signal type, measure unit, hint and trigger. Its wide
            // index below matches lookups of one slice for one counter at one time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                // Both anomaly columns are nullable REALs, so a slice without an anomaly stores
                // NULL rather than a number; code reading them must handle null.
                b.Property<double?>("AnomalyPrevValue")
                    .HasColumnType("REAL")
                    .HasColumnName("anomaly_prev_value");

                b.Property<double?>("AnomalyValue")
                    .HasColumnType("REAL")
                    .HasColumnName("anomaly_value");

                // CurrentValue, PrevValue and Value are non-nullable REALs, so every slice row
                // holds all three numbers.
                b.Property<double>("CurrentValue")
                    .HasColumnType("REAL")
                    .HasColumnName("current_value");

                // Nullable bool with a database default of false and ValueGeneratedOnAdd. If an
                // entity is added with this property left null, EF omits the column from the
                // INSERT, SQLite stores 0, and EF reads that false back into the entity. The same
                // setup repeats on every exclude_from_oee column in this model.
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
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                // Non-nullable timestamp stored alongside slice_on; both are plain INTEGERs, and
                // nothing here requires either one to precede the other.
                b.Property<long>("ReceivedOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("received_on");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<string>("SignalType")
                    .HasColumnType("TEXT")
                    .HasColumnName("signal_type");

                // Used as the last column of the index below, so a query that fixes the six
                // columns before it can range-scan slice_on in order.
                b.Property<long>("SliceOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("slice_on");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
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

                // Seven-column non-unique index. Example: a query with tenant_id, unit_uid,
                // reading_def_uid, index, signal_type and measure_unit bound plus slice_on > t can
                // use all seven columns. If measure_unit is left unbound, only the first five can
                // be used and slice_on is checked row by row. The column order must match how
                // queries filter.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                b.ToTable("lorvilio_mes_counter_slice", (string)null);
            });

            // Counter status table: one row per unit, reading definition and index holding the
            // latest current and previous values, a pulse flag and nullable reset and update
            // times. Unlike the slice table it has no per-slice timestamp, so its index stops at
            // index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<double>("CurrentValue")
                    .HasColumnType("REAL")
                    .HasColumnName("current_value");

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

                // Non-nullable flag stored as INTEGER 0 or 1, so every status row states whether
                // the counter is a pulse counter.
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
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                // Nullable, so a counter that has never been reset stores NULL here; reset_on and
                // updated_on stay separate columns.
                b.Property<long?>("ResetOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("reset_on");

                b.Property<string>("SignalType")
                    .HasColumnType("TEXT")
                    .HasColumnName("signal_type");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.Property<long?>("UpdatedOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("updated_on");

                b.HasKey("Id");

                // Four-column index matching lookups of one counter status by tenant, unit,
                // reading definition and position index; it is not unique, so duplicates for the
                // same key remain possible.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                b.ToTable("lorvilio_mes_counter_status", (string)null);
            });

            // Device table: identified both by the Id primary key and by a separate Uid, with
            // optional config id, collector type code and name, display text, external ids and a
            // required insert time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<Guid?>("ConfigUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("config_uid");

                // The property name and column name differ here, as with DataCollectorTypeName
                // below; SQL outside EF must use collector_type and collector_type_name.
                b.Property<int?>("DataCollectorType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("collector_type");

                b.Property<string>("DataCollectorTypeName")
                    .HasColumnType("TEXT")
                    .HasColumnName("collector_type_name");

                b.Property<string>("DisplayText")
                    .HasColumnType("TEXT")
                    .HasColumnName("display_text");

                b.Property<string>("ExternalGroupCode")
                    .HasColumnType("TEXT")
                    .HasColumnName("external_group_code");

                b.Property<string>("ExternalId")
                    .HasColumnType("TEXT")
                    .HasColumnName("external_id");

                // Non-nullable INTEGER timestamp, so every device row must carry an insert time;
                // EF sends whatever long the entity holds, including 0.
                b.Property<long>("InsertedOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("inserted_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                b.Property<string>("Name")
                    .HasColumnType("TEXT")
                    .HasColumnName("name");

                b.Property<bool>("Purge")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                // Uid is a second Guid separate from Id and not a key; the index below includes it
                // but is not unique, so two device rows can share a Uid.
                b.Property<Guid>("Uid")
                    .HasColumnType("TEXT")
                    .HasColumnName("uid");

                b.HasKey("Id");

                // Index leads with tenant_id and instance_id, so a lookup by uid alone cannot use
                // it; queries need the tenant and instance ids bound first.
                b.HasIndex("TenantId", "InstanceId", "Uid");

                b.ToTable("lorvilio_mes_device", (string)null);
            });

            // Reading definition table: links a Uid to a unit and an optional device, and carries
            // naming, external ids, measurement unit, signal category and type, and the
            // exclude_from_oee flag with its false default.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<Guid?>("ConfigUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("config_uid");

                // Nullable here, while the unit table's device_uid is required; a reading
                // definition can be stored without a device.
                b.Property<Guid?>("DeviceUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("device_uid");

                b.Property<string>("DisplayText")
                    .HasColumnType("TEXT")
                    .HasColumnName("display_text");

                b.Property<bool?>("ExcludeFromOee")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("exclude_from_oee")
                    .HasDefaultValue(false);

                b.Property<string>("ExternalGroupCode")
                    .HasColumnType("TEXT")
                    .HasColumnName("external_group_code");

                b.Property<string>("ExternalId")
                    .HasColumnType("TEXT")
                    .HasColumnName("external_id");

                b.Property<long>("InsertedOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("inserted_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                // The property MeasurementUnit maps to a column named si_unit; renaming either
                // side changes what the next migration diff produces.
                b.Property<string>("MeasurementUnit")
                    .HasColumnType("TEXT")
                    .HasColumnName("si_unit");

                b.Property<string>("Name")
                    .HasColumnType("TEXT")
                    .HasColumnName("name");

                b.Property<bool>("Purge")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<string>("SignalCategory")
                    .HasColumnType("TEXT")
                    .HasColumnName("signal_category");

                b.Property<string>("SignalType")
                    .HasColumnType("TEXT")
                    .HasColumnName("signal_type");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("Uid")
                    .HasColumnType("TEXT")
                    .HasColumnName("uid");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.HasKey("Id");

                // Six-column non-unique index ending with uid and si_unit. A query binding
                // tenant_id, instance_id, device_uid, unit_uid and uid can use the first five
                // columns; since device_uid is nullable, a row with a NULL device is only found by
                // a filter written as device_uid IS NULL.
                b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "MeasurementUnit");

                b.ToTable("lorvilio_mes_reading_def", (string)null);
            });

            // Stoppage table: a stop on a unit and reading definition with planned and
            // test-production flags, a priority, start and optional end times, a separate system
            // start time, a planned duration and the amount of it used.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<long?>("EndedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("ended_on");

                b.Property<bool?>("ExcludeFromOee")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("exclude_from_oee")
                    .HasDefaultValue(false);

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                // Required flag; as the first column of the first index below, its 0 or 1 splits
                // the index into two ordered ranges.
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
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                // Nullable second start time kept apart from the required started_on; the two are
                // never merged here, so either may be used by queries.
                b.Property<long?>("StartedOnSystemTimeUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on_system");

                b.Property<long>("StartedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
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

                // Non-nullable REAL, so a row stores 0.0 rather than NULL when none of the planned
                // duration is used, unlike the nullable planned_duration_milliseconds.
                b.Property<double>("UsedPlannedDurationMilliseconds")
                    .HasColumnType("REAL")
                    .HasColumnName("used_planned_duration_milliseconds");

                b.HasKey("Id");

                // Index ordered by is_planned, then priority, then started_on. Example: a query
                // for planned stoppages of priority 2 ordered by start time can read the rows in
                // index order; one that filters only on started_on cannot use this index.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                // Second index for per-tenant, per-unit, per-reading lookups, the same
                // three-column pattern used by the alert table.
                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                b.ToTable("lorvilio_mes_stoppage", (string)null);
            });

            // Stoppage slice table: the same columns as the stoppage table except that
            // used_planned_duration_milliseconds is replaced by a nullable duration_milliseconds,
            // and the same two indexes, so queries written for one fit the other.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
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
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<long?>("StartedOnSystemTimeUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on_system");

                b.Property<long>("StartedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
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

                // Same key order as the stoppage table's index; a change to either pair of indexes
                // needs the same change here to keep the two tables queryable the same way.
                b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                // Table name differs from the stoppage table only by its suffix; SQL must name
                // each table explicitly.
                b.ToTable("lorvilio_mes_stoppage_slice", (string)null);
            });

            // System status table: start, optional end, duration and heartbeat times plus online
            // and planned flags, scoped by tenant and instance but with no unit or reading
            // definition columns. Its table name lorvilio_mes_status does not follow the entity
            // name.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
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

                // Nullable time separate from start and end, so a row can be updated with a
                // heartbeat without being closed.
                b.Property<long?>("HeartbeatOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("heartbeat_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                // Required flag, whereas is_planned below is nullable and may be left NULL.
                b.Property<bool>("IsOnline")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_online");

                b.Property<bool?>("IsPlanned")
                    .HasColumnType("INTEGER")
                    .HasColumnName("is_planned");

                b.Property<bool>("Purge")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<long>("StartedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.HasKey("Id");

                // Index ordered by tenant_id, started_on, ended_on, matching queries for one
                // tenant's status periods in a time range. Since ended_on is nullable, open
                // periods are only matched by an explicit IS NULL test.
                b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                b.ToTable("lorvilio_mes_status", (string)null);
            });

            // Test production table: a true or false value for a unit and position index over a
            // start time with an optional end and duration. It has no reading definition column.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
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
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<long>("StartedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                // Value is a required bool stored as INTEGER, unlike the alert table's TEXT value
                // column of the same property name.
                b.Property<bool>("Value")
                    .HasColumnType("INTEGER")
                    .HasColumnName("value");

                b.HasKey("Id");

                // Three-column index without a reading definition column, matching the columns
                // this table has.
                b.HasIndex("TenantId", "UnitUid", "Index");

                b.ToTable("lorvilio_mes_test_prod", (string)null);
            });

            // Unit table: identified by Id and by Uid, with a required device_uid, optional config
            // id, external ids, name and a required insert time.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<Guid?>("ConfigUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("config_uid");

                // Required device link, while the reading definition table's device_uid is
                // nullable; no foreign key ties it to the device table.
                b.Property<Guid>("DeviceUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("device_uid");

                b.Property<string>("ExternalGroupCode")
                    .HasColumnType("TEXT")
                    .HasColumnName("external_group_code");

                b.Property<string>("ExternalId")
                    .HasColumnType("TEXT")
                    .HasColumnName("external_id");

                b.Property<long>("InsertedOn")
                    .HasColumnType("INTEGER")
                    .HasColumnName("inserted_on");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                b.Property<string>("Name")
                    .HasColumnType("TEXT")
                    .HasColumnName("name");

                b.Property<bool>("Purge")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("Uid")
                    .HasColumnType("TEXT")
                    .HasColumnName("uid");

                b.HasKey("Id");

                // Index leads with tenant and instance and ends with uid, so finding a unit by
                // device needs tenant_id and instance_id bound first to use it.
                b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                b.ToTable("lorvilio_mes_unit", (string)null);
            });

            // Work order table: rows flagged as work order or stock, each tied to a device, unit
            // and reading definition, with order number, display and description text, external
            // ids, stock cycle data, a source, and start, system start, end and duration values.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasColumnName("id");

                b.Property<string>("Description")
                    .HasColumnType("TEXT")
                    .HasColumnName("description");

                // DeviceUid has a database default and ValueGeneratedOnAdd, so EF may leave it out
                // of an INSERT and let SQLite fill the column, then read the stored value back
                // into the entity.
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

                // HasMaxLength(50) stays in the model and in migration diffs, but the SQLite
                // column is plain TEXT and SQLite itself does not enforce declared lengths.
                b.Property<string>("ExternalId")
                    .HasMaxLength(50)
                    .HasColumnType("TEXT")
                    .HasColumnName("external_id");

                b.Property<Guid?>("InstanceId")
                    .HasColumnType("TEXT")
                    .HasColumnName("instance_id");

                // is_stock and is_work_order are separate required flags; nothing here makes them
                // exclusive, so a row can have both or neither set.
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
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("purge");

                b.Property<Guid>("ReadingDefUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("reading_def_uid");

                b.Property<Guid?>("RemoteId")
                    .HasColumnType("TEXT")
                    .HasColumnName("remote_id");

                b.Property<bool>("Remove")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("remove");

                // The property Source maps to the column stock_source; SQL outside EF must use the
                // column name.
                b.Property<string>("Source")
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_source");

                b.Property<long?>("StartedOnSystemTimeUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on_system");

                b.Property<long>("StartedOnUtc")
                    .HasColumnType("INTEGER")
                    .HasColumnName("started_on");

                // Stock cycle is a nullable REAL, with its cycle type and duration type kept as
                // separate TEXT columns.
                b.Property<double?>("StockCycle")
                    .HasColumnType("REAL")
                    .HasColumnName("stock_cycle");

                b.Property<string>("StockCycleDurationType")
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_cycle_duration_type");

                b.Property<string>("StockCycleType")
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_cycle_type");

                // Same 50-character limit as external_id, likewise not enforced by SQLite; both
                // columns end the index below.
                b.Property<string>("StockExternalId")
                    .HasMaxLength(50)
                    .HasColumnType("TEXT")
                    .HasColumnName("stock_external_id");

                b.Property<bool>("Sync")
                    .IsConcurrencyToken()
                    .HasColumnType("INTEGER")
                    .HasColumnName("sync");

                b.Property<Guid?>("TenantId")
                    .HasColumnType("TEXT")
                    .HasColumnName("tenant_id");

                b.Property<Guid>("UnitUid")
                    .HasColumnType("TEXT")
                    .HasColumnName("unit_uid");

                b.HasKey("Id");

                // Six-column non-unique index ending with the two external ids. A lookup by
                // tenant, device, unit and reading definition can use the first four columns; a
                // lookup by external_id alone cannot use it.
                b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                // The table is named lorvilio_mes_workorder, without an underscore before order,
                // so SQL must use this exact spelling.
                b.ToTable("lorvilio_mes_workorder", (string)null);
            });
#pragma warning restore 612, 618
        }
    }
}
