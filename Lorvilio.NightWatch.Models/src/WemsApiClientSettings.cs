/*
 * Holds connection settings for an API client: base and token URLs, a client id, a client secret
 * stored through the encryption helper, and certificate and protocol switches. HasCredentials
 * checks the id and secret, and IsValid also requires both URLs. WemsConfigLoaderSettings extends
 * it with a tenant, the loaded config id and a polling interval clamped to at least sixty seconds.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// A configuration for an api client that acts as a target to a WEMS
/// </summary>
[DisplayName("EasyThings API Client")]
public class WemsApiClientSettings
{
    [Browsable(false)]
    public bool? Enabled { get; set; } = true;

    /// <summary>
    /// A return to user property,used in user interfaces like combo boxes while selecting
    /// or filtering items
    /// </summary>
    public string Name { get; set; }

    [Category("Urls")]
    [DisplayName("Base Url")]
    public string BaseUrl { get; set; } = "https://localhost:44320/";

    [Category("Urls")]
    [DisplayName("Token Endpoint")]
    public string TokenEndpoint { get; set; } = "https://localhost:44312/connect/token";

    [Category("Authorization")]
    [DisplayName("Client Id")]
    public string ClientId { get; set; } = string.Empty;

    [Category("Authorization")]
    [PasswordPropertyText(true)]
    [JsonIgnore]
    public string ClientSecret
    {
        get
        {
            if (string.IsNullOrWhiteSpace(PlainTextClientSecret))
                return EncryiptionUtils.DecryptString(ClientSecretEnc);
            return PlainTextClientSecret;
        }
        set
        {
            var enc = EncryiptionUtils.EncryptString(value);
            ClientSecretEnc = enc;
        }
    }

    [Browsable(false)]
    public string? ClientSecretEnc { get; set; }

    [Browsable(false)]
    public string PlainTextClientSecret { get; set; }

    [Category("Security")]
    [DisplayName("Accept invalid certificate")]
    public bool AcceptInvalidCertificate { get; set; }

    [Category("Security")]
    [DisplayName("Accept obsolete protocols")]
    public bool AcceptObsoleteProtocols { get; set; } = false;

    /// <summary>
    /// Reading ClientSecret here may call DecryptString, so each check pays that cost when no
    /// plain-text secret is set.
    /// </summary>
    public virtual bool HasCredentials => !string.IsNullOrWhiteSpace(this.ClientId) 
        && !string.IsNullOrWhiteSpace(this.ClientSecret);

    public bool IsValid()
    {
        return HasCredentials && !string.IsNullOrWhiteSpace(this.BaseUrl) 
            && !string.IsNullOrWhiteSpace(this.TokenEndpoint);
    }
    

    public override string ToString()
    {
        // With Name "N" and BaseUrl "B" this yields "N (B)"; with a blank Name it yields just "B".
        return $"{(string.IsNullOrWhiteSpace(Name) ? BaseUrl : Name + " (" + BaseUrl + ")")}";
    }

    public static WemsApiClientSettings Default()
    {
        return new WemsApiClientSettings();
    }
}


[DisplayName("EasyThings Configuration API")]
public class WemsConfigLoaderSettings : WemsApiClientSettings
{
    /// <summary>
    /// Gets or sets the Tenant Id
    /// </summary>
    [Category("Authorization")]
    [DisplayName("Tenant Id")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// The loaded configuration id, will be populated with the first load
    /// </summary>
    [Browsable(false)]
    public Guid ConfigId { get; set; }

    private int _checkIntervalInSeconds = (3600 * 4); // 4 hours default

    [Browsable(false)]
    public int CheckIntervalInSeconds
    {
        get => _checkIntervalInSeconds;
        // Values below 60 are raised to 60, so 30 becomes 60 and 120 stays 120; the 14400 default
        // is set on the field and never passes through this clamp.
        set { _checkIntervalInSeconds = (value < 60 ? 60 : value); }
    }

    /// <summary>
    /// Hides rather than overrides the base Default, so which one runs depends on the type named at
    /// the call site.
    /// </summary>
    public new static WemsConfigLoaderSettings Default()
    {
        return new WemsConfigLoaderSettings();
    }
}
