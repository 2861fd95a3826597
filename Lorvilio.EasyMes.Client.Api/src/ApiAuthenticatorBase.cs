using System.Text.Json.Serialization;
using Flurl.Http;
using Lorvilio.NightWatch.Models.EasyThings;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.EasyMes.Client.Api;

/// <summary>
/// Bearer token of the EasyMes API, valid until ExpiresOnUtc.
/// </summary>
public class ApiAccessToken
{
    public string Token { get; set; }

    public DateTimeOffset ExpiresOnUtc { get; set; }
}

/// <summary>
/// Signs in to the EasyMes API with the OAuth2 client-credentials grant against the configured
/// token endpoint and keeps the token until shortly before it expires.
/// </summary>
public abstract class ApiAuthenticatorBase
{
    private readonly EasyThingsApiClientConfig _config;
    private readonly SemaphoreSlim _lock = new(1, 1);
    private ApiAccessToken _token;

    protected ApiAuthenticatorBase(EasyThingsApiClientConfig config)
    {
        _config = config;
    }

    /// <summary>
    /// The cached token while it has more than 30 seconds left, otherwise a new one.
    /// </summary>
    public async Task<ApiAccessToken> AuthenticateAsync()
    {
        await _lock.WaitAsync();
        try
        {
            if (_token != null && _token.ExpiresOnUtc > NwTimeService.UtcNow.AddSeconds(30))
                return _token;

            var (token, expiresOnUtc) = await ClientCredentials.RequestTokenAsync(
                new FlurlRequest(_config.TokenEndpoint), _config.ClientId, _config.ClientSecret);

            _token = new ApiAccessToken { Token = token, ExpiresOnUtc = expiresOnUtc };
            return _token;
        }
        finally
        {
            _lock.Release();
        }
    }
}

/// <summary>
/// The OAuth2 client-credentials request shared by the API authenticators.
/// </summary>
internal static class ClientCredentials
{
    public static async Task<(string Token, DateTimeOffset ExpiresOnUtc)> RequestTokenAsync(IFlurlRequest tokenEndpoint, string clientId, string clientSecret)
    {
        var response = await tokenEndpoint
            .PostUrlEncodedAsync(new
            {
                grant_type = "client_credentials",
                client_id = clientId,
                client_secret = clientSecret,
            })
            .ReceiveJson<TokenResponse>();

        return (response.AccessToken, NwTimeService.UtcNow.AddSeconds(response.ExpiresIn));
    }

    private class TokenResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
