/*
 * Reads OPC UA servers for the collector, either by polling or by subscription, depending on the
 * device. The _sessions map keyed by device Uid is shared by both paths: GetSessionAsync creates
 * sessions under _connectLock, and ReadDeviceAsync, ConnectPushSourceAsync, StopPushSourceAsync
 * and Dispose reuse, drop or close them. ToRawDataItem is the single place where a DataValue
 * becomes a RawDataItem. Polled items are returned from the pass, and pushed ones are enqueued one
 * at a time from notifications.
 */
using System.Collections.Concurrent;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.OpcUa;
using Opc.Ua;
using Opc.Ua.Client;

namespace Lorvilio.NightWatch.DataCollector.OpcUa;

/// <summary>
/// Reads the devices' OPC UA servers at opc.tcp://IpAddress:PortNo, one session per device with
/// the device's OpcUaClientConfig. A device with OpcUaUseSubscriptions gets one subscription with a
/// NwMonitoredItem per reading (push); the others are polled with one bulk read per pass, or one
/// read per node with a pause between them when UseSequentialBulkRead is set.
/// With DiscardBadQualitySignals a value of bad quality is dropped; a bad status without a value
/// (e.g. an unknown node) is a failed reading.
/// </summary>
public class OpcUaDataCollector : DataCollectorBase
{
    /// <summary>
    /// Client session name passed to Session.Create for every device.
    /// </summary>
    private const string SessionName = "Lorvilio.NightWatch.OpcUa.Client";

    /// <summary>
    /// One session per device Uid. An entry is removed when a read fails on a disconnected session,
    /// when a push source stops, and on Dispose.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Session> _sessions = new();
    /// <summary>
    /// Serialises session creation so that concurrent callers for the same device do not both open
    /// a session.
    /// </summary>
    private readonly SemaphoreSlim _connectLock = new(1, 1);

    public OpcUaDataCollector(DataCollectorConfig config, INightWatchLogger logger, int? dataCollectIntervalOverrideInSeconds = null)
        : base(config, logger, dataCollectIntervalOverrideInSeconds)
    {
        // Cycle signals need every pass, so their devices are polled.
        config.CheckAndUpdateDeviceBulkRead();
    }

    /// <summary>
    /// Only devices with OpcUaUseSubscriptions are push sources; all other devices are polled
    /// through ReadDeviceAsync.
    /// </summary>
    protected override bool IsPushSource(Device device) => device.OpcUaUseSubscriptions;

    /// <summary>
    /// Retries use the config's TCP retry policy.
    /// </summary>
    protected override NwRetryPolicyBase RetryPolicy => _config.TcpRetryPolicy;

    /// <summary>
    /// A reading whose name is a node id ("ns=2;s=Line1.Counter", "i=2258", ...) is read as is.
    /// Otherwise ServerNamespace and the name make it: a namespace index gives "ns=&lt;index&gt;;s=&lt;name&gt;",
    /// any other text is put before the name (e.g. "ns=2;s=Line1."), none leaves the name alone.
    /// </summary>
    private static NodeId GetNodeId(OpcUaClientConfig cfg, ReadingDefinition rd)
    {
        // A null name is treated as empty so that the prefix checks below cannot throw.
        var name = rd.Name ?? string.Empty;
        var ns = cfg?.ServerNamespace?.Trim();
        // ServerNamespace is trimmed, so " 2 " acts as index 2. A name such as "i=2258" ignores
        // the namespace even when one is set.
        if (string.IsNullOrEmpty(ns) || IsNodeIdText(name)) return new NodeId(name);

        // Text that is not a ushort, such as "ns=2;s=Line1." or "70000", is prepended to the name
        // as text.
        return ushort.TryParse(ns, out var index) ? new NodeId(name, index) : new NodeId(ns + name);
    }

