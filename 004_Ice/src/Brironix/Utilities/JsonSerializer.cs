using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Brironix.Utilities
{
    /// <summary>
    /// Wraps .NETs System.Runtime.Serialization.Json.DataContractJsonSerializer class to prevent errors using it
    /// </summary>
    public class JsonSerializer
    {
        /// <summary>
        /// Shared by every method so they all read and write the same formats. Dates are written as
        /// local time with its offset instead of the default /Date(...)/ form. The simple
        /// dictionary format writes a dictionary as a JSON object keyed by its keys instead of as
        /// an array of Key/Value pairs.
        /// </summary>
        private static readonly DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings
        {
            DateTimeFormat = new DateTimeFormat("yyyy-MM-ddTHH:mm:sszzz"), //we need this date format to be consistent with legacy behavior
            UseSimpleDictionaryFormat = true //this makes this easier to work with in js, but adds a minor amount of unique processing
        };

        /// <summary>
        /// Serializes a given an object
        /// </summary>
        /// <param name="obj">The object to be serialized</param>
        /// <returns>A json byte array</returns>
        public static byte[] Serialize(object obj)
        {
            // The serializer is built for the runtime type, so a derived instance writes its own
            // members. A null obj throws here.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType(), settings);

            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                // ToArray copies out the written bytes, which DataContractJsonSerializer writes as
                // UTF-8.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Use this method if your serialized value will be returned
        /// by a generic object return ("object DoSomething(...)")
        /// method. Otherwise, the calling application will see it as
        /// a byte array instead of serialized text.
        /// </summary>
        public static string SerializeAsString(object obj)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType(), settings);

            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                // Writing leaves the position at the end, so without this rewind ReadToEnd would
                // return an empty string.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Deserializes from a byte array to a known instance
        /// </summary>
        /// <typeparam name="T">The type to deserialize to</typeparam>
        /// <param name="bytes">The serialized json source</param>
        /// <returns>The deserialized object</returns>
        public static T Deserialize<T>(byte[] bytes)
        {
            using (MemoryStream road = new MemoryStream(bytes))
            {
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(T), settings);
                // Throws SerializationException when the bytes are not valid JSON for T.
                return (T)deserializer.ReadObject(road);
            }
        }

        /// <summary>
        /// Deserializes from a json string to a known instance
        /// </summary>
        /// <typeparam name="T">The type to deserialize to</typeparam>
        /// <param name="json">The serialized source</param>
        /// <returns>The deserialized object</returns>
        public static T Deserialize<T>(string json)
        {
            return Deserialize<T>(System.Text.Encoding.UTF8.GetBytes(json));
        }
        /// <summary>
        /// Deserializes from a json string to a known instance
        /// </summary>
        /// <param name="type">The type to deserialize to</param>
        /// <param name="json">The serialized source</param>
        /// <returns>The deserialized object</returns>
        public static object Deserialize(Type type, string json)
        {
            using (MemoryStream road = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)))
            {
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(type, settings);
                return deserializer.ReadObject(road);
            }
        }

        /// <summary>
        /// Serializes a given an object and converts it into a base64 encoded string
        /// </summary>
        /// <param name="obj">The object to be serialized</param>
        /// <returns>A string encoded in base64 with a json byte array as the encoding source</returns>
        public static string Base64Serialize(object obj)
        {
            // Base64 of the JSON bytes from Serialize. Base64Deserialize reverses it.
            return Convert.ToBase64String(Serialize(obj));
        }

        /// <summary>
        /// Deserializes from a encoded byte array to a known instance
        /// </summary>
        /// <typeparam name="T">The type to deserialize to</typeparam>
        /// <param name="encodedText">The base64 encodedText to derserialize from</param>
        /// <returns>The deserialized object</returns>
        public static T Base64Deserialize<T>(string encodedText)
        {
            // FromBase64String throws FormatException for text that is not valid Base64.
            return Deserialize<T>(Convert.FromBase64String(encodedText));
        }

    }
}
