/*
 * Free-text MQTT message; ToString serializes it to compact camelCase JSON, so new
 * InfoMessage("ok") yields keys text and date.
 */
using System.Text.Json;

namespace CymeZa.Models.MQTT_Messages
{
    public class InfoMessage : Message
    {
        public string Text { get; set; }

        public InfoMessage(string text)
        {
            Text = text;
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
