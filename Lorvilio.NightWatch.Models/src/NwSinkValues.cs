/*
 * Two records carrying an alert descriptor string for a device, with an optional alert id.
 */
using System;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Adds UnitUid; record equality compares all four values.
    /// </summary>
    public record NwSinkReadingAlertPayloadDescriptor(
        Guid DeviceUid,
        Guid UnitUid,
        Guid? AlertUid,
        string Descriptor);

    /// <summary>
    /// Device-level form with no unit id.
    /// </summary>
    public record NwSinkDeviceAlertPayloadDescriptor(
        Guid DeviceUid,
        Guid? AlertUid,
        string Descriptor);

}
