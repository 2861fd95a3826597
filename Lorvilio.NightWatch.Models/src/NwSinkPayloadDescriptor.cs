/*
 * Pairs a device Guid and an optional unit Guid with a descriptor string.
 */
namespace Lorvilio.NightWatch.Models;

public record NwSinkPayloadDescriptor(
    Guid DeviceUid,
    Guid? UnitUid,
    string Descriptor);
