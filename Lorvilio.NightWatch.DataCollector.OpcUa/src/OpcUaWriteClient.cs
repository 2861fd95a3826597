using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.OpcUa;
using Opc.Ua;
using Opc.Ua.Client;

namespace Lorvilio.NightWatch.DataCollector.OpcUa;

/// <summary>
/// One OPC UA session for writing node values (used by the OPC UA sink). Connects with the
/// configured user name and password, or anonymously without a user name.
/// </summary>
public class OpcUaWriteClient
{
    private readonly string _url;
    private readonly OpcUaClientConfig _config;
    private readonly string _applicationName;
    private readonly INightWatchLogger _log;

    public OpcUaWriteClient(string url, OpcUaClientConfig config, string applicationName, INightWatchLogger logger)
    {
        _url = url;
        _config = config;
        _applicationName = applicationName;
        _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
    }

    public Session CurrentSession { get; private set; }

    public bool IsConnected => CurrentSession?.Connected == true;

    public async Task ConnectAsync()
    {
        IUserIdentity identity = string.IsNullOrWhiteSpace(_config?.Username)
            ? new UserIdentity()
            : new UserIdentity(_config.Username, _config.Password);
        CurrentSession = await Session.Create(_url, _applicationName, _config?.SessionTimeout ?? 10_000, identity);
        _log.Information($"Connected to OPC UA server {_url} for writing.");
    }

    public async Task DisconnectAsync()
    {
        if (CurrentSession != null)
            await CurrentSession.CloseAsync();
    }
}
