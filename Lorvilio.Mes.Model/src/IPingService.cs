namespace Lorvilio.Mes;

/// <summary>
/// Checks that the MES store can be reached. Never throws: an unreachable store gives false.
/// </summary>
public interface IPingService
{
    string Name { get; }

    Task<bool> PingAsync();
}

/// <summary>
/// Used when pinging the store is turned off; it always reports the store as reachable.
/// </summary>
public class DefaultPingService : IPingService
{
    public string Name => nameof(DefaultPingService);

    public Task<bool> PingAsync() => Task.FromResult(true);
}
