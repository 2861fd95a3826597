using System;
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using Lorvilio.NightWatch.Data;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Data.Entities;


namespace Lorvilio.Mes.Entities
{
    /// <summary>
    /// Design-time factory used by the migration tools. It builds the context from the migrator's
    /// appsettings.json and from a provider name passed as a tool argument.
    /// </summary>
    public class NightWatchDbContextFactory : IDesignTimeDbContextFactory<NwDataDbContext>
    {
        public NwDataDbContext CreateDbContext(string[] args)
        {
            var configuration = BuildConfiguration();
            var builder = new DbContextOptionsBuilder<NwDataDbContext>();
            // The provider name is read from args[1], so at least two arguments must be passed.
            // The parse ignores case and throws if the name is not a SupportedDatabases member.
            var provider = Enum.Parse<SupportedDatabases>(args[1], true);

            return CreateDbContext(builder, provider, configuration);
        }
        static IConfigurationRoot BuildConfiguration()
        {
            // The path is relative to the current directory, so the tools must run from a folder
            // that sits next to the Migrations folder. The file is required, so loading fails if
            // it is absent.
            return new ConfigurationBuilder()
                .SetBasePath(Path.Combine(Directory.GetCurrentDirectory(), "../Migrations/Lorvilio.NightWatch.DbMigrator/"))
                .AddJsonFile("appsettings.json", false)
                .Build();
        }

        NwDataDbContext CreateDbContext(DbContextOptionsBuilder<NwDataDbContext> builder, SupportedDatabases provider, IConfiguration configuration)
        {
            builder.UseNightWatchDbContext(provider, configuration);
            return new NwDataDbContext(builder.Options);
        }
    }
}
