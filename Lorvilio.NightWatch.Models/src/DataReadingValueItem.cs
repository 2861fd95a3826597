namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Identifies one value of one reading of a device unit; equal keys mean the same tracked value.
/// </summary>
public record DataReadingValueItemKey(Guid TenantId, Guid InstanceId, Guid DeviceUid, Guid UnitUid, Guid ReadingDefUid, DataReadingValueKey ValueKey);

/// <summary>
/// A reading value together with the key it is tracked under.
/// </summary>
public record DataReadingValueItem(DataReadingValueItemKey Key, DataReadingValue Value);
