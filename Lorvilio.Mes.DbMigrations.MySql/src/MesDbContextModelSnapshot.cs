/*
 * Describes the MySQL schema of MesDbContext to Entity Framework Core's migrations tooling: eleven
 * tables, each with its columns, column types, primary key and non-unique indexes. When a new
 * migration is added, the tooling builds this model, compares it with the model from the current
 * entity classes and writes only the differences, so the snapshot must match the model as of the
 * latest migration. Every table follows one pattern: a Guid key named id, nullable tenant_id,
 * instance_id and remote_id Guids, and three flag columns (purge, remove, sync) marked as
 * concurrency tokens. Tables refer to one another only through plain Guid columns such as unit_uid
 * and reading_def_uid. No relationships or foreign keys are declared, so the database does not
 * check those links.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.Mes.Data;

#nullable disable

namespace Lorvilio.Mes.DbMigrations.MySql.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this snapshot to MesDbContext. The tooling picks the snapshot
    /// whose attribute names the context it is working on, so each context in a project has its own
    /// snapshot.
    /// </summary>
    [DbContext(typeof(MesDbContext))]
    internal class MesDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Entity types are named by string rather than by CLR type. This method therefore builds
        /// its model without referring to the entity classes, and each string must equal the
        /// entity's full type name.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // Model-wide annotations record the proxy settings (lazy-loading proxies on,
            // change-tracking proxies off) and MySQL's limit of 64 characters for identifiers.
            // Under that limit, default index and key names longer than 64 characters are
            // shortened. For example, the default name of the seven-column index on
            // lorvilio_mes_counter_slice, built from the table and column names, runs well past 64
            // characters.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.13")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true)
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Alert rows hold a start time, an optional end time and duration, a free-text value,
            // an array flag and an optional index. They are linked to a unit and a reading
            // definition only through Guid columns.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesAlertEntity", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key makes EF Core create a new Guid on the
                    // client when an entity with an unset key is added, so each INSERT sends its
                    // own id. char(36) holds the text form of a Guid: 32 hex digits plus 4
                    // hyphens. The same key mapping is repeated on every table.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Durations are stored as a nullable double count of milliseconds, so
                    // fractions are kept: 1.5 seconds is stored as 1500 and 250 microseconds as
                    // 0.25. Nothing in this mapping ties a null duration to a null ended_on.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    // The property name ends in Utc but the column is ended_on, so raw SQL must
                    // use the column name. datetime(6) keeps six fractional digits (microseconds),
                    // and a MySQL datetime column stores no time zone offset.
                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // INDEX is a reserved word in MySQL, so hand-written SQL must quote this
                    // column in backticks. EF Core's own SQL for MySQL quotes every identifier.
                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // A non-nullable bool maps to a NOT NULL tinyint(1) column, while a bool? such
                    // as is_unit_on allows NULL. With nullable reference types disabled and no
                    // string marked required, string columns such as value also allow NULL.
                    b.Property<bool>("IsArray")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_array");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // Purge, remove and sync are concurrency tokens, so EF Core adds their
                    // original values to the WHERE clause of every UPDATE and DELETE it issues for
                    // the row. Example: one context loads an alert with sync = 0, another writer
                    // sets sync = 1, and the first context then saves a change. Its UPDATE matches
                    // zero rows, and SaveChanges throws DbUpdateConcurrencyException. All three
                    // tokens appear on every table.
                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    // remote_id is a nullable Guid that no index in this model includes, on any
                    // table, so a lookup by it alone reads the whole table.
                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    // value is longtext, which MySQL cannot put in an index without a prefix
                    // length. It is not part of this table's index.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    // Id is the only key. Nothing makes a tenant, unit and reading-definition
                    // combination unique, so repeated rows for the same unit and reading are all
                    // kept.
                    b.HasKey("Id");

                    // Column order matters in this composite index. A query filtering on tenant_id
                    // and unit_uid can seek on the first two columns, but one filtering only on
                    // unit_uid or reading_def_uid cannot seek, because tenant_id leads. Rows with
                    // a NULL tenant_id are indexed too, but are matched only by IS NULL, never by
                    // = NULL.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    // ToTable fixes the physical table name. Renaming the entity class leaves the
                    // table name unchanged, whereas changing this string makes the next migration
                    // rename the table.
                    b.ToTable("lorvilio_mes_alert");
                });

            // Counter slice rows hold a counter reading at slice_on, with prev_value and
            // current_value, optional anomaly values and flags, a hint and trigger text. This
            // table carries the widest index in the model.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("AnomalyPrevValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_prev_value");

                    b.Property<double?>("AnomalyValue")
                        .HasColumnType("double")
                        .HasColumnName("anomaly_value");

                    b.Property<double>("CurrentValue")
                        .HasColumnType("double")
                        .HasColumnName("current_value");

                    // ValueGeneratedOnAdd with HasDefaultValue(false) gives the column DEFAULT 0
                    // and makes EF Core leave it out of an INSERT while the property is null, the
                    // CLR default of bool?. Example: a new slice saved with ExcludeFromOee = null
                    // gets 0 from the database and reads back as false, while one saved with true
                    // or false sends that value. Four other tables use the same mapping.
                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("Hint")
                        .HasColumnType("longtext")
                        .HasColumnName("hint");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool?>("IsPotentialAnomaly")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_potential_anomaly");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // measure_unit and signal_type are varchar(255) here, not longtext as in
                    // lorvilio_mes_counter_status. Both belong to this table's index, and MySQL
                    // cannot index a text column without a prefix length, so changing either to
                    // longtext would make the index creation fail.
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("measure_unit");

                    // prev_value, current_value and value are NOT NULL doubles, so every slice row
                    // stores a number in each; an entity that never sets one saves 0. The anomaly
                    // columns are nullable and may stay NULL.
                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<DateTimeOffset>("ReceivedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("received_on");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<string>("SignalType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("signal_type");

                    b.Property<DateTimeOffset>("SliceOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("slice_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    b.Property<double>("Value")
                        .HasColumnType("double")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // Seven columns in this order: tenant, unit, reading definition, index, signal
                    // type, measure unit, then slice_on. A range on slice_on is served by a seek
                    // only when the six columns before it are all matched by equality. For
                    // example, WHERE tenant_id = ? AND unit_uid = ? AND slice_on > ? seeks on just
                    // the first two columns and then filters slice_on in the rows it reads.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index", "SignalType", "MeasureUnit", "SliceOn");

                    b.ToTable("lorvilio_mes_counter_slice");
                });

            // Counter status rows hold a previous and current value per unit, reading definition
            // and index, along with a pulse flag and optional reset and update times. Unlike the
            // slice table, no time column appears in its index.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesCounterStatusEntity", b =>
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
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPulse")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_pulse");

                    // measure_unit and signal_type are longtext here because neither is in this
                    // table's index. Moving either into an index would first require a bounded
                    // type such as varchar(255).
                    b.Property<string>("MeasureUnit")
                        .HasColumnType("longtext")
                        .HasColumnName("measure_unit");

                    b.Property<double>("PrevValue")
                        .HasColumnType("double")
                        .HasColumnName("prev_value");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset?>("ResetOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("reset_on");

                    b.Property<string>("SignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // These four columns match the first four of the slice table's index, so
                    // lookups by tenant, unit, reading definition and index take the same shape on
                    // both tables. The index is not unique, so several status rows may share the
                    // same four values.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid", "Index");

                    b.ToTable("lorvilio_mes_counter_status");
                });

            // Device rows carry a uid separate from the primary key id, along with names, external
            // ids and a collector type held both as a nullable int and as text.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesDeviceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // DataCollectorType maps to collector_type and DataCollectorTypeName to
                    // collector_type_name, so raw SQL must use the shorter column names. No
                    // constraint keeps the int and the text in step.
                    b.Property<int?>("DataCollectorType")
                        .HasColumnType("int")
                        .HasColumnName("collector_type");

                    b.Property<string>("DataCollectorTypeName")
                        .HasColumnType("longtext")
                        .HasColumnName("collector_type_name");

                    b.Property<string>("DisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("display_text");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("longtext")
                        .HasColumnName("external_id");

                    // inserted_on is a required datetime(6) with no database default, so its value
                    // always comes from the entity being saved.
                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("longtext")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    // uid is not value-generated, so a new device is saved with whatever Guid the
                    // caller set. No constraint here makes it unique.
                    b.Property<Guid>("Uid")
                        .HasColumnType("char(36)")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // The index order is tenant, instance, uid, so finding a device by uid alone
                    // cannot seek; tenant_id and instance_id must be given first. For rows where
                    // either is NULL, the filter must use IS NULL.
                    b.HasIndex("TenantId", "InstanceId", "Uid");

                    b.ToTable("lorvilio_mes_device");
                });

            // Reading definition rows carry their own uid apart from id, device_uid and unit_uid
            // Guids, signal type and category, and a measurement unit.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesReadingDefEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // device_uid is nullable here, while lorvilio_mes_unit.device_uid is NOT NULL.
                    // This table's unit_uid is NOT NULL.
                    b.Property<Guid?>("DeviceUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid");

                    b.Property<string>("DisplayText")
                        .HasColumnType("longtext")
                        .HasColumnName("display_text");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("longtext")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    // The property MeasurementUnit is stored in column si_unit, so raw SQL must
                    // use si_unit. It is varchar(255) because it is the last column of this
                    // table's index.
                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("si_unit");

                    b.Property<string>("Name")
                        .HasColumnType("longtext")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<string>("SignalCategory")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_category");

                    b.Property<string>("SignalType")
                        .HasColumnType("longtext")
                        .HasColumnName("signal_type");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("char(36)")
                        .HasColumnName("uid");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // This six-column index ends in uid and si_unit. A lookup that supplies
                    // tenant, instance, device and unit by equality can seek down to a uid. Rows
                    // with a NULL device_uid are matched only by an IS NULL condition on that
                    // column.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "UnitUid", "Uid", "MeasurementUnit");

                    b.ToTable("lorvilio_mes_reading_def");
                });

            // Stoppage rows record a stop for a unit and reading definition: a required start, an
            // optional system start and end, a planned flag, priority, test-production and unit-on
            // flags, a planned duration and the used part of it.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // planned_duration_milliseconds is nullable, but
                    // used_planned_duration_milliseconds is a NOT NULL double, so every stoppage
                    // row stores a used amount, 0 when the entity leaves it unset. Both count
                    // milliseconds, e.g. 90000 for a minute and a half.
                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // Two start times are kept: started_on is required and started_on_system is
                    // optional. The column names drop parts of the property names, so raw SQL must
                    // use started_on and started_on_system.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    b.Property<double>("UsedPlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("used_planned_duration_milliseconds");

                    b.HasKey("Id");

                    // This index leads with is_planned, then priority, then started_on. A query
                    // such as WHERE is_planned = 0 AND priority = 2 ORDER BY started_on can seek
                    // and read rows already in start order. It has no tenant or unit column, so it
                    // serves queries across all tenants and units.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    // A second, separate index serves the tenant, unit and reading-definition
                    // lookup; every insert and update that touches these columns maintains both
                    // indexes.
                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage");
                });

            // This table mirrors lorvilio_mes_stoppage except for UsedPlannedDurationMilliseconds,
            // which it does not have.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesStoppageSliceEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    // Unlike lorvilio_mes_stoppage, this table has a duration_milliseconds column,
                    // so each stoppage slice stores its own nullable duration in milliseconds.
                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<bool?>("ExcludeFromOee")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("exclude_from_oee")
                        .HasDefaultValue(false);

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool?>("IsTestProd")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_test_prod");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    b.Property<double?>("PlannedDurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("planned_duration_milliseconds");

                    b.Property<int?>("Priority")
                        .HasColumnType("int")
                        .HasColumnName("priority");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // The start columns have the same names and nullability as in
                    // lorvilio_mes_stoppage: started_on_system is optional and started_on is
                    // required.
                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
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

                    // The two indexes match those of lorvilio_mes_stoppage in column order, so a
                    // filter written for one table can use the matching index on the other.
                    b.HasIndex("IsPlanned", "Priority", "StartedOnUtc");

                    b.HasIndex("TenantId", "UnitUid", "ReadingDefUid");

                    b.ToTable("lorvilio_mes_stoppage_slice");
                });

            // The table name lorvilio_mes_status does not follow the entity name. Raw SQL must use
            // the table name.
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesSystemStatusEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    // heartbeat_on is separate from started_on and ended_on and is not indexed.
                    // is_online is NOT NULL, while is_planned allows NULL.
                    b.Property<DateTimeOffset?>("HeartbeatOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("heartbeat_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsOnline")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_online");

                    b.Property<bool?>("IsPlanned")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_planned");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // The index runs tenant, then started_on, then ended_on. A range such as
                    // tenant_id = ? AND started_on >= ? AND started_on < ? seeks on the first two
                    // columns, and ended_on is only filtered within the rows found. In InnoDB, a
                    // NULL ended_on sorts before any time among rows with equal starts.
                    b.HasIndex("TenantId", "StartedOnUtc", "EndedOnUtc");

                    b.ToTable("lorvilio_mes_status");
                });

            // The table name is lorvilio_mes_test_prod. Value is a non-nullable flag stored as
            // tinyint(1).
            modelBuilder.Entity("Lorvilio.Mes.Entities.MesTestProductionEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<int?>("Index")
                        .HasColumnType("int")
                        .HasColumnName("index");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.Property<bool>("Value")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    // The index runs tenant, unit, index. This table has no reading_def_uid
                    // column, so test production rows are tied to a unit and an index number only.
                    b.HasIndex("TenantId", "UnitUid", "Index");

                    b.ToTable("lorvilio_mes_test_prod");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesUnitEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<Guid?>("ConfigUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("config_uid");

                    // device_uid is a NOT NULL Guid here, so every unit row carries one. It is a
                    // plain column, not a foreign key.
                    b.Property<Guid>("DeviceUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    b.Property<string>("ExternalId")
                        .HasColumnType("longtext")
                        .HasColumnName("external_id");

                    b.Property<DateTimeOffset>("InsertedOn")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("inserted_on");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<string>("Name")
                        .HasColumnType("longtext")
                        .HasColumnName("name");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    b.Property<bool>("Sync")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("Uid")
                        .HasColumnType("char(36)")
                        .HasColumnName("uid");

                    b.HasKey("Id");

                    // The index order tenant, instance, device, uid follows the device table's
                    // index, with device_uid placed before uid.
                    b.HasIndex("TenantId", "InstanceId", "DeviceUid", "Uid");

                    b.ToTable("lorvilio_mes_unit");
                });

            modelBuilder.Entity("Lorvilio.Mes.Entities.MesWorkOrderEntity", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    // ValueGeneratedOnAdd with HasDefaultValue gives the column a DEFAULT clause
                    // and lets EF Core leave it out of an INSERT while the property still holds
                    // Guid's CLR default. unit_uid and reading_def_uid on this row have no
                    // default, so their values are always sent.
                    b.Property<Guid>("DeviceUid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)")
                        .HasColumnName("device_uid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b.Property<double?>("DurationMilliseconds")
                        .HasColumnType("double")
                        .HasColumnName("duration_milliseconds");

                    b.Property<DateTimeOffset?>("EndedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("ended_on");

                    b.Property<string>("ExternalGroupCode")
                        .HasColumnType("longtext")
                        .HasColumnName("external_group_code");

                    // HasMaxLength(50) with varchar(50) means a value over 50 characters is
                    // rejected or cut short by MySQL, depending on its SQL mode. EF Core does not
                    // check the length before saving. stock_external_id has the same limit, and
                    // both are in this table's index, which a longtext column could not join.
                    b.Property<string>("ExternalId")
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("external_id");

                    b.Property<Guid?>("InstanceId")
                        .HasColumnType("char(36)")
                        .HasColumnName("instance_id");

                    b.Property<bool>("IsStock")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_stock");

                    b.Property<bool?>("IsUnitOn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_unit_on");

                    // is_work_order and is_stock are separate NOT NULL flags. Nothing in the
                    // schema stops both being true, or both false, on one row.
                    b.Property<bool>("IsWorkOrder")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_work_order");

                    b.Property<string>("OrderNo")
                        .HasColumnType("longtext")
                        .HasColumnName("order_no");

                    b.Property<bool>("Purge")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("purge");

                    b.Property<Guid>("ReadingDefUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("reading_def_uid");

                    b.Property<Guid?>("RemoteId")
                        .HasColumnType("char(36)")
                        .HasColumnName("remote_id");

                    b.Property<bool>("Remove")
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("remove");

                    // The property Source is stored in column stock_source, so raw SQL must use
                    // stock_source.
                    b.Property<string>("Source")
                        .HasColumnType("longtext")
                        .HasColumnName("stock_source");

                    b.Property<DateTimeOffset?>("StartedOnSystemTimeUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on_system");

                    b.Property<DateTimeOffset>("StartedOnUtc")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("started_on");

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
                        .IsConcurrencyToken()
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("sync");

                    b.Property<Guid?>("TenantId")
                        .HasColumnType("char(36)")
                        .HasColumnName("tenant_id");

                    b.Property<Guid>("UnitUid")
                        .HasColumnType("char(36)")
                        .HasColumnName("unit_uid");

                    b.HasKey("Id");

                    // The index runs tenant, device, unit, reading definition, external id, stock
                    // external id. Because device_uid comes right after tenant_id, a lookup by
                    // tenant and unit that omits device_uid cannot seek past the tenant column.
                    b.HasIndex("TenantId", "DeviceUid", "UnitUid", "ReadingDefUid", "ExternalId", "StockExternalId");

                    // The table name writes workorder as one word, while the entity name uses
                    // WorkOrder.
                    b.ToTable("lorvilio_mes_workorder");
                });
        }
    }
}
