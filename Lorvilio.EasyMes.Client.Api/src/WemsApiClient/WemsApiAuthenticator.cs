using Flurl.Http;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Wems.ApiClient;

/// <summary>
/// Bearer token of the WEMS API; Expired turns true 30 seconds before the token runs out.
/// </summary>
public class WemsAccessToken
{
    public string Token { get; set; }

    public DateTimeOffset ExpiresOnUtc { get; set; }

    public bool Expired => ExpiresOnUtc <= NwTimeService.UtcNow.AddSeconds(30);
}

/// <summary>
/// Signs in to the WEMS API with the OAuth2 client-credentials grant against the settings' TokenEndpoint.
/// The caller keeps the token until it reports Expired.
/// </summary>
public class WemsApiAuthenticator
{
    private readonly WemsApiClientSettings _settings;
    private readonly IFlurlClient _client;

    public WemsApiAuthenticator(WemsApiClientSettings settings)
    {
        _settings = settings;
        _client = WemsHttp.CreateClient(settings);
    }

    public async Task<WemsAccessToken> AuthenticateAsync()
    {
        var (token, expiresOnUtc) = await Lorvilio.EasyMes.Client.Api.ClientCredentials.RequestTokenAsync(
            _client.Request(_settings.TokenEndpoint), _settings.ClientId, _settings.ClientSecret);

        return new WemsAccessToken { Token = token, ExpiresOnUtc = expiresOnUtc };
    }
}

internal static class WemsHttp
{
    /// <summary>
    /// An HTTP client for the WEMS settings; with AcceptInvalidCertificate any server certificate is accepted.
    /// </summary>
    public static IFlurlClient CreateClient(WemsApiClientSettings settings)
        => settings.AcceptInvalidCertificate
            ? new FlurlClient(new HttpClient(new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            }))
            : new FlurlClient();
}
