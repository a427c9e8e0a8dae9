/*
 * Converts a SelectionPath to and from a plain JSON string. Writing uses the path's ToString, and
 * reading builds a new SelectionPath from the text.
 */
using System;
using Renlerio.CalcEngine.Data;
using Newtonsoft.Json;

namespace Renlerio.CalcEngine.Converters
{
    public class SelectionPathConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null path is written as JSON null.
            writer.WriteValue(value != null ? value.ToString() : null);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            SelectionPath selectionPath = null;
            // Null, empty or whitespace text reads back as a null path rather than an empty one.
            var selectionText = (string)reader.Value;
            if (!string.IsNullOrWhiteSpace(selectionText))
            {
                selectionPath = new SelectionPath(selectionText);
            }

            return selectionPath;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SelectionPath);
        }
    }
}
