/*
 * Checks that the configured database can be reached by opening a fresh context and running one
 * query, and reports any exception as false.
 */
using Lorvilio.Mes.Data;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Commons;
using Microsoft.EntityFrameworkCore;

namespace Lorvilio.Mes.DataStore.Db;

public class DbMesPingService : IPingService
{
    private readonly MesDbConfig _dbConfig;

    public DbMesPingService(MesDbConfig dbConfig)
    {
        _dbConfig = dbConfig;
    }

    public string Name => nameof(DbMesPingService);

    private MesDbContext CreateDb()
    {
        return new MesDbContext(_dbConfig.Provider, _dbConfig.ConnectionString);
    }

    /// <inheritdoc />
    public async Task<bool> PingAsync()
    {
        try
        {
            await using var db = CreateDb();
            // The result is discarded; getting past this query without an exception is what counts
            // as success.
            await db.SystemStatuses.FirstOrDefaultAsync(x => x.Id == Guid.Empty);
            return true;
        }
        catch
        {
            // Any failure, including in building the context, returns false.
            return false;
        }
    }
}
