/*
 * Writes collector readings into an OPC UA server. Each configured write target is mapped to a
 * matching reading, and all matches are sent in one write request. On every collector message the
 * actor first creates its OpcUaWriteClient if needed and connects it when disconnected. It then
 * checks that it is an integration sink and that a payload is present. A DI scope made in the
 * constructor supplies the logger and is disposed, with the client disconnected, when the actor
 * stops.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.OpcUa;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.Configuration;
using Akka.Event;
using Opc.Ua;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;
public class OpcUaSinkActor : ReceiveActor
{
    private readonly IServiceScope _scope;
    private readonly OpcUaSinkConfig _config;
    private readonly ActorSystem _system;
    private readonly Guid _tenantId;
    private readonly ILoggingAdapter _log = Akka.Event.Logging.GetLogger(Context);
    private bool _isReady;
    private OpcUaWriteClient _client;

    public OpcUaSinkActor(IServiceProvider sp, Guid tenantId, OpcUaSinkConfig config)
    {
        // The scope lives as long as the actor and is disposed in PostStop.
        _scope = sp.CreateScope();
        _config = config;
        _system = Context.System;
        _tenantId = tenantId;
        ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEventAsync);
    }

    async Task HandleDataReceivedFromCollectorEventAsync(CollectorDataReceivedEvent message)
    {

        // Client creation and connection come before the sink-kind check. An exception from
        // ConnectAsync is not caught here, so it leaves the handler.
        await TryToCreateOpcUaWriteClientAsync();

        if (_config.SinkKind != SinkKinds.Integration)
        {
            // Not reading sink.
            return;
        }

        if (message == null || message.Payload == null)
        {
            _log.Debug($"Can not publish readings to OPC UA. Message or NumericReadingResult is null. TenantId={_tenantId}");
            return;
        }

        // Any failure in WriteAsync, including a value conversion error, is logged together with
        // the config, and the message is dropped.
        try
        {
            await WriteAsync(message.Payload);
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Error while sending readings to OPC UA. TenantId={_tenantId}. {_config}");
        }
    }

    private async Task TryToCreateOpcUaWriteClientAsync()
    {
        if (_client == null)
        {
            var logger = _scope.ServiceProvider.GetService<INightWatchLogger>();

            _client = new OpcUaWriteClient(_config.Url, _config.OpcUaClientConfig, "Lorvilio.NightWatch.OpcUa.WriterClient", logger);
        }

        if (!_client.IsConnected)
        {
            await _client.ConnectAsync();
        }
    }

    public async Task WriteAsync(DataReadingResult payload)
    {
        var readingPayloadList = payload.TransformReadingPayload();
        var nodesToWrite = new WriteValueCollection();

        foreach (var targetItem in _config.WriteValues)
        {
            Type valueType = targetItem.TargetDataType.DataCollectorType(DataCollectorTypes.OpcUA).Item2;

            // A reading matches when its ReadingDefUid equals SourceUid and the indexes agree:
            // SourceIndex 2 matches only Index 2, and a null SourceIndex matches only a null
            // Index. Targets with no match are skipped.
            var readingPayload = readingPayloadList.FirstOrDefault(x =>
                x.ReadingDefUid == targetItem.SourceUid
                && ((x.Index == null && targetItem.SourceIndex == null) || x.Index == targetItem.SourceIndex));

            if (readingPayload == null)
            {
                continue;
            }

            // Convert.ChangeType throws when the value can't be converted to the target type,
            // which aborts the whole batch before anything is written.
            var value = Convert.ChangeType(readingPayload.Value, valueType);
            var writeValueVariant = new Variant(value);
            var writeValue = new WriteValue
            {
                NodeId = new(targetItem.TargetNodeId),
                AttributeId = Attributes.Value,
                Value = new(writeValueVariant)
            };
            nodesToWrite.Add(writeValue);
        }

        // No request is sent when no target found a reading.
        if (nodesToWrite.Count <= 0)
        {
            return;
        }

        WriteResponse result = await _client.CurrentSession.WriteAsync(
            new RequestHeader
            {
                Timestamp = DateTime.UtcNow
            },
            nodesToWrite,
            CancellationToken.None);

        // Results come back in the order of nodesToWrite, so index i pairs each status code with
        // its node.
        for (int i = 0; i < result.Results.Count; i++)
        {
            var writeResultItem = nodesToWrite[i];
            var resultStatusCode = result.Results[i];

            if (resultStatusCode.Code != StatusCodes.Good)
            {
                _log.Error("Error while writing to OPC UA. NodeId='{WriteValueNodeId} | Error Code='{Result}'", writeResultItem.NodeId, resultStatusCode);
            }
            else
            {
                _log.Debug("Data was written to OPC UA. NodeId='{WriteValueNodeId}", writeResultItem.NodeId);
            }
        }
    }

    protected override async void PostStop()
    {
        _scope?.Dispose();
        if (_client?.IsConnected == true)
        {
            await _client.DisconnectAsync();
        }
    }

    public static Props CreateProps(ActorSystem sys, Guid tenantId, OpcUaSinkConfig config)
    {

        // Only tenantId and config are passed here; the resolver supplies the IServiceProvider
        // parameter.
        return DependencyResolver.For(sys).Props<OpcUaSinkActor>(tenantId, config);
    }
}
