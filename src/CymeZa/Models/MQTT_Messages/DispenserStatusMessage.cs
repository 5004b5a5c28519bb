/*
 * Status message for MQTT holding a numeric code and a description; ToString turns it into compact
 * camelCase JSON that also carries the inherited UTC Date, with keys code, description and date.
 */
using System.ComponentModel;
using System.Text.Json;

namespace CymeZa.Models.MQTT_Messages
{
    internal class DispenserStatusMessage : Message
    {
        public int Code { get; set; }
        public string Description { get; set; }

        public DispenserStatusMessage(int code, string description)
        {
            Code = code;
            Description = description;
        }
        public override string ToString()
        {
            var options = new JsonSerializerOptions
            {
                WriteIndented = false,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };
            return JsonSerializer.Serialize(this, options);
        }

    }
}
