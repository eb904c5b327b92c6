/*
 * A BMException subtype carrying only message and inner exception, distinguishable by its type,
 * and also caught by any handler for BMException.
 */
using System;

namespace TalsaRo.Core.Exceptions
{
    public class InvalidTokenException : BMException
    {
        public InvalidTokenException() { }

        public InvalidTokenException(string message)
            : base(message)
        {

        }

        public InvalidTokenException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
