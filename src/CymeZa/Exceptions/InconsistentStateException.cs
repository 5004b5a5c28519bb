/*
 * Exception for dispenser failures, carrying either a library error text or a fixed Italian
 * message.
 */
using System;

namespace CymeZa.Exceptions
{
    public class InconsistentStateException : Exception
    {
        public InconsistentStateException(string message) : base(message) { }

        public InconsistentStateException(string message, Exception inner) : base(message, inner) { }
    }
}
