/*
 * A BMException subtype with no added state; its type alone marks this failure, and its three
 * constructors mirror the base ones so any message or inner exception passes through.
 */
using System;

namespace TalsaRo.Core.Exceptions
{
    public class InvalidUsernamePasswordException : BMException
    {
        public InvalidUsernamePasswordException() { }

        public InvalidUsernamePasswordException(string message)
            : base(message)
        {

        }

        public InvalidUsernamePasswordException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
