using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Data.Entities.Aggregation;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents the database object model for NightWatch PlugIn Data tables.
/// </summary>
public class NwDataDbContext : DbContext
{
    /// <summary>
    /// Table name used to keep track of Migrations at a IDbContext level
    /// </summary>
    public const string MigrationsTableName = "__EFMigrationsHistory_NightWatch";

    /// <summary>
    /// Stays null when the options-based constructor is used.
    /// </summary>
    private readonly string _connectionString;
    private readonly SupportedDatabases? _dbType;

    #region Secure Data Repositories
    public virtual DbSet<NwDeviceEntity>? Devices { get; set; }
    public virtual DbSet<NwUnitEntity>? Units { get; set; }
    public virtual DbSet<NwReadingDefEntity>? ReadingDefinitions { get; set; }
    public virtual DbSet<NwDataNumericEntity>? Data { get; set; }
    public virtual DbSet<NwDataGuidEntity>? GuidData { get; set; }
    public virtual DbSet<NwDataStringEntity>? StringData { get; set; }
    public virtual DbSet<NwDataDateTimeEntity>? DateTimeData { get; set; }

    /// <summary>
    /// Table used to keep track of manually entered data, through either AlarmLog PlugIn or possible extension to webAccess API
    /// </summary>
    public virtual DbSet<NwManualNumericData>? ManualNumericData { get; set; }

    /// <summary>
    /// Keeps track of Work Order against either a Reading Definition uid and/or a Config Item Ref Uid (not both).
    /// "Time" property determines the reading time and that can be employed in computing valid intervals for work order.
    /// </summary>
    public virtual DbSet<NwWorkOrderEntity>? WorkOrders { get; set; }

    /// <summary>
    /// Provides access to Configuration metadata representing the mapping items of a <see cref="NwDataCollectorConfigEntity"/>
    /// </summary>
    public virtual DbSet<NwConfigItemRefEntity>? ConfigItemRefs { get; set; }
    #endregion

    #region Aggregation stuff
    /// <summary>
    /// Pre-joins <see cref="NwNumericAggregation"/> with <see cref="NwDeviceEntity" /> and <see cref="NwReadingDefEntity"/> based on requisite uids.
    /// </summary>
    public virtual DbSet<NwNumericAggregateViewDaily>? NwNumericAggregateViewDailies { get; set; }

    /// <summary>
    /// Pre-joins aggregation data with <see cref="NwDeviceEntity" /> and <see cref="NwReadingDefEntity"/> based on requisite uids.
    /// </summary>
    public virtual DbSet<NwNumericAggregateViewWeekly>? NwNumericAggregateViewWeeklies { get; set; }

    /// <summary>
    /// Pre-joins aggregation data with <see cref="NwDeviceEntity" /> and <see cref="NwReadingDefEntity"/> based on requisite uids.
    /// </summary>
    public virtual DbSet<NwNumericAggregateViewMonthly>? NwNumericAggregateViewMonthlies { get; set; }

    /// <summary>
    /// Pre-joins aggregation data with <see cref="NwDeviceEntity" /> and <see cref="NwReadingDefEntity"/> based on requisite uids.
    /// </summary>
    public virtual DbSet<NwNumericAggregateViewYearly>? NwNumericAggregateViewYearlies { get; set; }

    /// <summary>
    /// Provides access to aggregation time-tracking data to keep track of progress done for aggregating
    /// </summary>
    public virtual DbSet<NwNumericAggregationHistory>? NwNumericAggregationHistories { get; set; }

    /// <summary>
    /// Provides access to un-aggregated but pre-configured aggregated data.
    /// </summary>
    public virtual DbSet<NwNumericAggregation>? NwNumericAggregationData { get; set; }
    #endregion

    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="dbType"></param>
    /// <param name="connectionString"></param>
    public NwDataDbContext(SupportedDatabases dbType, string connectionString)
    {
        // Provider choice is deferred to OnConfiguring; this constructor passes no options to the
        // base context.
        _dbType = dbType;
        _connectionString = connectionString;
    }

    /// <summary>
    /// Constructor employed for migrations.
    /// </summary>
    /// <param name="options"></param>
    public NwDataDbContext(DbContextOptions options) : base(options) { }

    /// <summary>
    /// Configures DB context based on configured DB provider.
    /// </summary>
    /// <param name="optionsBuilder"></param>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Lazy-loading proxies are switched on before the provider check, so contexts built from
        // external options (migrations) get them too; virtual navigations such as Device.Units
        // depend on this.
        optionsBuilder.UseLazyLoadingProxies();

        // No dbType means the options-based constructor was used, so the provider and connection
        // come from the supplied options and must not be configured again here.
        if (!_dbType.HasValue)
        {
            return;
        }

        // Every engine points at the same custom history table, so this context's migrations stay
        // apart from other contexts sharing the database. A dbType outside these cases leaves no
        // provider configured.
        switch (_dbType)
        {
            case SupportedDatabases.Postgres:

                optionsBuilder.UseNpgsql(_connectionString,
                    x => x.MigrationsHistoryTable(MigrationsTableName));
                break;

            case SupportedDatabases.SqlServer:

                optionsBuilder.UseSqlServer(_connectionString, x =>
                {
                    x.MigrationsHistoryTable(MigrationsTableName);
                });
                break;

            case SupportedDatabases.Sqlite:

                optionsBuilder.UseSqlite(_connectionString,
                    x => x.MigrationsHistoryTable(MigrationsTableName));
                break;

            case SupportedDatabases.MySql:
                // The latest supported server version is assumed instead of being detected from
                // the server, so no connection is opened while the options are configured.
                var mysqlVersion = Microsoft.EntityFrameworkCore.MySqlServerVersion.LatestSupportedServerVersion;

                optionsBuilder.UseMySql(_connectionString, mysqlVersion, 
                    x => x.MigrationsHistoryTable(MigrationsTableName));
                break;
        }
    }

    /// <summary>
    /// SQLite cannot order by DateTimeOffset columns (the latest-value lookups do), so there they
    /// are stored as numbers.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder builder)
    {
        if (_dbType == SupportedDatabases.Sqlite)
            builder.Properties<DateTimeOffset>().HaveConversion<DateTimeOffsetToBinaryConverter>();
    }

    /// <summary>
    /// Initiates Model building
    /// </summary>
    /// <param name="builder"></param>
    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Configuration classes in this assembly are applied after the base model, so they
        // override attribute mappings such as Table and Column.
        base.OnModelCreating(builder);

        //This should auto-discover all the schemas in the assembly - and their properties
        builder.ApplyConfigurationsFromAssembly(GetType().Assembly);
    }
}
