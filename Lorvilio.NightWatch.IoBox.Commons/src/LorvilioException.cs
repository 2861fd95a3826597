/*
 * Base exception type deriving from ApplicationException, with empty, plain-message and
 * formatted-message constructors.
 */
using System;

namespace Lorvilio.NightWatch.IoBox.Commons
{
    public class LorvilioException : ApplicationException
    {
        public LorvilioException() : base()
        {
        }

        public LorvilioException(string message) : base(message)
        {
        }

        /// <summary>
        /// string.Format runs before the base constructor and throws if messageFmt refers to more
        /// placeholders than args holds.
        /// </summary>
        public LorvilioException(string messageFmt, params object[] args)
            : base(string.Format(messageFmt, args))
        {
        }
    }
}
