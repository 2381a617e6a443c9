using System;

using Newtonsoft.Json;

namespace GalnoVik.Login.Ids
{
    /// <summary>
    /// Writes and reads an identity as its bare id, as the member service sends it: a PlayerId as a
    /// number, a SourceId or an AccountId as a string.
    /// </summary>
    public class IdentitySerializer : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.GetProperty("Id") != null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value.GetType().GetProperty("Id").GetValue(value, null));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var id = serializer.Deserialize(reader, objectType.GetProperty("Id").PropertyType);
            return Activator.CreateInstance(objectType, id);
        }
    }
}
