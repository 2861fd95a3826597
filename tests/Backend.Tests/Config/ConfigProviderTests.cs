using HttpStandIn;
using Lorvilio.NightWatch.Commons.Configuration.Services;
using Lorvilio.NightWatch.Models.Configuration;
using Xunit;

namespace Backend.Tests.Config
{
    // The REST configuration provider (stand-in GET /config, /config/md5) read through NwConfigLoader.
    public class ConfigProviderTests
    {
        [Fact]
        public async Task Load_ThenShouldReload_OnlyAfterTheFileChanges()
        {
            var file = Path.GetTempFileName();
            var uid = Guid.NewGuid();
            await File.WriteAllTextAsync(file, $$"""{ "Uid": "{{uid}}", "Type": "OpcUA" }""");
            await using var app = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName, "--config-file", file });
            await app.StartAsync();
            var url = app.Urls.First();
            var loader = new NwConfigLoader<DataCollectorConfig>();

            var loaded = await loader.Load(url + "/config");
            var beforeEdit = await loader.ShouldReload(url + "/config/md5", loaded.Md5);
            await File.WriteAllTextAsync(file, $$"""{ "Uid": "{{uid}}", "Type": "ModbusTcp" }""");
            var afterEdit = await loader.ShouldReload(url + "/config/md5", loaded.Md5);

            Assert.Equal(uid, loaded.Configuration.Uid);
            Assert.False(beforeEdit);
            Assert.True(afterEdit);
            File.Delete(file);
        }
    }
}
