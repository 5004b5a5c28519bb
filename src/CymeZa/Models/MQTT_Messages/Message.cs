/*
 * Base MQTT message that stamps its UTC creation time and makes subclasses define ToString.
 */
using System;

namespace CymeZa.Models.MQTT_Messages
{
    public abstract class Message
    {
        public DateTime Date { get; set; }
        protected Message()
        {
            Date = DateTime.UtcNow;
        }
        public abstract override string ToString();
    }
}
