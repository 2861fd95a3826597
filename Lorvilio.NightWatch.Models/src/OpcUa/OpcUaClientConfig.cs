/*
 * Connection settings for an OPC UA client, with defaults for credentials, timeouts, bulk-read
 * behaviour and four certificate stores. The password is held only in encrypted form in
 * PasswordEnc. Password decrypts on read and encrypts on write, and it is left out of
 * System.Text.Json output.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.OpcUa;

public class OpcUaClientConfig
{
    [Category("General")]
    public string? ServerNamespace { get; set; }

    [Category("Credentials")]
    public string? Username { get; set; }

    [Category("Credentials")]
    [PasswordPropertyText(true)]
    [JsonIgnore]
    public string? Password
    {
        // Every read decrypts PasswordEnc afresh, with no plaintext fallback like the one in the
        // EasyThings client config.
        get => EncryiptionUtils.DecryptString(PasswordEnc);
        set
        {
            var encPass = EncryiptionUtils.EncryptString(value);
            PasswordEnc = encPass;
        }
    }

    [Browsable(false)]
    public string? PasswordEnc { get; set; }

    /// <summary>
    /// Unlike the other timeouts, this one is a uint, so it can't hold a negative value. It is also
    /// separate from DefaultSessionTimeout, which defaults to 60_000.
    /// </summary>
    [Category("Timeouts")]
    public uint SessionTimeout { get; set; } = 10_000;

    [Category("Bulk Read")]
    [DisplayName("Use Sequential Bulk Read")]
    [Description("Read values sequentially")]
    public bool UseSequentialBulkRead { get; set; } = false;

    [Category("Credentials")]
    [DisplayName("Anonymous Login")]
    [Description(
        "If checked will connect as anonymous client to the OPC UA server"
    )]
    public bool IsAnonymousClient { get; set; } = true;

    [Category("Bulk Read")]
    [DisplayName("Delay Between Sequential Reads")]
    [Description(
        "Delay in milliseconds between reads in sequential bulk read mode"
    )]
    public int DelayBetweenSequentialBulkReadsInMs { get; set; } = 200;

    [Category("Timeouts")]
    public int DefaultSessionTimeout { get; set; } = 60_000;

    [Category("Timeouts")]
    public int SessionCloseTimeout { get; set; } = 10_000;

    [Category("Timeouts")]
    public int OperationTimeout { get; set; } = 15_000;

    [Category("Timeouts")]
    public int ReconnectPeriod { get; set; } = 10_000;

    /// <summary>
    /// The default application certificate is the only default given a subject name, so as shipped
    /// it alone passes IsValid(true), while the trusted and rejected stores satisfy only IsValid().
    /// Each initializer runs per config instance, so configs don't share certificate objects.
    /// </summary>
    [Category("Certificates")]
    public OpcUaCertificate ApplicationCertificate { get; set; } = new OpcUaCertificate
    {
        StoreType = "Directory",
        StorePath = "%CommonApplicationData%\\OPC Foundation\\CertificateStores\\MachineDefault",
        SubjectName = "CN=NIGHTWATCHCLIENT, DC=LORVILIO",
    };

    [Category("Certificates")]
    public OpcUaCertificate TrustedIssuerCertificates { get; set; } = new OpcUaCertificate
    {
        StoreType = "Directory",
        StorePath = "%CommonApplicationData%\\OPC Foundation\\CertificateStores\\UA Certificate Authorities",
    };

    [Category("Certificates")]
    public OpcUaCertificate TrustedPeerCertificates { get; set; } = new OpcUaCertificate
    {
        StoreType = "Directory",
        StorePath = "%CommonApplicationData%\\OPC Foundation\\CertificateStores\\UA Applications",
    };

    [Category("Certificates")]
    public OpcUaCertificate RejectedCertificateStore { get; set; } = new OpcUaCertificate
    {
        StoreType = "Directory",
        StorePath = "%CommonApplicationData%\\OPC Foundation\\CertificateStores\\RejectedCertificates",
    };
}
