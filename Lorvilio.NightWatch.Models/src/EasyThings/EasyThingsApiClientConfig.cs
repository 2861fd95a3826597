/*
 * Holds token-endpoint client credentials and keeps the secret encrypted in ClientSecretEnc,
 * exposing the decrypted value through ClientSecret.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.EasyThings;

public abstract class EasyThingsApiClientConfig
{
    public string TokenEndpoint { get; set; }

    public string ClientId { get; set; }

    [PasswordPropertyText(true)]
    [JsonIgnore]
    public string ClientSecret
    {
        // A non-blank PlainTextClientSecret wins over the encrypted value even after ClientSecret
        // has been assigned, because the setter writes only ClientSecretEnc.
        get =>
            string.IsNullOrWhiteSpace(PlainTextClientSecret)
                ? EncryiptionUtils.DecryptString(ClientSecretEnc)
                : PlainTextClientSecret;
        set => ClientSecretEnc = EncryiptionUtils.EncryptString(value);
    }

    [Browsable(false)]
    public virtual string ClientSecretEnc { get; set; }

    [Browsable(false)]
    public string PlainTextClientSecret { get; set; }

    protected EasyThingsApiClientConfig() { }
}
