// Replaces the Renlerio.Core package for this library: only the members that Renlerio.CalcEngine calls.
using System;
using Newtonsoft.Json;

namespace Renlerio.Core.Serialization.Converters
{
    /// <summary>
    /// Writes a <see cref="Type"/> as its full name and reads it back; null stays null.
    /// </summary>
    public class SimpleTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Type).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Type)value)?.FullName);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var typeName = (string)reader.Value;
            return typeName == null ? null : Type.GetType(typeName, true);
        }
    }
}
