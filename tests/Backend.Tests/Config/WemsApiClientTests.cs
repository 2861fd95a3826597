using HttpStandIn;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.Wems.ApiClient;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.Config
{
    // Lorvilio.Wems.ApiClient against the WEMS stand-in on loopback, serving a configuration file.
    public class WemsApiClientTests : IAsyncLifetime
    {
        private readonly Guid _tenant = Guid.NewGuid();
        private readonly Guid _config = Guid.NewGuid();
        private readonly string _file = Path.GetTempFileName();
        private WebApplication _app;
        private WemsConfigLoaderSettings _settings;

        private Task WriteConfig(string version) => File.WriteAllTextAsync(_file,
            $$"""{ "Uid": "{{_config}}", "TenantId": "{{_tenant}}", "InstanceId": "{{_config}}", "Version": "{{version}}", "Type": "OpcUA", "DeviceGroups": [] }""");

        public async Task InitializeAsync()
        {
            await WriteConfig("1");
            _app = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName, "--wems-config", _file });
            await _app.StartAsync();
            var url = _app.Urls.First();
            _settings = new WemsConfigLoaderSettings
            {
                BaseUrl = url, TokenEndpoint = url + "/connect/token", ClientId = "nightwatch", PlainTextClientSecret = "secret",
                TenantId = _tenant, ConfigId = _config
            };
        }

        public async Task DisposeAsync()
        {
            await _app.DisposeAsync();
            File.Delete(_file);
        }

        [Fact]
        public async Task Authenticates_LoadsPublishedVersion_AndChecksForNewVersion()
        {
            var token = await new WemsApiAuthenticator(_settings).AuthenticateAsync();
            var api = new WemsDataCollectorConfigApi(_settings);

            var published = await api.GetPublishedVersionAsync(token.Token, _tenant, _config);
            var unchanged = await api.CheckVersionAsync(token.Token, _tenant, _config, published.Version);
            await WriteConfig("2");
            var changed = await api.CheckVersionAsync(token.Token, _tenant, _config, published.Version);

            Assert.False(token.Expired);
            Assert.Equal((_config, _tenant, "1", DataCollectorTypes.OpcUA), (published.Uid, published.TenantId, published.Version, published.Type));
            Assert.Null(unchanged);
            Assert.Equal("2", changed.Version);
            var request = _app.Services.GetRequiredService<Recorder>().For("/api/app/wems-data-collector-config").Last();
            Assert.Equal("Bearer " + token.Token, request.Headers["Authorization"]);
            Assert.Equal(_tenant.ToString(), request.Headers["X-Tenant-Id"]);
        }
    }
}