    /// <summary>
    /// Prefixes are compared case-insensitively.
    /// </summary>
    private static bool IsNodeIdText(string name) =>
        new[] { "ns=", "nsu=", "i=", "s=", "g=", "b=" }.Any(p => name.StartsWith(p, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The nodes are built in the same order as the readings, so result i belongs to reading i.
    /// </summary>
    protected override async Task<List<RawDataItem>> ReadDeviceAsync(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings, CancellationToken ct)
    {
        var items = new List<RawDataItem>();
        if (readings.Count == 0) return items;

        // A device without a client config reads with default settings.
        var cfg = device.OpcUaClientConfig ?? new OpcUaClientConfig();
        var session = await GetSessionAsync(device, ct);
        var nodes = readings.Select(x => new ReadValueId { NodeId = GetNodeId(cfg, x.ReadingDef), AttributeId = Attributes.Value }).ToList();

        var values = new List<DataValue>();
        try
        {
            // Sequential mode sends one request per node and pauses only between requests. For
            // example, three nodes with a 200 ms delay give two pauses.
            if (cfg.UseSequentialBulkRead)
            {
                for (var i = 0; i < nodes.Count; i++)
                {
                    if (i > 0 && cfg.DelayBetweenSequentialBulkReadsInMs > 0) await Task.Delay(cfg.DelayBetweenSequentialBulkReadsInMs, ct);
                    values.AddRange(await ReadAsync(session, cfg, new ReadValueIdCollection { nodes[i] }, ct));
                }
            }
            else
            {
                var request = new ReadValueIdCollection();
                request.AddRange(nodes);
                values.AddRange(await ReadAsync(session, cfg, request, ct));
            }
        }
        catch (ServiceResultException) when (!session.Connected)
        {
            // The server went away: the next pass opens a new session.
            _sessions.TryRemove(device.Uid, out _);
            // Only a service error on a session that is no longer connected drops the session. An
            // error on a still-connected session is not caught here and fails the pass with the
            // session kept.
            throw;
        }

        // The loop stops at the shorter list, so a reading without a matching result produces
        // neither an item nor a failure.
        for (var i = 0; i < readings.Count && i < values.Count; i++)
        {
            // A null from ToRawDataItem means the value was dropped or already reported as failed.
            var item = ToRawDataItem(device, readings[i].Unit, readings[i].ReadingDef, values[i]);
            if (item != null) items.Add(item);
        }

        return items;
    }

    private static async Task<DataValueCollection> ReadAsync(Session session, OpcUaClientConfig cfg, ReadValueIdCollection nodes, CancellationToken ct)
    {
        // The request is cancelled by either the caller's token or OperationTimeout. A timeout of
        // zero or less leaves only the caller's token.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        if (cfg.OperationTimeout > 0) timeout.CancelAfter(cfg.OperationTimeout);

        // maxAge 0 asks for the current value. Both timestamps are requested so that source and
        // server times can be filled in.
        var response = await session.ReadAsync(new RequestHeader { Timestamp = DateTime.UtcNow }, 0, TimestampsToReturn.Both, nodes, timeout.Token);
        return response.Results;
    }

    /// <summary>
    /// Null for a value that is dropped (bad quality with DiscardBadQualitySignals) or failed.
    /// </summary>
    private RawDataItem ToRawDataItem(Device device, Unit unit, ReadingDefinition rd, DataValue value)
    {
        // A missing DataValue, for example a notification without one, yields no item and reports
        // nothing.
        if (value == null) return null;

        // Uncertain statuses are not bad, so those values pass through unchanged.
        if (StatusCode.IsBad(value.StatusCode))
        {
            if (value.Value == null)
            {
                // The message rebuilds the node id with the device's own config, which may be
                // null; GetNodeId handles that case.
                ReadingFailed(device, unit, rd, new ServiceResultException(value.StatusCode, $"Node {GetNodeId(device.OpcUaClientConfig, rd)} gave {value.StatusCode}"));
                return null;
            }

            if (device.DiscardBadQualitySignals)
            {
                _log.Debug($"Bad quality value discarded. Device={device}, Reading={rd}, Status={value.StatusCode}");
                return null;
            }
        }

        // ReceivedOnUtc stays null, so the reading's build time is used.
        return new RawDataItem
        {
            Unit = unit,
            ReadingDef = rd,
            Value = value.Value,
            SourceUtcTimestamp = ToUtc(value.SourceTimestamp),
            ServerUtcTimestamp = ToUtc(value.ServerTimestamp)
        };
    }

    /// <summary>
    /// A default DateTime, meaning no timestamp, becomes null. Any other value is converted to UTC
    /// and marked as UTC, giving offset zero.
    /// </summary>
    private static DateTimeOffset? ToUtc(DateTime time) =>
        time == default ? null : new DateTimeOffset(DateTime.SpecifyKind(time.ToUniversalTime(), DateTimeKind.Utc));

    protected override async Task ConnectPushSourceAsync(Device device, CancellationToken ct)
    {
        // Returns early when a connected session already has a subscription, so repeated connects
        // do not add duplicate subscriptions.
        if (_sessions.TryGetValue(device.Uid, out var current) && current.Connected && current.Subscriptions.Count > 0) return;

        var session = await GetSessionAsync(device, ct);
        var subscription = new Subscription { DisplayName = device.Name };
        // Expression readings are not subscribed.
        foreach (var (unit, rd) in EnabledReadings(device).Where(x => !x.ReadingDef.IsExpression))
        {
            var item = new NwMonitoredItem
            {
                DisplayName = rd.Name,
                StartNodeId = GetNodeId(device.OpcUaClientConfig, rd),
                AttributeId = Attributes.Value,
                UnitUid = unit.Uid,
                SignalType = rd.ExtraProps?.SignalType
            };
            // The handler captures this iteration's device, unit and reading. A notification
            // without a value passes null, which ToRawDataItem turns into no item.
            item.Notification += (_, e) => OnNotification(device, unit, rd, e.NotificationValue?.Value);
            subscription.AddItem(item);
        }

        // The subscription must belong to the session before CreateAsync creates it, with its
        // items, on the server.
        session.AddSubscription(subscription);
        await subscription.CreateAsync(ct);
    }

    private void OnNotification(Device device, Unit unit, ReadingDefinition rd, DataValue value)
    {
        try
        {
            var item = ToRawDataItem(device, unit, rd, value);
            if (item != null) EnqueueRawData(device, new List<RawDataItem> { item });
        }
        catch (Exception ex)
        {
            // The exception is reported as a collector error with the device, unit and reading ids
            // instead of escaping the notification callback.
            RaiseError(DataCollectorError.FromException(ex, $"Can not process notification of {rd} on {device}", device.Uid, unit.Uid, rd.Uid));
        }
    }

    protected override async Task StopPushSourceAsync(Device device)
    {
        // A device without a session is ignored.
        if (_sessions.TryRemove(device.Uid, out var session)) await CloseAsync(device, session);
    }

    /// <summary>
    /// The device's open session, or a new one (an old, disconnected one is closed first).
    /// </summary>
    private async Task<Session> GetSessionAsync(Device device, CancellationToken ct)
    {
        // Lock-free fast path; the map is checked again under the lock below.
        if (_sessions.TryGetValue(device.Uid, out var session) && session.Connected) return session;

        await _connectLock.WaitAsync(ct);
        try
        {
            if (_sessions.TryGetValue(device.Uid, out session))
            {
                if (session.Connected) return session;
                // A disconnected session is closed and disposed before it is replaced.
                await CloseAsync(device, session);
            }

            var cfg = device.OpcUaClientConfig ?? new OpcUaClientConfig();
            // PortNo is used as given; no default port applies.
            var url = $"opc.tcp://{device.IpAddress}:{device.PortNo}";
            // With IsAnonymousClient the session is anonymous; otherwise it logs in with Username
            // and Password.
            IUserIdentity identity = cfg.IsAnonymousClient ? new UserIdentity() : new UserIdentity(cfg.Username, cfg.Password);
            session = await Session.Create(url, SessionName, cfg.SessionTimeout, identity, ct);
            _sessions[device.Uid] = session;
            _log.Information($"Connected to OPC UA server. Device={device}, Url={url}");
            return session;
        }
        finally
        {
            _connectLock.Release();
        }
    }

    private async Task CloseAsync(Device device, Session session)
    {
        try
        {
            // Defaults to 10,000 ms when there is no config. Math.Max turns zero or negative
            // values, including -1, into 1 ms.
            using var timeout = new CancellationTokenSource(Math.Max(1, device.OpcUaClientConfig?.SessionCloseTimeout ?? 10_000));
            await session.CloseAsync(timeout.Token);
        }
        catch (Exception ex)
        {
            // A failed close is only logged; the finally block still disposes the session.
            _log.Error(ex, $"Can not close OPC UA session. Device={device}");
        }
        finally
        {
            session.Dispose();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Each close is run on the thread pool and waited for, so Dispose blocks until every
        // enabled device's session is closed.
        foreach (var device in EnabledDevices)
        {
            if (_sessions.TryRemove(device.Uid, out var session)) Task.Run(() => CloseAsync(device, session)).GetAwaiter().GetResult();
        }

        // The lock is disposed only after the sessions are closed.
        _connectLock.Dispose();
    }
}
