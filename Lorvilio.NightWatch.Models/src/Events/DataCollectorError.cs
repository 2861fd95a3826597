/*
 * Describes a failure during data collection as event data, stamped with its creation time and
 * optionally tied to a device, unit and reading definition. Both factories wrap the cause in a
 * NightWatchException, so errors they build always carry a non-null Exception.
 */
using System;

namespace Lorvilio.NightWatch.Models.Events;

public class DataCollectorError : EventArgs
{
    public DateTimeOffset OccuredOn { get; private set; }
    public DateTimeOffset OccuredOnLocal { get; private set; }
    public Guid? DeviceUid { get; set; }
    public Guid? UnitUid { get; set; }
    public Guid? ReadingDefUid { get; set; }
    public Exception Exception { get; set; }
    public string Message { get; set; }

    public DataCollectorError()
    {
        // Both timestamps come from the same instant: OccuredOnLocal is OccuredOn converted to the
        // machine's local offset.
        OccuredOn = TimeService.NwTimeService.UtcNow;
        OccuredOnLocal = OccuredOn.ToLocalTime();
    }

    public override string ToString()
    {
        return $"{GetType().Name} OccuredOn:{OccuredOn}, DeviceUid={DeviceUid}, UnitUid={UnitUid} ReadingDefinitionUid={ReadingDefUid}, Exception={Exception?.GetType()?.Name}, Exception Message={Exception?.Message}";
    }

    public static DataCollectorError FromMessage(
        string message,
        Guid? deviceUid = null,
        Guid? unitUid = null,
        Guid? readingDefUid = null
    ) =>
        new()
        {
            Message = message,
            DeviceUid = deviceUid,
            UnitUid = unitUid,
            ReadingDefUid = readingDefUid,
            Exception = new NightWatchException(message),
        };

    public static DataCollectorError FromException(
        Exception exception,
        string message = "",
        Guid? deviceUid = null,
        Guid? unitUid = null,
        Guid? readingDefUid = null
    )
    {
        // A blank or whitespace message falls back to the exception's own text for the wrapping
        // NightWatchException, while the Message property receives the argument as passed.
        var actualMessage = string.IsNullOrWhiteSpace(message)
            ? exception.Message
            : message;
        return new()
        {
            Message = message,
            DeviceUid = deviceUid,
            UnitUid = unitUid,
            ReadingDefUid = readingDefUid,
            Exception = new NightWatchException(actualMessage, exception),
        };
    }
}
