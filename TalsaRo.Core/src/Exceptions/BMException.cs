/*
 * Common base of the exception types below, so one catch can take them all; its constructors only
 * pass message and inner exception on.
 */
using System;

namespace TalsaRo.Core.Exceptions
{
    public class BMException:Exception
    {
        public BMException() { }

        public BMException(string message)
            : base(message)
        {

        }

        public BMException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
