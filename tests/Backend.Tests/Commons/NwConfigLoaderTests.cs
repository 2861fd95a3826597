/*
 * Tests NwConfigLoader<T> against a local file and against a small HTTP server. Load returns a
 * wrapper holding the parsed configuration and the MD5 of the raw text. ShouldReload compares a
 * given MD5 with the source's current one: the file's content, or the text served at a check URL.
 * The tests also cover a missing file.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Lorvilio.NightWatch.Commons.Configuration.Services;
using Xunit;

namespace Backend.Tests.Commons;

public class NwConfigLoaderTests
{
    public class TestConfig
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 text; the loader's Md5 is compared against this format.
    /// </summary>
    private static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    [Fact]
    public async Task File_LoadsWithMd5_AndReloadsOnlyAfterChange()
    {
        var path = Path.GetTempFileName();
        try
        {
            // The lower-case keys and the quoted count must still bind to Name and to Count as the
            // int 5.
            const string json = """{ "name": "line-1", "count": "5" }""";
            await File.WriteAllTextAsync(path, json);
            var loader = new NwConfigLoader<TestConfig>();

            var wrapper = await loader.Load(path);

            Assert.Equal("line-1", wrapper.Configuration.Name);
            Assert.Equal(5, wrapper.Configuration.Count);
            Assert.Equal(Md5(json), wrapper.Md5);
            // Unchanged content must not trigger a reload; the rewrite below must.
            Assert.False(await loader.ShouldReload(path, wrapper.Md5));

            await File.WriteAllTextAsync(path, """{ "name": "line-2" }""");
            Assert.True(await loader.ShouldReload(path, wrapper.Md5));
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public async Task File_Missing_LoadReturnsNull()
    {
        var wrapper = await new NwConfigLoader<TestConfig>().Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));

        Assert.Null(wrapper);
    }

    [Fact]
    public async Task Http_LoadsConfig_AndComparesMd5FromCheckUrl()
    {
        const string json = """{ "Name": "remote", "Count": 7 }""";
        var currentMd5 = Md5(json);
        // Binding to port 0 lets the OS choose a free port. The probe is stopped so HttpListener
        // can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var serving = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws once the listener stops, which ends the serving loop.
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                // /md5 answers with the current hash; any other path serves the configuration
                // JSON.
                var body = Encoding.UTF8.GetBytes(ctx.Request.Url!.AbsolutePath == "/md5" ? currentMd5 : json);
                await ctx.Response.OutputStream.WriteAsync(body);
                ctx.Response.Close();
            }
        });
        var loader = new NwConfigLoader<TestConfig>();

        var wrapper = await loader.Load($"http://127.0.0.1:{port}/config");

        Assert.Equal("remote", wrapper.Configuration.Name);
        Assert.Equal(currentMd5, wrapper.Md5);
        Assert.False(await loader.ShouldReload($"http://127.0.0.1:{port}/md5", wrapper.Md5));
        // The serving lambda captures currentMd5, so changing it here changes what /md5 returns.
        currentMd5 = Md5("changed");
        Assert.True(await loader.ShouldReload($"http://127.0.0.1:{port}/md5", wrapper.Md5));
        listener.Stop();
        await serving;
    }
}
