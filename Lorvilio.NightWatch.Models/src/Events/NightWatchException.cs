/*
 * Declares an ApplicationException subclass whose constructors only forward an optional message
 * and inner exception to the base.
 */
using System;

namespace Lorvilio.NightWatch.Models.Events;

public class NightWatchException : ApplicationException
{
    public NightWatchException()
    {
    }

    public NightWatchException(string message) : base(message)
    {
    }

    public NightWatchException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
