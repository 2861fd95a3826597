/*
 * Sets up the Entity Framework Core session for the MES tables, with one DbSet per entity. The
 * two-argument constructor lets OnConfiguring choose PostgreSQL, SQL Server, SQLite or MySQL. The
 * options constructor expects the caller to have chosen the provider already. OnModelCreating
 * builds the model from the entity attributes and any configuration classes in this assembly. On
 * SQLite it also gives every mapped DateTimeOffset property a binary converter.
 */
using Castle.Core.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Proxies;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Lorvilio.Mes.Entities;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.Data
{
    public class MesDbContext : DbContext
    {
        /// <summary>
        /// Only the two-argument constructor sets these fields. With the options constructor both
        /// stay null, and a null _dbType is how OnConfiguring knows to add no provider.
        /// </summary>
        private readonly string _connectionString;
        private readonly SupportedDatabases? _dbType;

        /// <summary>
        /// Every provider branch records applied migrations in this table instead of EF Core's
        /// default history table.
        /// </summary>
        public const string MigrationsTableName = "__EFMigrationsHistory_CoreMes";

        public virtual DbSet<MesDeviceEntity> Devices { get; set; }
        public virtual DbSet<MesUnitEntity> Units { get; set; }
        public virtual DbSet<MesReadingDefEntity> ReadingDefinitions { get; set; }
        public virtual DbSet<MesStoppageEntity> Stoppages { get; set; }
        public virtual DbSet<MesStoppageSliceEntity> StoppageSlices { get; set; }
        public virtual DbSet<MesAlertEntity> Alerts { get; set; }

        public virtual DbSet<MesWorkOrderEntity> WorkOrders { get; set; }

        public virtual DbSet<MesCounterSliceEntity> CounterSlices { get; set; }
        public virtual DbSet<MesCounterStatusEntity> CounterStatuses { get; set; }

        public virtual DbSet<MesTestProductionEntity> TestProductions { get; set; }

        public virtual DbSet<MesSystemStatusEntity> SystemStatuses { get; set; }

        public MesDbContext(SupportedDatabases dbType, string connectionString)
        {
            _dbType = dbType;
            _connectionString = connectionString;
        }

        /// <summary>
        /// Leaves _dbType null, so the provider and connection must come in through options, and
        /// OnConfiguring only adds lazy-loading proxies.
        /// </summary>
        public MesDbContext(DbContextOptions options) : base(options)
        {

        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Runs for both constructors, before the provider switch. With proxies on, loaded
            // entities can be runtime subclasses of the entity types.
            optionsBuilder.UseLazyLoadingProxies(true);

            if (_dbType.HasValue)
            {
                switch (_dbType)
                {
                    case SupportedDatabases.Postgres:
                        optionsBuilder.UseNpgsql(_connectionString, x =>
                        {
                            x.MigrationsHistoryTable(MigrationsTableName);
                        });
                        break;
                    case SupportedDatabases.SqlServer:
                        optionsBuilder.UseSqlServer(_connectionString, x =>
                        {
                            x.MigrationsHistoryTable(MigrationsTableName);
                        });
                        break;
                    case SupportedDatabases.Sqlite:
                        optionsBuilder.UseSqlite(_connectionString, x =>
                        {
                            x.MigrationsHistoryTable(MigrationsTableName);
                        });
                        break;
                    case SupportedDatabases.MySql:
                        // AutoDetect connects to the server to read its version, so configuring
                        // MySQL fails if the server is unreachable at that moment.
                        var serverVersion = ServerVersion.AutoDetect(_connectionString);
                        optionsBuilder.UseMySql(_connectionString, serverVersion, x =>
                        {
                            x.MigrationsHistoryTable(MigrationsTableName);
                        });
                        break;
                    // An enum value outside the four cases adds no provider, so the context fails
                    // when it is first used.
                    default:
                        break;
                }
            }
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            // Registers every IEntityTypeConfiguration class in this assembly. Fluent settings
            // from those classes take precedence over the [Table] and [Column] attributes.
            builder.ApplyConfigurationsFromAssembly(GetType().Assembly);

            if (Database.ProviderName == "Microsoft.EntityFrameworkCore.Sqlite")
            {
                // SQLite does not have proper support for DateTimeOffset via Entity Framework Core, see the limitations
                // here: https://docs.microsoft.com/en-us/ef/core/providers/sqlite/limitations#query-limitations
                // To work around this, when the Sqlite database provider is used, all model properties of type DateTimeOffset
                // use the DateTimeOffsetToBinaryConverter
                // Based on: https://github.com/aspnet/EntityFrameworkCore/issues/10784#issuecomment-415769754
                foreach (var entityType in builder.Model.GetEntityTypes())
                {
                    // Reflection returns every public property, including unmapped ones, and
                    // matches both DateTimeOffset and DateTimeOffset?. For MesAlertEntity that
                    // gives StartedOnUtc, EndedOnUtc and Timestamp.
                    var properties = entityType.ClrType.GetProperties().Where(p => p.PropertyType == typeof(DateTimeOffset) || p.PropertyType == typeof(DateTimeOffset?));
                    foreach (var property in properties)
                    {
                        // Each sync entity's Timestamp is a [NotMapped] DateTimeOffset?, so this
                        // check skips it and it keeps no column.
                        var hasAttribute = property.GetAttribute<NotMappedAttribute>() != null;

                        if (!hasAttribute)
                        {
                            // For example, the alert's StartedOnUtc and EndedOnUtc are stored as
                            // integer (long) columns on SQLite instead of text.
                            builder.Entity(entityType.Name)
                                .Property(property.Name)
                                .HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.DateTimeOffsetToBinaryConverter()); ;
                        }
                    }
                }
            }

        }
    }
}
