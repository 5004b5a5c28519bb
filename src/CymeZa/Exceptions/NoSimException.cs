/*
 * Exception signalling that no SIM card is available; the parameterless form carries a fixed
 * Italian message.
 */
using System;

namespace CymeZa.Exceptions
{
    public class NoSimException : Exception
    {
        public NoSimException() : base("Nessuna SIM presente. Attendere Assistenza.") { }

        public NoSimException(string message) : base(message) { }

        public NoSimException(string message, Exception inner) : base(message, inner) { }
    }
}
