/*
 * Base for read-only converters that build a T from a loaded JSON object: it claims any type
 * assignable to T, refuses writing, and leaves Create to subclasses.
 */
namespace Ice.Api.Serialization
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal abstract class Json2IceTablesetConverter<T> : JsonConverter 
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected abstract T Create(Type objectType, JObject jsonObject);
    }
}
