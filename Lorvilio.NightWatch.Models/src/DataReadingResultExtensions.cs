/*
 * Turns a device's reading result into flat per-value records and into JSON strings for publishing
 * sinks. Every path expands each reading into one ReadingPayload per entry of its Values. Each
 * record copies the reading's device, unit and definition metadata and adds the value's key,
 * value, type name, index and correlation id. The TransformReadingPayload overloads all lead into
 * the list-of-DataReading overload. The SerializeToSinkPayload methods build the same records
 * inline, keep only readings with CanBePublishedToSinks plus an optional caller filter, and shape
 * them per device or per unit. Each serializer returns a dictionary keyed by a descriptor of
 * device uid, unit uid or null, and a publish-type code, or null when the input is null or nothing
 * survives filtering.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Stateless extension methods. Besides the arguments, their only inputs are NwTimeService.UtcNow
/// and, when no offset is supplied, the local machine's current UTC offset from DateTimeOffset.Now.
/// </summary>
public static class DataReadingResultExtensions
{
    /// <summary>
    /// Casts each numeric reading to DataReading so this list can reuse the general list overload.
    /// Cast runs before that overload's null check, so a null list here fails inside Cast instead
    /// of producing a null result.
    /// </summary>
    public static List<ReadingPayload> TransformReadingPayload(this List<NumericReading> payload,
        Guid tenantId,
        Guid instanceId,
        string version,
        TimeSpan? timeZoneOffset,
        Func<DataReading, bool> filter = null)
    {
        return TransformReadingPayload(
            payload.Cast<DataReading>().ToList(),
            tenantId,
            instanceId,
            version,
            timeZoneOffset,
            filter
            );
    }

    /// <summary>
    /// Takes the readings, tenant, instance, version and time-zone offset from the result object
    /// itself, so callers only pass the filter; the device as-is serializer below relies on this
    /// form.
    /// </summary>
    public static List<ReadingPayload> TransformReadingPayload(this DataReadingResult payload,
        Func<DataReading, bool> filter = null)
    {
        return TransformReadingPayload(
            payload.Readings,
            payload.TenantId,
            payload.InstanceId,
            payload.Version,
            payload.TimeZoneOffset,
            filter
            );
    }


    /// <summary>
    /// Aplana las lecturas detectadas para adaptarlo a una estructura de tabla o envio a un servicio de mensajería como IOT hub
    /// </summary>
    /// <param name="payload">lectura cruda</param>
    /// <param name="filter">filtro</param>
    public static List<ReadingPayload> TransformReadingPayload(this List<DataReading> payload,
        Guid tenantId,
        Guid instanceId,
        string version,
        TimeSpan? timeZoneOffset,
        Func<DataReading, bool> filter = null
      )
    {
        // A null list gives null, while an empty list gives an empty list, so callers testing the
        // result must handle both.
        if (payload == null) return null;

        // Pairs every reading with each of its values, giving one record per value rather than per
        // reading. The filter sees only the parent reading, so a reading contributes all of its
        // values or none: readings with three and two values give five records, and rejecting the
        // second leaves three.
        var result = payload.SelectMany(r => r.Values, (r, nv) => new {r, nv})
            .Where(a => filter == null || filter(a.r))
            .Select(a =>
            {
                // Version goes through the constructor, the rest through the initializer.
                // ReceivedOnSystemTimeUtc is read separately for each record as ToList runs, so
                // records of one call may differ slightly in that stamp. A missing offset falls
                // back to the machine's local offset, and a false UndefinedStoppagesDisabled is
                // stored as null, so only true ever appears.
                var m = new ReadingPayload(version)
                {
                    // Propiedades de Event
                    TenantId = tenantId,
                    InstanceId = instanceId,
                    // Propiedades de reading
                    DeviceUid = a.r.DeviceUid,
                    UnitUid = a.r.UnitUid,
                    UnitName = a.r.UnitName,
                    UnitExternalId = a.r.UnitExternalId,
                    ReadingDefUid = a.nv.Key.ReadingDefUid,
                    ReadingDefName = a.r.ReadingDefinitionName,
                    ReadingDefDisplayText = a.r.ReadingDefinitionDispayText,
                    ReadingDefExternalId = a.r.ReadingDefinitionExternalId,
                    ReceivedOnUtc = a.r.ReceivedOnUtc,
                    ReceivedOnSystemTimeUtc = NwTimeService.UtcNow,
                    SourceUtcTimestamp = a.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = a.r.ServerUtcTimestamp,
                    Value = a.nv.Value,
                    ValueType = a.nv.ClrType?.Name,
                    Index = a.nv.Index,
                    CorrelationId = a.nv.CorrelationId,
                    MeasurementUnit = a.r.MeasurementUnit,
                    IsExpression = a.r.IsExpression,
                    DeviceExternalGroupCode = a.r.DeviceExternalGroupCode,
                    UnitExternalGroupCode = a.r.UnitExternalGroupCode,
                    ReadingDefExternalGroupCode = a.r.ReadingDefExternalGroupCode,
                    ReadingDefExtraProps = a.r.ReadingDefExtraProps,
                    TimeZoneOffset = timeZoneOffset ?? DateTimeOffset.Now.Offset,
                    UndefinedStoppagesDisabled = a.r.UndefinedStoppagesDisabled ? true : null,
                    ExtraTags = a.r.ExtraTags,
                    IsSimulation = a.r.IsSimulation,
                };
                return m;
            })
            .ToList();

        // ToList materializes here, so the filter and the time stamps are evaluated once in this
        // call, not later when the caller enumerates.
        return result;
    }

    /// <summary>
    /// Single-reading variant producing the same record shape as the list overload. The filter is
    /// called once per value but always with the same reading, so it keeps every value or none; a
    /// reading with four values and a rejecting filter gives an empty list, not null.
    /// </summary>
    public static List<ReadingPayload> TransformReadingPayload(
        this DataReading reading,
        Guid tenantId,
        Guid instanceId,
        string version,
        TimeSpan? timeZoneOffset,
        Func<DataReading, bool> filter = null
      )
    {
        // A null reading yields null, matching the list overload's null rule.
        if (reading == null) return null;

        // Wrapping each value in an anonymous object keeps the a.nv access of the list overload;
        // the reading itself is captured from the parameter instead of being paired.
        var result = reading.Values.Select(nv => new {nv}).Where(a => filter == null || filter(reading)).Select(a =>
            {
                // The field mapping matches the list overload line for line; a field added to one
                // mapping has to be added to the others to keep the outputs consistent.
                var m = new ReadingPayload(version)
                {
                    // Propiedades de Event
                    TenantId = tenantId,
                    InstanceId = instanceId,
                    // Propiedades de reading
                    DeviceUid = reading.DeviceUid,
                    UnitUid = reading.UnitUid,
                    UnitName = reading.UnitName,
                    UnitExternalId = reading.UnitExternalId,
                    ReadingDefUid = a.nv.Key.ReadingDefUid,
                    ReadingDefName = reading.ReadingDefinitionName,
                    ReadingDefDisplayText = reading.ReadingDefinitionDispayText,
                    ReadingDefExternalId = reading.ReadingDefinitionExternalId,
                    ReceivedOnUtc = reading.ReceivedOnUtc,
                    ReceivedOnSystemTimeUtc = NwTimeService.UtcNow,
                    SourceUtcTimestamp = reading.SourceUtcTimestamp,
                    ServerUtcTimestamp = reading.ServerUtcTimestamp,
                    Value = a.nv.Value,
                    ValueType = a.nv.ClrType?.Name,
                    Index = a.nv.Index,
                    CorrelationId = a.nv.CorrelationId,
                    MeasurementUnit = reading.MeasurementUnit,
                    IsExpression = reading.IsExpression,
                    DeviceExternalGroupCode = reading.DeviceExternalGroupCode,
                    UnitExternalGroupCode = reading.UnitExternalGroupCode,
                    ReadingDefExternalGroupCode = reading.ReadingDefExternalGroupCode,
                    ReadingDefExtraProps = reading.ReadingDefExtraProps,
                    TimeZoneOffset = timeZoneOffset ?? DateTimeOffset.Now.Offset,
                    UndefinedStoppagesDisabled = reading.UndefinedStoppagesDisabled ? true : null,
                    ExtraTags = reading.ExtraTags,
                    IsSimulation = reading.IsSimulation,
                };
                return m;
            })
            .ToList();

        return result;
    }

    /// <summary>
    /// Device as-is form: one JSON document with the device header (tenant, instance, creation
    /// time, device identity, on-demand and subscription flags, offset, version, simulation flag)
    /// and a Readings array of flattened records. No caller filter exists here; only
    /// CanBePublishedToSinks selects readings.
    /// </summary>
    public static Dictionary<NwSinkPayloadDescriptor, string> SerializeToSinkPayload_By_Device_AsIs(
        this DataReadingResult payload)
    {
        if (payload == null) return null;
        
        // Property names of this anonymous object are inferred from the source members and become
        // the JSON property names, subject to the naming options that JsonConstants.Default()
        // supplies.
        var asIs = new
        {
            payload.TenantId,
            payload.InstanceId,
            payload.CreatedOn,
            payload.DeviceUid,
            payload.DeviceName,
            payload.DeviceDisplayText,
            payload.DeviceExternalId,
            payload.IsOnDemandDataResult,
            payload.DeviceUsesSubscriptionModel,
            TimeZoneOffset = payload.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
            payload.Version,
            Readings = payload.TransformReadingPayload(r => r.CanBePublishedToSinks),
            payload.IsSimulation
        };

        // The negated comparison also covers a null Readings list: null?.Count is null, null > 0
        // is false, so the method returns null. With three records, 3 > 0 holds and the document
        // is produced.
        if (!(asIs.Readings?.Count > 0)) return null;
        // A single entry for the whole device: the descriptor's unit part is null and its type
        // code comes from Device_AsIs.
        return new()
        {
            {new(payload.DeviceUid, null, ReadingPublishTypes.Device_AsIs.GetCode()), JsonSerializer.Serialize(asIs, JsonConstants.Default())}
        };
    }

    /// <summary>
    /// Device flat form: records are built inline, applying the publishable flag and the optional
    /// filter per reading, then wrapped in a smaller header. Version, offset and simulation flag
    /// are not in that header; they remain on each record.
    /// </summary>
    public static Dictionary<NwSinkPayloadDescriptor, string> SerializeToSinkPayload_Device_Flat(
        this DataReadingResult payload,
        Func<DataReading, bool> filter = null)
    {
        if (payload == null) return null;
        
        // Same expansion as TransformReadingPayload, one record per value. Tenant, instance,
        // version and offset come from the payload for every record instead of from arguments.
        var readings = payload.Readings
            .SelectMany(r => r.Values, (r, nv) => new {r, nv})
            .Select(a => new {a, asNumeric = a.nv as NumericReadingValue})
            .Where(a =>
                a.a.r.CanBePublishedToSinks
                && (filter == null || filter(a.a.r))
            )
            .Select(a =>
                new ReadingPayload(payload.Version)
                {
                    TenantId = payload.TenantId,
                    InstanceId = payload.InstanceId,
                    DeviceUid = a.a.r.DeviceUid,
                    UnitUid = a.a.r.UnitUid,
                    UnitName = a.a.r.UnitName,
                    UnitExternalId = a.a.r.UnitExternalId,
                    ReadingDefUid = a.a.nv.Key.ReadingDefUid,
                    ReadingDefName = a.a.r.ReadingDefinitionName,
                    ReadingDefDisplayText = a.a.r.ReadingDefinitionDispayText,
                    ReadingDefExternalId = a.a.r.ReadingDefinitionExternalId,
                    ReceivedOnUtc = a.a.r.ReceivedOnUtc,
                    ReceivedOnSystemTimeUtc = NwTimeService.UtcNow,
                    SourceUtcTimestamp = a.a.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = a.a.r.ServerUtcTimestamp,
                    Value = a.a.nv.Value,
                    ValueType = a.a.nv.ClrType?.Name,
                    Index = a.a.nv.Index,
                    CorrelationId = a.a.nv.CorrelationId,
                    MeasurementUnit = a.a.r.MeasurementUnit,
                    IsExpression = a.a.r.IsExpression,
                    DeviceExternalGroupCode = a.a.r.DeviceExternalGroupCode,
                    UnitExternalGroupCode = a.a.r.UnitExternalGroupCode,
                    ReadingDefExternalGroupCode = a.a.r.ReadingDefExternalGroupCode,
                    ReadingDefExtraProps = a.a.r.ReadingDefExtraProps,
                    TimeZoneOffset = payload.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
                    UndefinedStoppagesDisabled = a.a.r.UndefinedStoppagesDisabled ? true : null,
                    ExtraTags = a.a.r.ExtraTags,
                    IsSimulation = a.a.r.IsSimulation
                })
            .ToList();

        var result = new
        {
            payload.TenantId,
            payload.InstanceId,
            payload.DeviceUid,
            payload.DeviceName,
            payload.DeviceDisplayText,
            payload.DeviceExternalId,
            payload.CreatedOn,
            Readings = readings
        };

        // Zero surviving records give null instead of an empty dictionary, so a caller can skip
        // publishing by testing for null.
        if (result.Readings.Count <= 0) return null;
        return new()
        {
            {new(payload.DeviceUid, null, ReadingPublishTypes.Device_Flat.GetCode()), 
                JsonSerializer.Serialize(result, JsonConstants.Default())}
        };
    }

    /// <summary>
    /// Agrupa las lecturas de modo que cada unidad tenga una porción de informe con la lecturas correspondientes
    /// </summary>
    /// <param name="payload">lectura cruda</param>
    /// <param name="filter">filtro</param>
    public static Dictionary<NwSinkPayloadDescriptor, string> SerializeToSinkPayload_Device_GroupedByUnit(
        this DataReadingResult payload, Func<DataReading, bool> filter = null)
    {
        // A null payload yields null before any reading is touched.
        if (payload == null) return null;
        
        
        // Builds the same per-value records as the flat device form, with the same publishable and
        // filter checks.
        var readings = payload.Readings
            .SelectMany(r => r.Values, (r, nv) => new {r, nv})
            .Select(a => new {a, asNumeric = a.nv as NumericReadingValue})
            .Where(a =>
                a.a.r.CanBePublishedToSinks
                && (filter == null || filter(a.a.r))
            )
            .Select(a =>
                new ReadingPayload(payload.Version)
                {
                    TenantId = payload.TenantId,
                    InstanceId = payload.InstanceId,
                    DeviceUid = a.a.r.DeviceUid,
                    UnitUid = a.a.r.UnitUid,
                    UnitName = a.a.r.UnitName,
                    UnitExternalId = a.a.r.UnitExternalId,
                    ReadingDefUid = a.a.nv.Key.ReadingDefUid,
                    ReadingDefName = a.a.r.ReadingDefinitionName,
                    ReadingDefDisplayText = a.a.r.ReadingDefinitionDispayText,
                    ReadingDefExternalId = a.a.r.ReadingDefinitionExternalId,
                    ReceivedOnUtc = a.a.r.ReceivedOnUtc,
                    ReceivedOnSystemTimeUtc = NwTimeService.UtcNow,
                    SourceUtcTimestamp = a.a.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = a.a.r.ServerUtcTimestamp,
                    Value = a.a.nv.Value,
                    ValueType = a.a.nv.ClrType?.Name,
                    Index = a.a.nv.Index,
                    CorrelationId = a.a.nv.CorrelationId,
                    MeasurementUnit = a.a.r.MeasurementUnit,
                    IsExpression = a.a.r.IsExpression,
                    DeviceExternalGroupCode = a.a.r.DeviceExternalGroupCode,
                    UnitExternalGroupCode = a.a.r.UnitExternalGroupCode,
                    ReadingDefExternalGroupCode = a.a.r.ReadingDefExternalGroupCode,
                    ReadingDefExtraProps = a.a.r.ReadingDefExtraProps,
                    TimeZoneOffset = payload.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
                    UndefinedStoppagesDisabled = a.a.r.UndefinedStoppagesDisabled ? true : null,
                    ExtraTags = a.a.r.ExtraTags,
                    IsSimulation = a.a.r.IsSimulation
                })
            .ToList();

        // Groups by unit uid, external id and name together. Anonymous-type keys compare by value,
        // so records sharing a uid but differing in name or external id land in separate groups.
        // Records for units A, A, B give two groups holding two and one records, in order of first
        // appearance.
        var units = readings
            .GroupBy(u => new {u.UnitUid, u.UnitExternalId, u.UnitName})
            .Select(g => new {Unit = g.Key, Readings = g.ToList()})
            .Where(x => x.Readings.Count > 0)
            .ToList();

        // The header carries device identity and creation time, and the unit groups are nested
        // under Units, each with its key and its records.
        var result = new
        {
            payload.TenantId,
            payload.InstanceId,
            payload.DeviceUid,
            payload.DeviceName,
            payload.DeviceDisplayText,
            payload.DeviceExternalId,
            payload.CreatedOn,
            Units = units
        };

        // No groups means no publishable records, so null is returned as in the other serializers.
        if (result.Units.Count <= 0) return null;
        return new()
        {
            {new(payload.DeviceUid, null, ReadingPublishTypes.Device_GroupedByUnit.GetCode()), 
                JsonSerializer.Serialize(result, JsonConstants.Default())}
        };
    }

    /// <summary>
    /// Unit as-is form: one dictionary entry per unit, each value a JSON array of that unit's
    /// records with no surrounding header.
    /// </summary>
    public static Dictionary<NwSinkPayloadDescriptor, string>
        SerializeToSinkPayload_Unit_AsIs(
            this DataReadingResult payload,
            Func<DataReading, bool> filter = null)
    {
        if (payload == null) return null;
        
        var readings = payload.Readings
            .SelectMany(r => r.Values, (r, nv) => new {r, nv})
            .Select(a => new {a, asNumeric = a.nv as NumericReadingValue})
            .Where(a =>
                a.a.r.CanBePublishedToSinks
                && (filter == null || filter(a.a.r))
            )
            .Select(a =>
                new ReadingPayload(payload.Version)
                {
                    TenantId = payload.TenantId,
                    InstanceId = payload.InstanceId,
                    DeviceUid = a.a.r.DeviceUid,
                    UnitUid = a.a.r.UnitUid,
                    UnitName = a.a.r.UnitName,
                    UnitExternalId = a.a.r.UnitExternalId,
                    ReadingDefUid = a.a.nv.Key.ReadingDefUid,
                    ReadingDefName = a.a.r.ReadingDefinitionName,
                    ReadingDefDisplayText = a.a.r.ReadingDefinitionDispayText,
                    ReadingDefExternalId = a.a.r.ReadingDefinitionExternalId,
                    ReceivedOnUtc = a.a.r.ReceivedOnUtc,
                    ReceivedOnSystemTimeUtc = NwTimeService.UtcNow,
                    SourceUtcTimestamp = a.a.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = a.a.r.ServerUtcTimestamp,
                    Value = a.a.nv.Value,
                    ValueType = a.a.nv.ClrType?.Name,
                    Index = a.a.nv.Index,
                    CorrelationId = a.a.nv.CorrelationId,
                    MeasurementUnit = a.a.r.MeasurementUnit,
                    IsExpression = a.a.r.IsExpression,
                    DeviceExternalGroupCode = a.a.r.DeviceExternalGroupCode,
                    UnitExternalGroupCode = a.a.r.UnitExternalGroupCode,
                    ReadingDefExternalGroupCode = a.a.r.ReadingDefExternalGroupCode,
                    ReadingDefExtraProps = a.a.r.ReadingDefExtraProps,
                    TimeZoneOffset = payload.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
                    UndefinedStoppagesDisabled = a.a.r.UndefinedStoppagesDisabled ? true : null,
                    ExtraTags = a.a.r.ExtraTags,
                    IsSimulation = a.a.r.IsSimulation
                })
            .ToList();

        // Tenant is part of the key, but every record carries payload.TenantId, so groups are in
        // effect split by device and unit: records for (D1,U1), (D1,U1), (D1,U2) give two groups.
        var readingsByUnit = readings
            .GroupBy(r => new {r.TenantId, r.DeviceUid, r.UnitUid})
            .Select(g => new
                {g.Key.TenantId, g.Key.DeviceUid, g.Key.UnitUid, Readings = g.ToList()})
            .Where(x => x.Readings.Count > 0)
            .ToList();

        // With no groups the method returns null rather than an empty dictionary.
        if (readingsByUnit.Count <= 0) return null;
        var result = new Dictionary<NwSinkPayloadDescriptor, string>();
        // Dictionary.Add throws on a repeated key; each device-unit pair comes from a distinct
        // group key, so each is added once.
        foreach (var unitReading in readingsByUnit)
            result.Add(
                new(unitReading.DeviceUid, unitReading.UnitUid, ReadingPublishTypes.Unit_AsIs.GetCode()),
                JsonSerializer.Serialize(unitReading.Readings, JsonConstants.Default())
            );

        return result;
    }
    
    public static Dictionary<NwSinkPayloadDescriptor, string> SerializeToSinkPayload_Unit_Flat(
        this DataReadingResult payload,
        Func<DataReading, bool> filter = null)
    {
        if (payload == null) return null;
        
        // Same record construction as the other serializers, with the publishable flag and
        // optional filter checked per reading.
        var readings = payload.Readings
            .SelectMany(r => r.Values, (r, nv) => new {r, nv})
            .Select(a => new {a, asNumeric = a.nv as NumericReadingValue})
            .Where(a =>
                a.a.r.CanBePublishedToSinks
                && (filter == null || filter(a.a.r))
            )
            .Select(a =>
                new ReadingPayload(payload.Version)
                {
                    TenantId = payload.TenantId,
                    InstanceId = payload.InstanceId,
                    Version = payload.Version,
                    DeviceUid = a.a.r.DeviceUid,
                    UnitUid = a.a.r.UnitUid,
                    UnitName = a.a.r.UnitName,
                    UnitExternalId = a.a.r.UnitExternalId,
                    ReadingDefUid = a.a.nv.Key.ReadingDefUid,
                    ReadingDefName = a.a.r.ReadingDefinitionName,
                    ReadingDefDisplayText = a.a.r.ReadingDefinitionDispayText,
                    ReadingDefExternalId = a.a.r.ReadingDefinitionExternalId,
                    ReceivedOnUtc = a.a.r.ReceivedOnUtc,
                    ReceivedOnSystemTimeUtc = NwTimeService.UtcNow,
                    SourceUtcTimestamp = a.a.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = a.a.r.ServerUtcTimestamp,
                    Value = a.a.nv.Value,
                    ValueType = a.a.nv.ClrType?.Name,
                    Index = a.a.nv.Index,
                    CorrelationId = a.a.nv.CorrelationId,
                    MeasurementUnit = a.a.r.MeasurementUnit,
                    IsExpression = a.a.r.IsExpression,
                    DeviceExternalGroupCode = a.a.r.DeviceExternalGroupCode,
                    UnitExternalGroupCode = a.a.r.UnitExternalGroupCode,
                    ReadingDefExternalGroupCode = a.a.r.ReadingDefExternalGroupCode,
                    ReadingDefExtraProps = a.a.r.ReadingDefExtraProps,
                    TimeZoneOffset = payload.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
                    UndefinedStoppagesDisabled = a.a.r.UndefinedStoppagesDisabled ? true : null,
                    ExtraTags = a.a.r.ExtraTags,
                    IsSimulation = a.a.r.IsSimulation
                })
            .ToList();

        // Records are grouped by tenant, device and unit only, so each group has its own
        // descriptor. UnitExternalId and UnitName are taken from the group's first record.
        var readingsByUnit = readings
            .GroupBy(r => new
            {
                r.TenantId, r.DeviceUid, r.UnitUid
            })
            .Select(g => new
            {
                Unit = new {g.Key.TenantId, g.Key.DeviceUid, g.Key.UnitUid, g.First().UnitExternalId, g.First().UnitName},
                Readings = g.ToList()
            })
            .Where(x => x.Readings.Count > 0)
            .ToList();

        // The offset is resolved once for the whole envelope, so every unit object built below
        // gets the same TimeZoneOffset text.
        var sinkPayload = new
        {
            payload.TenantId,
            payload.InstanceId,
            Source = new
            {
                payload.DeviceUid,
                payload.DeviceName,
                payload.DeviceDisplayText,
                payload.DeviceExternalId
            },
            payload.CreatedOn,
            TimeZoneOffset = payload.TimeZoneOffset ?? DateTimeOffset.Now.Offset,
            Units = readingsByUnit
        };

        // No unit groups gives null, consistent with the other serializers.
        if (sinkPayload.Units.Count <= 0) return null;
        var result = new Dictionary<NwSinkPayloadDescriptor, string>();
        foreach (var u in sinkPayload.Units)
        {
            // Each unit gets a new JsonObject built by hand rather than through JsonSerializer, so
            // JsonConstants.Default() options do not apply and property names are exactly the
            // literals and keys written here.
            var asJson = new JsonObject();
            asJson["TenantId"] = u.Unit.TenantId;
            asJson["UnitUid"] = u.Unit.UnitUid;
            asJson["UnitExternalId"] = u.Unit.UnitExternalId;
            asJson["UnitName"] = u.Unit.UnitName;
            // Stored as the TimeSpan's string form, so an offset of minus three hours becomes
            // "-03:00:00" rather than a number.
            asJson["TimeZoneOffset"] = sinkPayload.TimeZoneOffset.ToString();
            foreach (var r in u.Readings)
            {
                // Each record becomes a property named after its definition and measurement unit:
                // ReadingDefName "Temp" with MeasurementUnit "C" gives the key "Temp (C)", and a
                // null unit gives "Temp ()". Two records with the same name and unit, such as
                // values at different Index, write the same key, and the later one replaces the
                // earlier.
                var key = r.ReadingDefName + " (" + r.MeasurementUnit + ")";
                asJson[key] = JsonValue.Create(r.Value);
                // Assigned inside the loop, so each unit object ends with the ExtraTags of its
                // group's last record.
                asJson["ExtraTags"] = JsonValue.Create(r.ExtraTags);
            }

            // Keyed by the group's device and unit with the Unit_Flat code; JsonObject.ToString
            // writes indented JSON, unlike the serializer calls in the other methods.
            result.Add(new(u.Unit.DeviceUid, u.Unit.UnitUid, ReadingPublishTypes.Unit_Flat.GetCode()), asJson.ToString());
        }

        return result;
    }
}
