using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Renlerio.CalcEngine
{   /// <summary>
    /// Ensure proper deserialization for property reference
    /// </summary>
    public class PropertyReferenceConverter : JsonConverter
    {
        /// <summary>
        /// Not supported
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// Reading is delegated to the key-based constructor. That constructor recomputes
        /// IsRelative, ConfigLevel and IsValid instead of trusting any serialized values.
        /// </summary>
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType) => objectType == typeof(PropertyReference);

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // This is never reached while CanWrite is false, because the serializer then writes
            // PropertyReference with its default contract.
            throw new InvalidOperationException("Use default serialization.");
        }

        /// <summary>
        /// Ensure proper reading of property reference
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token reads as a null reference. Otherwise the token must be a JSON object; a
            // plain string reference is not accepted here.
            if (reader.TokenType == JsonToken.Null)
                return null;
            var jObject = JObject.Load(reader);
            // Missing keys become null and a missing aggregate flag becomes false. An object with
            // no keys therefore gives an invalid reference instead of throwing.
            return new PropertyReference(
                categoryKey: jObject["CategoryKey"]?.Value<string>(),
                propertyKey: jObject["PropertyKey"]?.Value<string>(),
                isInAggregateContext: jObject["IsInAggregateContext"]?.Value<bool>() ?? false
            );
        }
    }
}
