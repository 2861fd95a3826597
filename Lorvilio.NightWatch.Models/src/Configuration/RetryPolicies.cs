/*
 * Retry settings per source kind; the four subclasses add no members, so they differ only by type
 * and share the base defaults.
 */
namespace Lorvilio.NightWatch.Models.Configuration;

/// <summary>
/// Retry settings of a data source kind. Defaults: RetryCount = 3, RetryDelayMilliseconds = 2000.
/// </summary>
public abstract class NwRetryPolicyBase
{
    public int RetryCount { get; set; } = 3;

    public int RetryDelayMilliseconds { get; set; } = 2000;

    /// <summary>
    /// Used in log text, e.g. "RetryCount:3 RetryDelayMilliseconds:2000" with the defaults.
    /// </summary>
    public override string ToString() => $"RetryCount:{RetryCount} RetryDelayMilliseconds:{RetryDelayMilliseconds}";
}

public class ModbusRetryPolicy : NwRetryPolicyBase { }

public class TcpRetryPolicy : NwRetryPolicyBase { }

public class SerialPortRetryPolicy : NwRetryPolicyBase { }

public class MqBrokerRetryPolicy : NwRetryPolicyBase { }
