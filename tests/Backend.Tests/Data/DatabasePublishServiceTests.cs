/*
 * Checks that a SQLite database sink with PublishOnlyLatestStringValues set keeps one stored
 * string row for a reading definition. It publishes two string values for one definition in
 * separate calls, then two more in one batch, and reads the table back through its own context.
 */
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Xunit;

namespace Backend.Tests.Data;

public class DatabasePublishServiceTests
{
    [Fact]
    public async Task PublishOnlyLatestStringValues_ReplacesTheStoredValue_OnSqlite()
    {
        // A new Guid gives each run a fresh database file in the temp folder, so no rows from
        // earlier runs can break the single-row check.
        var cs = $"Data Source={Path.Combine(Path.GetTempPath(), $"nw-{Guid.NewGuid():N}.db")}";
        var service = new DatabasePublishService(new DatabaseSinkConfig { DbType = SupportedDatabases.Sqlite, PlainTextConnectionString = cs, PublishOnlyLatestStringValues = true });
        await service.PublishDevicesAsync(new DataCollectorConfig());

        // All four values share this definition id while every other id is new each time, so this
        // id is the only thing tying them to one stored value.
        var readingDef = Guid.NewGuid();
        foreach (var text in new[] { "first", "second" })
        {
            var reading = new VariantReading(Guid.NewGuid(), Guid.NewGuid(), "unit", readingDef, null, NwDataTypes.String, DateTimeOffset.UtcNow);
            reading.Values.Add(new VariantReadingValue(readingDef, text));
            Assert.True(await service.PublishValuesAsync(new DataReadingResult { Readings = new List<DataReading> { reading } }));
        }

        // Two values of one reading in one batch: only the later one stays.
        var batch = new List<DataReading>();
        foreach (var text in new[] { "third", "fourth" })
        {
            var reading = new VariantReading(Guid.NewGuid(), Guid.NewGuid(), "unit", readingDef, null, NwDataTypes.String, DateTimeOffset.UtcNow);
            reading.Values.Add(new VariantReadingValue(readingDef, text));
            batch.Add(reading);
        }
        // The batch holds "third" then "fourth" for the same definition, so only the later one may
        // be kept.
        Assert.True(await service.PublishValuesAsync(new DataReadingResult { Readings = batch }));

        await using var db = new NwDataDbContext(SupportedDatabases.Sqlite, cs);
        // After "first", "second" and the batch, exactly one row must remain, and it must hold
        // "fourth".
        Assert.Equal("fourth", Assert.Single(db.StringData).Value);
    }
}
