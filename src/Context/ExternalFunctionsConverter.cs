/*
 * Lets ConfigContext read its ExternalFunctions property from JSON without a concrete type.
 * Whatever value appears is discarded, and a new DefaultExternalFunctionExecutor is returned.
 */
using System;
using Newtonsoft.Json;

namespace Renlerio.CalcEngine.Context
{
    internal class ExternalFunctionsConverter: JsonConverter
    {
        /// <summary>
        /// With writing turned off, Json.NET serializes the property itself, so WriteJson is not
        /// reached.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IExternalFunctionExecutor);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        /// <summary>
        /// The reader's token is skipped and existingValue is ignored.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Skip consumes the whole value, including a nested object or array, which leaves the
            // reader at the next property.
            reader.Skip();
            return new DefaultExternalFunctionExecutor();
        }
    }
}
