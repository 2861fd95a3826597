using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Flurl.Http;
using Lorvilio.NightWatch.Commons.Logging;

namespace Lorvilio.NightWatch.Commons.Configuration.Services;

/// <summary>
/// Loads JSON configuration from a file path or an http(s) URL (System.Text.Json, <see cref="JsonConstants.Default"/>).
/// ShouldReload: for a file path, the file's MD5 is compared; for an http(s) URL, the URL returns the current MD5 as text.
/// </summary>
public class NwConfigLoader<T>(INightWatchLogger logger = null) : INwConfigLoader<T>
{
    private readonly INightWatchLogger _log = (logger ?? NullNightWatchLogger.Instance).ForContext<NwConfigLoader<T>>();

    public async Task<NwConfigurationWrapper<T>> Load(string url)
    {
        try
        {
            var raw = IsHttp(url) ? await url.GetBytesAsync() : await File.ReadAllBytesAsync(url);
            var text = Encoding.UTF8.GetString(raw).TrimStart('\uFEFF');
            return new NwConfigurationWrapper<T>
            {
                Configuration = JsonSerializer.Deserialize<T>(text, JsonConstants.Default()),
                Md5 = Md5Of(raw)
            };
        }
        catch (Exception e)
        {
            _log.Error(e, $"Can not load configuration from '{url}'.");
            return null;
        }
    }

    public async Task<bool> ShouldReload(string checkUrl, string md5)
    {
        var current = IsHttp(checkUrl)
            ? (await checkUrl.GetStringAsync()).Trim().Trim('"')
            : Md5Of(await File.ReadAllBytesAsync(checkUrl));
        return !string.IsNullOrWhiteSpace(current) && !string.Equals(current, md5, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsHttp(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

    private static string Md5Of(byte[] raw) => Convert.ToHexStringLower(MD5.HashData(raw));
}
