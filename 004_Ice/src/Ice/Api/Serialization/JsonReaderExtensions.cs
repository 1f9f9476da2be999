/*
 * Advances the reader one token and turns an unexpected end of input into a serialization
 * exception.
 */
namespace Ice.Api.Serialization
{
    using Newtonsoft.Json;

    internal static class JsonReaderExtensions
    {
        public static void ReadAndAssert(this JsonReader reader)
        {
            if (!reader.Read())
            {
                throw new JsonSerializationException("Unexpected end when reading JSON.");
            }
        }
    }
}
