/*
 * Sends data-collector configuration, reading values and work orders to an HTTP sink API and
 * reports each outcome as a bool. Every publish method follows the same path: it gets a token from
 * the injected authenticator, appends an endpoint segment to the configured base URL, and runs a
 * bearer-authenticated, tenant-tagged JSON POST inside a retry policy. It then reads the Success
 * flag from the ApiResult<bool> reply. Any exception is logged and turned into false, so callers
 * never see a throw. Reading values are split by type into numeric, Guid, DateTime and string
 * batches, each filtered and sent to its own endpoint.
 */
#nullable enable
using System.Linq;
using Flurl.Http;
using Polly;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.DataStore.EasyMesApi;
using Lorvilio.Mes.DataStore.WemsSinkApiClient;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.EasyThings.Dtos;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.TimeService;
#pragma warning disable CS8600
#pragma warning disable CS8602

namespace Lorvilio.NightWatch.Data.Services;

/// <summary>
/// Holds only the injected config, authenticator and logger, so every call builds its own request
/// and fetches its own token.
/// </summary>
public class EasyThingsSinkApiClient
{
    private readonly EasyThingsDataSinkConfig _sinkConfig;
    /// <summary>
    /// Called once per publish call, before the retry policy runs, so every retry of that call
    /// reuses the same token.
    /// </summary>
    private readonly EasyThingsSinkApiAuthenticator _apiAuthenticator;
    private readonly INightWatchLogger _log;

    public EasyThingsSinkApiClient(EasyThingsDataSinkConfig sinkConfig, EasyThingsSinkApiAuthenticator apiAuthenticator, INightWatchLogger? logger = null)
    {
        _sinkConfig = sinkConfig;
        // Falls back to the null logger when none is given; ForContext(GetType()) tags entries
        // with the runtime type, so a subclass logs under its own name.
        _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
        _apiAuthenticator = apiAuthenticator;
    }

