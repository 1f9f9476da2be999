/*
 * Converts System.Version to and from JSON. Reading accepts a version string, null, or an object
 * whose Major, Minor, Build and Revision properties may use any casing and an underscore prefix,
 * with MajorRevision and MinorRevision ignored. Writing emits either that underscored object or
 * the version string, chosen by a callback at each write. Parse failures and unexpected tokens
 * surface as JsonSerializationException.
 */
namespace Ice.Api.Serialization
{
    using System;
    using System.Globalization;
    using Newtonsoft.Json;

    internal class SafeVersionConverter : JsonConverter
    {
        /// <summary>
        /// Called on every write rather than once, so the output format can change during the
        /// converter's lifetime.
        /// </summary>
        private readonly Func<SerializeFormat> determineWriteFormat;

        public SafeVersionConverter(Func<SerializeFormat> determineWriteFormat)
        {
            this.determineWriteFormat = determineWriteFormat;
        }

        internal enum SerializeFormat
        {
            Fields,
            String
        }

        public override bool CanWrite => true;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Version);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.String:
                    // Uses Version's own string parsing, for example "1.2.3" gives Major 1, Minor
                    // 2, Build 3 and Revision -1.
                    return ReadJsonFromString(reader);

                case JsonToken.StartObject:
                    return ReadJsonFromObject(reader);

                case JsonToken.Null:
                    return null;

                default:
                    // Numbers, arrays, booleans and any other token are rejected, and the message
                    // carries the token type and value.
                    throw BuildUnexpectedTokenOrValueException(reader);
            }
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var version = value as Version;
            if (version != null)
            {
                this.WriteJson(writer, version);
                return;
            }

            // A value of any other type is an error rather than being written some other way.
            throw new JsonSerializationException("Expected Version object value");
        }

        private void WriteJson(JsonWriter writer, Version version)
        {
            var format = this.determineWriteFormat();

            switch (format)
            {
                case SerializeFormat.Fields:
                    WriteJsonAsFields(writer, version);
                    break;

                case SerializeFormat.String:
                    writer.WriteValue(version.ToString());
                    break;

                default:
                    // Reached only for values outside the two defined enum members.
                    throw new InvalidOperationException();
            }
        }

        private static void WriteJsonAsFields(JsonWriter writer, Version version)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("_Major");
            writer.WriteValue(version.Major);
            writer.WritePropertyName("_Minor");
            writer.WriteValue(version.Minor);
            writer.WritePropertyName("_Build");
            writer.WriteValue(version.Build);
            writer.WritePropertyName("_Revision");
            // Version reports -1 for unset Build and Revision, so a two-part version writes -1 for
            // both; reading turns those negatives back into unset parts.
            writer.WriteValue(version.Revision);
            writer.WriteEndObject();
        }

        private static Exception BuildUnexpectedTokenOrValueException(JsonReader reader)
        {
            return new JsonSerializationException(string.Format(
                CultureInfo.InvariantCulture,
                "Unexpected token or value when parsing version. Token: {0}, Value: {1}",
                reader.TokenType,
                reader.Value));
        }

        private static object ReadJsonFromString(JsonReader reader)
        {
            try
            {
                // Version's constructor throws on malformed or out-of-range text; the catch wraps
                // any such failure with the offending value and keeps the original as inner
                // exception.
                return new Version((string)reader.Value);
            }
            catch (Exception ex)
            {
                throw new JsonSerializationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Error parsing version string: {0}",
                        reader.Value), ex);
            }
        }

        private static object ReadJsonFromObject(JsonReader reader)
        {
            // Nullable so that a missing or negative component can be told apart from zero.
            int? major = null, minor = null, build = null, revision = null;

            // Moves from StartObject to the first property name, or to EndObject for an empty
            // object, which then fails the Major and Minor check.
            reader.ReadAndAssert();

            while (reader.TokenType == JsonToken.PropertyName)
            {
                var propertyName = (string)reader.Value;

                if (IsMatchingPropertyName("Major", propertyName))
                {
                    major = ReadIntegerValue(reader);
                }
                else if (IsMatchingPropertyName("Minor", propertyName))
                {
                    minor = ReadIntegerValue(reader);
                }
                else if (IsMatchingPropertyName("Build", propertyName))
                {
                    build = ReadIntegerValue(reader);
                }
                else if (IsMatchingPropertyName("Revision", propertyName))
                {
                    revision = ReadIntegerValue(reader);
                }
                else if (
                    IsMatchingPropertyName("MajorRevision", propertyName) ||
                    IsMatchingPropertyName("MinorRevision", propertyName))
                {
                    // Steps onto the value without using it.
                    reader.ReadAndAssert();
                }
                else
                {
                    throw new JsonSerializationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Unexpected property when parsing version. Property: {0}",
                            reader.Value));
                }

                // Moves past the value to the next property name or to the closing EndObject.
                reader.ReadAndAssert();
            }

            if (!major.HasValue || !minor.HasValue)
            {
                throw new JsonSerializationException("Error parsing version string. Major and Minor values must be specified.");
            }

            // Picks the constructor by which parts are present, for example Major 1, Minor 2,
            // Build -1, Revision 4 gives 1.2, because a negative Build counts as missing and
            // Revision is then dropped.
            return build.HasValue
                ? (revision.HasValue
                    ? new Version(major.Value, minor.Value, build.Value, revision.Value)
                    : new Version(major.Value, minor.Value, build.Value))
                : new Version(major.Value, minor.Value);
        }

        private static bool IsMatchingPropertyName(string expectedName, string actualName)
        {
            // Case-insensitive, so "major", "MAJOR" and "_Major" all match Major.
            return expectedName.Equals(actualName, StringComparison.OrdinalIgnoreCase) ||
                (("_" + expectedName).Equals(actualName, StringComparison.OrdinalIgnoreCase));
        }

        private static int? ReadIntegerValue(JsonReader reader)
        {
            reader.ReadAndAssert();

            if (reader.TokenType != JsonToken.Integer)
            {
                throw BuildUnexpectedTokenOrValueException(reader);
            }

            // Json.NET holds integer token values as long, hence unboxing to long before narrowing
            // to int.
            var value = (long)reader.Value;

            // Negative numbers become null, so -1 reads as an absent component, matching what
            // WriteJsonAsFields emits for unset parts.
            return (value < 0) ? (int?)null : (int)value;
        }
    }
}
