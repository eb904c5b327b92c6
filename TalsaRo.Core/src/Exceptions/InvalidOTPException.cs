/*
 * A BMException subtype with no added members; a catch on the base type also receives it, and a
 * catch on this type can single it out.
 */
using System;

namespace TalsaRo.Core.Exceptions
{
    public class InvalidOTPException : BMException
    {
        public InvalidOTPException() { }

        public InvalidOTPException(string message)
            : base(message)
        {

        }

        public InvalidOTPException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
