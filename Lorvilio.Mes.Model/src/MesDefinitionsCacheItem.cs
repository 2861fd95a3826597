/*
 * Immutable cache entry whose value equality over all fields decides duplicates in the cache.
 */
using System;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.Mes.Model;

public record MesDefinitionsCacheItem(
    int hash,
    Guid TenantId,
    Guid InstanceId,
    Guid? DeviceUid,
    Guid? UnitUid,
    Guid? ReadingDefUid,
    MesDefCacheItemTypes Type,
    string? MeasurementUnit);
