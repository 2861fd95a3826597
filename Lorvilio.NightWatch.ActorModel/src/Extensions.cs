/*
 * Writes a block of four console lines that show, under the given prefix, whether the Akka logging
 * adapter has Debug, Info, Warning and Error enabled.
 */
using Akka.Event;
using System.Text;

namespace Lorvilio.NightWatch.ActorModel
{
    internal static partial class Extensions
    {


        public static void WriteFlagsToConsole(this ILoggingAdapter log, string prefix)
        {
            StringBuilder logMsg = new StringBuilder();

            logMsg.AppendLine($">>> {prefix} LoggingAdapter Debug Enabled = {log.IsDebugEnabled}");
            logMsg.AppendLine($">>> {prefix} LoggingAdapter Info Enabled = {log.IsInfoEnabled}");
            logMsg.AppendLine($">>> {prefix} LoggingAdapter Warning Enabled = {log.IsWarningEnabled}");
            logMsg.AppendLine($">>> {prefix} LoggingAdapter Error Enabled = {log.IsErrorEnabled}");

            // Writing goes straight to the console rather than through the adapter, so the flags
            // appear even when its levels are off.
            System.Console.Write(logMsg.ToString());

        }
    }
}
