/*
 * Defines the payloads that carry readings to an EasyThings sink, with one wrapper per value type
 * (string, DateTime, double and Guid). Each wrapper holds a tenant id, an instance id and a list
 * of EasyThingsSinkBaseDataDto<T> entries. The string, DateTime and Guid wrappers add a flag for
 * publishing only the latest values, and the numeric wrapper has none.
 */
#nullable enable

using System;
using System.Collections.Generic;

namespace Lorvilio.NightWatch.Models.EasyThings.Dtos;

public class EasyThingsSinkStringDataDto
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public bool PublishOnlyLatestStringValues { get; set; }
    /// <summary>
    /// Starts as an empty list, so a newly built payload serializes with no entries rather than
    /// null.
    /// </summary>
    public List<EasyThingsSinkBaseDataDto<string>> Data { get; set; } = new();
}

public class EasyThingsSinkDateTimeDataDto
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public bool PublishOnlyLatestDateTimeValues { get; set; }
    public List<EasyThingsSinkBaseDataDto<DateTime>> Data { get; set; } = new();
}

public class EasyThingsSinkNumericDataDto
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }

    public List<EasyThingsSinkBaseDataDto<double>> Data { get; set; } = new();
}

public class EasyThingsSinkBaseDataDto<T>
{
    public Guid ReadingDefUid { get; set; }
    public string? ReadingDefinitionExternalId { get; set; }
    public DateTimeOffset ReceivedOnUtc { get; set; }
    public int? Index { get; set; }
    public long? CorrelationId { get; set; }

    /// <summary>
    /// With default!, a reference type such as string starts as null despite the non-nullable
    /// annotation.
    /// </summary>
    public T Value { get; set; } = default!;
    public DateTimeOffset? SourceUtcTimestamp { get; set; }
    public DateTimeOffset? ServerUtcTimestamp { get; set; }
    public bool? IsExpression { get; set; }
    public int? VersionNo { get; set; }
    public bool? IsManualEntry { get; set; }
    public bool IsSimulation { get; set; }
    public string? LocalDataDayString { get; set; } = null;
}

public class EasyThingsSinkBaseDataDtoSinkGuidDataDto
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public bool PublishOnlyLatestGuidValues { get; set; }

    public List<EasyThingsSinkBaseDataDto<Guid>> Data { get; set; } = new();
}
