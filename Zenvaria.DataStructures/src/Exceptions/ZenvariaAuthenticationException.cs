/*
 * Authentication failure carrying a message and a settable timeout flag, which is false unless the
 * caller passes true.
 */
using System;

namespace Zenvaria.DataStructures.Exceptions
{
    public class ZenvariaAuthenticationException : Exception
    {
        public ZenvariaAuthenticationException(string message, bool requestTimedOut = false) : base (message)
        {
            RequestTimedOut = requestTimedOut;
        }

        public bool RequestTimedOut { get; set; }
    }
}
