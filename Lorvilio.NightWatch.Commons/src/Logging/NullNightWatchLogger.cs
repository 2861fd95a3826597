namespace Lorvilio.NightWatch.Commons.Logging;

/// <summary>
/// A logger that writes nothing; used where no logger is handed in.
/// </summary>
public sealed class NullNightWatchLogger : INightWatchLogger
{
    public static INightWatchLogger Instance { get; } = new NullNightWatchLogger();

    public void Debug(string message) { }
    public void Information(string message) { }
    public void Warning(string message) { }
    public void Error(string message) { }
    public void Error(Exception ex, string message) { }
    public INightWatchLogger ForContext(Type type) => this;
    public INightWatchLogger ForContext<T>() => this;
}
