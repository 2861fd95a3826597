// Stand-in replacement for the unserved NModbus package, written from its callers
// (DataCollectorActor resolves IModbusLogger from DI and hands it to the Modbus collectors).
namespace NModbus
{
    public enum LoggingLevel
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Critical
    }

    public interface IModbusLogger
    {
        void Log(LoggingLevel level, string message);

        bool ShouldLog(LoggingLevel level);
    }
}
