/*
 * Guard helpers that run a caller-supplied predicate and then either throw or invoke an action.
 */
using System;

namespace Lorvilio.NightWatch.IoBox.Commons
{
    /// <summary>
    /// A true predicate means failure; the given exception, or LorvilioCheckFailedException when
    /// that is null, is thrown.
    /// </summary>
    public class Checks
    {
        public static void ThrowIf<T>(T value, Func<T, bool> throwPredicate)
        {
            ThrowIf(value, throwPredicate, null);
        }

        public static void ThrowIf<T>(T value, Func<T, bool> throwPredicate, Exception exception)
        {
            if (throwPredicate(value))
            {
                // The exception instance is built by the caller before the check runs, so it is
                // thrown as is; a new LorvilioCheckFailedException is created only when none was
                // passed.
                throw exception ?? new LorvilioCheckFailedException();
            }
        }

        public static void ThrowIf(Func<bool> throwPredicate)
        {
            // The cast binds the call to the Func<bool>, Exception overload; a bare null could
            // also fit the generic two-argument ThrowIf<T>.
            ThrowIf(throwPredicate, (Exception)null);
        }

        public static void ThrowIf(Func<bool> throwPredicate, Exception exception)
        {
            if (throwPredicate())
            {
                throw exception ?? new LorvilioCheckFailedException();
            }
        }

        public static void ExecuteIf(Func<bool> predicate, Action action)
        {
            // The predicate is evaluated even when action is null; a null action is skipped
            // without error.
            if (predicate() && action != null)
            {
                action();
            }
        }

        public static void ExecuteIfNull(object value, Action action)
        {
            if (value == null && action != null)
            {
                action();
            }
        }
    }
}
