/*
 * Exception that ExecuteWithRetryAsync never retries; CollectDeviceAsync reports its bare message.
 */
namespace Lorvilio.NightWatch.Commons;

public class DiscardAllOnErrorException(string message) : Exception(message);