    /// <summary>
    /// Posts the whole DataCollectorConfig object as the request body; true only when the server
    /// reports success, false when it reports failure or anything throws.
    /// </summary>
    public async Task<bool> PublishDevicesViaApiAsync(DataCollectorConfig config)
    {
        try
        {
            var now = NwTimeService.UtcNow;
            var appVersion = config.VersionNo;

            // A failure to authenticate throws here and is caught below, so no request is
            // attempted.
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _sinkConfig.BaseUrl.AppendPathSegment(EasyThingsSinkApiEndpoints.PublishValues.PublishDevices);
            // Retry behaviour, meaning which failures are retried and any delays, is defined by
            // Utils.BuildRetryPolicy; this class only passes 3.
            var policy = Utils.BuildRetryPolicy(3);
            // The request and the JSON read of the reply both run inside the delegate, so each
            // attempt re-sends the full body; a non-success HTTP status makes Flurl throw, which
            // the policy may retry and which otherwise ends in the catch.
            var httpResponse = await policy.ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithSystemTextJson()
                .WithTenantId(_sinkConfig.TenantId)
                .PostJsonAsync(config, cancellationToken: default)
                .ReceiveJson<ApiResult<bool>>());

            // An HTTP success can still yield false when the server's own status says the
            // operation failed.
            var ok = httpResponse.Status.Success;
            return ok;
        }
        catch (Exception e)
        {
            _log.Error(e, "Publish devices via api error!");

            return false;
        }
    }

    /// <summary>
    /// Runs the four typed publishers in order, and each one runs even when an earlier one failed,
    /// because the await sits on the left of &amp;&amp;; for example, numeric false and Guid true
    /// give false &amp;&amp; ... then true &amp;&amp; false = false, yet all four requests are
    /// still attempted.
    /// </summary>
    public async Task<bool> PublishValuesViaApiAsync(DataReadingResult data)
    {
        var ok = await PublishNumericValuesViaApiAsync(data);
        ok = await PublishGuidValuesViaApiAsync(data) && ok;
        ok = await PublishDateTimeValuesAsync(data) && ok;
        ok = await PublishStringValuesAsync(data) && ok;

        return ok;
    }

    /// <summary>
    /// Publishes only numeric values; the result is true when nothing qualifies, because no request
    /// is made in that case.
    /// </summary>
    public async Task<bool> PublishNumericValuesViaApiAsync(DataReadingResult data)
    {
        try
        {
            var discardZeroValues = _sinkConfig.DiscardZeroValues;

            // Keeps readings marked CanBePublishedToSinks, pairs each with each of its numeric
            // values, and drops zeros only when DiscardZeroValues is set; with the flag set,
            // values [0, 2.5] publish only 2.5, and without it both go out.
            var numericValues = data
                .Readings
                .FilterNumericReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r
                    .Values
                    .FilterNumericReadingValues()
                    .Select(nv => new { r, nv }))
                .Where(c => !discardZeroValues || c.nv.Value != 0)
                .Select(c => new
                {
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.IsExpression,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp
                });

            // Materialised once so the lazy query is not re-run for the emptiness check and the
            // loop.
            var list = numericValues.ToList();
            // An empty batch counts as success and skips authentication and the HTTP call
            // entirely.
            if (!list.Any())
            {
                return true;
            }

            var requestBody = new EasyThingsSinkNumericDataDto();

            // Tenant and instance in the body come from the reading result, while the tenant
            // header below comes from the sink config.
            requestBody.TenantId = data.TenantId;
            requestBody.InstanceId = data.InstanceId;

            // Every value becomes one DTO entry carrying its reading's timestamps, with
            // IsManualEntry always false; when data.TimeZoneOffset is null, the day string uses
            // the host machine's current offset, so the same data can land on different days on
            // hosts in different zones.
            foreach (var c in list)
            {
                requestBody.Data.Add(new EasyThingsSinkBaseDataDto<double>()
                {
                    ReadingDefUid = c.ReadingDefUid,
                    ReadingDefinitionExternalId = c.ReadingDefinitionExternalId,
                    ReceivedOnUtc = c.ReceivedOnUtc,
                    SourceUtcTimestamp = c.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.ServerUtcTimestamp,
                    Index = c.Index,
                    CorrelationId = c.CorrelationId,
                    Value = c.Value,
                    IsExpression = c.IsExpression,
                    IsManualEntry = false,
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                    LocalDataDayString = c.ReceivedOnUtc.ToLocalDayString(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
                });
            }

            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _sinkConfig.BaseUrl.AppendPathSegment(EasyThingsSinkApiEndpoints.PublishValues.PublishNumericValues);
            var policy = Utils.BuildRetryPolicy(3);
            var httpResponse = await policy.ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithSystemTextJson()
                .WithTenantId(_sinkConfig.TenantId)
                .PostJsonAsync(requestBody, cancellationToken: default)
                .ReceiveJson<ApiResult<bool>>());

            var ok = httpResponse.Status.Success;
            return ok;
        }
        catch (Exception e)
        {
            _log.Error(e, "Publish numeric values via api error!");
            return false;
        }
    }

    /// <summary>
    /// Publishes Guid-typed variant values; the same empty-batch and catch-to-false rules apply as
    /// for numeric values.
    /// </summary>
    public async Task<bool> PublishGuidValuesViaApiAsync(DataReadingResult data)
    {
        try
        {
            // Empty GUIDs are dropped only when DiscardEmptyGuid is on and
            // PublishOnlyLatestGuidValues is off; with both on, Guid.Empty values are still sent.
            var discardEmptyGuid = _sinkConfig.DiscardEmptyGuid && !_sinkConfig.PublishOnlyLatestGuidValues;

            // The (Guid) casts unbox the value; a value that is not a boxed Guid throws
            // InvalidCastException while the list is built, which the catch turns into false.
            var values = data
                .Readings
                .FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r
                    .Values
                    .FilterVariantReadingValues(typeof(Guid))
                    .Select(nv => new { r, nv }))
                .Where(c => !discardEmptyGuid || (Guid)c.nv.Value != Guid.Empty)
                .Select(c => new
                {
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    Value = (Guid)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.IsExpression,
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                });

            var valueList = values.ToList();
            if (!valueList.Any())
            {
                return true;
            }

            var requestObject = new EasyThingsSinkBaseDataDtoSinkGuidDataDto();

            requestObject.TenantId = data.TenantId;
            requestObject.InstanceId = data.InstanceId;
            // Forwarded to the server in the body; this client sends every matching value
            // regardless of the flag.
            requestObject.PublishOnlyLatestGuidValues = _sinkConfig.PublishOnlyLatestGuidValues;

            foreach (var c in valueList)
            {
                requestObject.Data.Add(new EasyThingsSinkBaseDataDto<Guid>()
                {
                    ReadingDefUid = c.ReadingDefUid,
                    ReadingDefinitionExternalId = c.ReadingDefinitionExternalId,
                    ReceivedOnUtc = c.ReceivedOnUtc,
                    SourceUtcTimestamp = c.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.ServerUtcTimestamp,
                    Index = c.Index,
                    CorrelationId = c.CorrelationId,
                    Value = c.Value,
                    IsExpression = c.IsExpression,
                    IsManualEntry = false,
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                    LocalDataDayString = c.ReceivedOnUtc.ToLocalDayString(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
                });
            }

            var token = await _apiAuthenticator.AuthenticateAsync();

            var url = _sinkConfig.BaseUrl.AppendPathSegment(EasyThingsSinkApiEndpoints.PublishValues.PublishGuidValues);
            var policy = Utils.BuildRetryPolicy(3);
            var httpResponse = await policy.ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithSystemTextJson()
                .WithTenantId(_sinkConfig.TenantId)
                .PostJsonAsync(requestObject, cancellationToken: default)
                .ReceiveJson<ApiResult<bool>>());

            var ok = httpResponse.Status.Success;
            return ok;
        }
        catch (Exception e)
        {
            _log.Error(e, "Publish guid values via api error!");

            return false;
        }
    }

    /// <summary>
    /// Publishes DateTime-typed variant values through the same filter, build and post steps as the
    /// Guid path.
    /// </summary>
    public async Task<bool> PublishDateTimeValuesAsync(DataReadingResult data)
    {
        try
        {
            // DateTime.MinValue entries are dropped only when DiscardMinDateTime is on and
            // PublishOnlyLatestDateTimeValues is off.
            var discardMinDateTime = _sinkConfig.DiscardMinDateTime && !_sinkConfig.PublishOnlyLatestDateTimeValues;

            // The (DateTime) casts unbox each value, so a value of another runtime type throws
            // inside the query and ends in the catch.
            var values = data
                .Readings
                .FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r
                    .Values
                    .FilterVariantReadingValues(typeof(DateTime))
                    .Select(nv => new { r, nv }))
                .Where(c => !discardMinDateTime || (DateTime)c.nv.Value != DateTime.MinValue)
                .Select(c => new
                {
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    Value = (DateTime)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.IsExpression,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId
                });

            // Only valueList feeds the request body built below.
            var valueList = values.ToList();
            if (!values.ToList().Any())
            {
                return true;
            }

            var requestBody = new EasyThingsSinkDateTimeDataDto();

            requestBody.TenantId = data.TenantId;
            requestBody.InstanceId = data.InstanceId;
            // Forwarded to the server in the body; this client sends every matching value
            // regardless of the flag.
            requestBody.PublishOnlyLatestDateTimeValues = _sinkConfig.PublishOnlyLatestDateTimeValues;

            foreach (var c in valueList)
            {
                requestBody.Data.Add(new EasyThingsSinkBaseDataDto<DateTime>()
                {
                    ReadingDefUid = c.ReadingDefUid,
                    ReadingDefinitionExternalId = c.ReadingDefinitionExternalId,
                    ReceivedOnUtc = c.ReceivedOnUtc,
                    SourceUtcTimestamp = c.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.ServerUtcTimestamp,
                    Index = c.Index,
                    CorrelationId = c.CorrelationId,
                    Value = c.Value,
                    IsExpression = c.IsExpression,
                    IsManualEntry = false,
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                    LocalDataDayString = c.ReceivedOnUtc.ToLocalDayString(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
                });
            }

            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _sinkConfig.BaseUrl.AppendPathSegment(EasyThingsSinkApiEndpoints.PublishValues.PublishDateTimeValues);
            var policy = Utils.BuildRetryPolicy(3);
            var httpResponse = await policy.ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithSystemTextJson()
                .WithTenantId(_sinkConfig.TenantId)
                .PostJsonAsync(requestBody, cancellationToken: default)
                .ReceiveJson<ApiResult<bool>>());

            var ok = httpResponse.Status.Success;
            return ok;
        }
        catch (Exception e)
        {
            _log.Error(e, "Publish datetime values via api error!");

            return false;
        }
    }

    /// <summary>
    /// Publishes string-typed variant values in the same way as the other typed publishers.
    /// </summary>
    public async Task<bool> PublishStringValuesAsync(DataReadingResult data)
    {
        try
        {
            // Blank strings are dropped only when DiscardEmptyString is on and
            // PublishOnlyLatestStringValues is off.
            var discardEmptyString = _sinkConfig.DiscardEmptyString && !_sinkConfig.PublishOnlyLatestStringValues;

            // With discarding active, null, "" and "   " are all removed, because as string yields
            // null for a non-string and IsNullOrWhiteSpace treats all three as blank; with
            // discarding off, a null value passes through the (string) cast unchanged.
            var values = data
                .Readings
                .FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r
                    .Values
                    .FilterVariantReadingValues(typeof(string))
                    .Select(nv => new { r, nv }))
                .Where(c => !discardEmptyString || !string.IsNullOrWhiteSpace(c.nv.Value as string))
                .Select(c => new
                {
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    Value = (string)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.IsExpression,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId
                });

            var valueList = values.ToList();
            if (!valueList.Any())
            {
                return true;
            }

            var requestBody = new EasyThingsSinkStringDataDto();

            requestBody.TenantId = data.TenantId;
            requestBody.InstanceId = data.InstanceId;
            // Forwarded to the server in the body; this client sends every matching value
            // regardless of the flag.
            requestBody.PublishOnlyLatestStringValues = _sinkConfig.PublishOnlyLatestStringValues;

            foreach (var c in valueList)
            {
                requestBody.Data.Add(new EasyThingsSinkBaseDataDto<string>()
                {
                    ReadingDefUid = c.ReadingDefUid,
                    ReadingDefinitionExternalId = c.ReadingDefinitionExternalId,
                    ReceivedOnUtc = c.ReceivedOnUtc,
                    SourceUtcTimestamp = c.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.ServerUtcTimestamp,
                    Index = c.Index,
                    CorrelationId = c.CorrelationId,
                    Value = c.Value,
                    IsExpression = c.IsExpression,
                    IsManualEntry = false,
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                    LocalDataDayString = c.ReceivedOnUtc.ToLocalDayString(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
                });
            }

            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _sinkConfig.BaseUrl.AppendPathSegment(EasyThingsSinkApiEndpoints.PublishValues.PublishStringValues);
            var policy = Utils.BuildRetryPolicy(3);
            var httpResponse = await policy.ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithSystemTextJson()
                .WithTenantId(_sinkConfig.TenantId)
                .PostJsonAsync(requestBody, cancellationToken: default)
                .ReceiveJson<ApiResult<bool>>());

            var ok = httpResponse.Status.Success;
            return ok;
        }
        catch (Exception e)
        {
            _log.Error(e, "Publish string values via api error!");
            return false;
        }
    }

    /// <summary>
    /// Posts the given work orders as they are, with no filtering and no empty check, so an empty
    /// list still costs an authentication and a request.
    /// </summary>
    public async Task<bool> PersistWorkOrderViaApiAsync(List<MesExternalWorkOrderPayload> workOrders)
    {
        try
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _sinkConfig.BaseUrl.AppendPathSegment(EasyThingsSinkApiEndpoints.PublishValues.PersistWorkOrder);
            var policy = Utils.BuildRetryPolicy(3);
            // The body is an anonymous object pairing the configured tenant id with the list, and
            // the same tenant id goes into the header.
            var httpResponse = await policy.ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithSystemTextJson()
                .WithTenantId(_sinkConfig.TenantId)
                .PostJsonAsync(new
                {
                    TenantId = _sinkConfig.TenantId,
                    WorkOrders = workOrders
                },
                cancellationToken: default)
                .ReceiveJson<ApiResult<bool>>());

            // The server's Success flag is the only result; none of the reply's other contents are
            // returned to the caller.
            var ok = httpResponse.Status.Success;
            return ok;
        }
        catch (Exception e)
        {
            _log.Error(e, "Persist work ordervia api error!");

            return false;
        }
    }
}
