/*
 * Exception thrown when the machine exposes no serial ports at all; the parameterless form carries
 * a fixed Italian message.
 */
using System;

namespace CymeZa.Exceptions
{
    public class ComPortNotFoundException : Exception
    {
        public ComPortNotFoundException() : base("Nessuna porta seriale collegata. Attendere Assistenza.") { }

        public ComPortNotFoundException(string message) : base(message) { }

        public ComPortNotFoundException(string message, Exception inner) : base(message, inner) { }
    }
}
