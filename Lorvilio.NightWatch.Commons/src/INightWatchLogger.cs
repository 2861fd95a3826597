namespace Lorvilio.NightWatch.Commons;

/// <summary>
/// Logging facade used by the services, collectors and sinks; the host registers a Serilog-backed one.
/// </summary>
public interface INightWatchLogger
{
    void Debug(string message);
    void Information(string message);
    void Warning(string message);
    void Error(string message);
    void Error(Exception ex, string message);
    INightWatchLogger ForContext(Type type);
    INightWatchLogger ForContext<T>();
}
