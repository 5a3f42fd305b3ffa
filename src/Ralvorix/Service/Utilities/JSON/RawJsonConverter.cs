/*
 * Newtonsoft converter that writes a string value into JSON as raw text instead of as a quoted
 * string, so a string that already holds JSON is embedded as nested JSON. Reading is turned off.
 */
using System;
using Newtonsoft.Json;

namespace Ralvorix.Service.Utilities.JSON
{
    public class RawJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value,
            JsonSerializer serializer)
        {
            // No quoting or escaping is applied, so a string that is not valid JSON produces
            // malformed output.
            writer.WriteRawValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
            => throw new NotSupportedException();

        public override bool CanConvert(Type objectType)
            => typeof(string).IsAssignableFrom(objectType);

        public override bool CanRead => false;
    }
}
