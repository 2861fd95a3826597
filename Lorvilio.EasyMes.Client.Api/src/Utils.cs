using Polly;

namespace Lorvilio.EasyMes.Client.Api;

public static class Utils
{
    /// <summary>
    /// Retries any exception up to the given number of times, waiting 250 ms longer before each
    /// attempt; the last exception is rethrown.
    /// </summary>
    public static IAsyncPolicy BuildRetryPolicy(int retries = 3)
        => Policy
            .Handle<Exception>()
            .WaitAndRetryAsync(retries, attempt => TimeSpan.FromMilliseconds(250 * attempt));
}
