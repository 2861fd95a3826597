/*
 * One database entry: a key, a provider, a migration switch defaulting to true, and a connection
 * string stored encrypted, with a plain-text alternative.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.Model.Configuration;

public class MesDbConfig
{
    public string? Key { get; set; }
    public SupportedDatabases Provider { get; set; }
    public bool? ExecuteMigrations { get; set; } = true;

    [PasswordPropertyText(true)]
    [JsonIgnore]
    public string ConnectionString
    {
        // A plain-text string with visible text takes precedence; otherwise the encrypted value is
        // decrypted. The setter writes only the encrypted field, so a value assigned here is not
        // returned while a plain-text string is present. ConnectionString itself is JsonIgnore, so
        // only the two backing fields are serialized.
        get => string.IsNullOrWhiteSpace(PlainTextConnectionString)
            ? EncryiptionUtils.DecryptString(ConnectionStringEnc)
            : PlainTextConnectionString;
        set => ConnectionStringEnc = EncryiptionUtils.EncryptString(value);
    }

    [Browsable(false)]
    public string? ConnectionStringEnc { get; set; }

    [Browsable(false)]
    public string? PlainTextConnectionString { get; set; }
}
