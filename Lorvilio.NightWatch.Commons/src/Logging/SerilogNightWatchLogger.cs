/*
 * Adapts the INightWatchLogger facade to Serilog: each level call goes to the same Serilog level,
 * and ForContext returns a new adapter bound to the contextual Serilog logger.
 */
namespace Lorvilio.NightWatch.Commons.Logging;

/// <summary>INightWatchLogger writing to a Serilog logger (the global Log.Logger at call time unless one is given).</summary>
public class SerilogNightWatchLogger(global::Serilog.ILogger logger = null) : INightWatchLogger
{
    /// <summary>
    /// Resolved on every call, so a Log.Logger set after construction is still used by an adapter
    /// built without a logger.
    /// </summary>
    private global::Serilog.ILogger Logger => logger ?? global::Serilog.Log.Logger;

    public void Debug(string message) => Logger.Debug(message);
    public void Information(string message) => Logger.Information(message);
    public void Warning(string message) => Logger.Warning(message);
    public void Error(string message) => Logger.Error(message);
    public void Error(Exception ex, string message) => Logger.Error(ex, message);
    /// <summary>
    /// The returned adapter holds the contextual logger itself, so it no longer follows later
    /// changes to Log.Logger.
    /// </summary>
    public INightWatchLogger ForContext(Type type) => new SerilogNightWatchLogger(Logger.ForContext(type));
    public INightWatchLogger ForContext<T>() => ForContext(typeof(T));
}
