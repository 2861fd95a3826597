/*
 * Defines a message-and-cause exception that derives directly from Exception, so catching
 * PattyException does not catch it.
 */
using System;

namespace Quanotra.Tools.Patty.Server.Exceptions
{
    public class PattyUnavailablePortException : Exception
    {
        public PattyUnavailablePortException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
