/*
 * Defines an exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace Quanotra.Tools.Patty.Server.Exceptions
{
    public class PattyException : Exception
    {
        public PattyException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
