/*
 * A BMException subtype with no extra data, so callers can tell this failure apart by type while a
 * BMException catch still covers it.
 */
using System;

namespace TalsaRo.Core.Exceptions
{
    public class InvalidMPinRequestException : BMException
    {
        public InvalidMPinRequestException() { }

        public InvalidMPinRequestException(string message)
            : base(message)
        {

        }

        public InvalidMPinRequestException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
