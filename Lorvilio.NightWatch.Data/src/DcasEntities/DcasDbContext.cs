using Microsoft.EntityFrameworkCore;

namespace Lorvilio.NightWatch.Data.DcasEntities;

/// <summary>
/// The DCAS database. The DCAS energy sink config carries only a connection string, so it also
/// chooses the provider: a PostgreSQL one ("Host=...") uses Npgsql, any other is an SQLite one
/// ("Data Source=dcas.db").
/// </summary>
public class DcasDbContext : DbContext
{
    private readonly string _connectionString;

    public virtual DbSet<DcasEnergy> EnergyEntries { get; set; }

    public DcasDbContext(string connectionString)
    {
        _connectionString = connectionString;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        if (_connectionString.Contains("Host=", StringComparison.OrdinalIgnoreCase))
            optionsBuilder.UseNpgsql(_connectionString);
        else
            optionsBuilder.UseSqlite(_connectionString);
    }
}
