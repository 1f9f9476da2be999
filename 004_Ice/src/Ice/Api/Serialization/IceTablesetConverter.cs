/*
 * Reads a JSON object into a tableset, one property at a time. The ExtensionTables property is
 * deserialized as a list of extension table data. The extension converters are added to the
 * serializer only for that call. Every other property is streamed into the tableset table of that
 * name, or skipped when no such table exists. Writing is not supported.
 */
namespace Ice.Api.Serialization
{
    using System;
    using Ice.Extensions;
    using Newtonsoft.Json;

    /// <summary>
    /// Converter for deserializing tablesets from JSON
    /// </summary>
    internal class IceTablesetConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(IceTableset).IsAssignableFrom(objectType);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // CanConvert limits objectType to IceTableset or a subclass, and the type must have a
            // parameterless constructor for this to succeed.
            var tableset = (IceTableset)Activator.CreateInstance(objectType);

            var iceTableConverter = new IceTableConverter();

            // Moves from StartObject to the first property name, or to EndObject for an empty
            // object, which ends the loop at once.
            reader.ReadAndAssert();

            while (reader.TokenType == JsonToken.PropertyName)
            {
                var tableName = (string)reader.Value;

                if (string.Equals("ExtensionTables", tableName, StringComparison.Ordinal))
                {
                    ReadExtensionTables(reader, tableset, serializer);
                }
                else
                {
                    ReadNormalTables(reader, tableset, tableName, iceTableConverter, serializer);
                }

                // Skip and Deserialize stop on the last token of the value, so one more read lands
                // on the next property name or on the closing EndObject.
                reader.ReadAndAssert();
            }

            return tableset;
        }

        private static void ReadExtensionTables(JsonReader reader, IceTableset tableset, JsonSerializer serializer)
        {
            // Steps from the property name onto its value, which has to be an array of extension
            // table entries.
            reader.ReadAndAssert();

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw new JsonSerializationException(
                    $"Unexpected JSON token when reading extension table. Expected StartArray, got {reader.TokenType}.");
            }

            var extTableConv = new ExtensionTableConverter();
            var extRowConv = new ExtensionRowConverter(extTableConv);

            // These converters are added to the caller's serializer only for this call and removed
            // in finally, so they never stay behind for later reads, even when deserialization
            // throws.
            serializer.Converters.Add(extTableConv);
            serializer.Converters.Add(extRowConv);

            var extensionTableData = (System.Collections.Generic.List<ExtensionTableData>)null;
            try
            {
                extensionTableData = serializer.Deserialize<System.Collections.Generic.List<ExtensionTableData>>(reader);
            }
            finally
            {
                serializer.Converters.Remove(extTableConv);
                serializer.Converters.Remove(extRowConv);
            }

            // A JSON null in place of the array deserializes to null, in which case nothing is set
            // on the tableset.
            if (extensionTableData != null)
            {
                ExtensionTableData.SetExtensionTablesFromExtensionTableData(tableset, extensionTableData);
            }
        }

        private static void ReadNormalTables(
            JsonReader reader,
            IceTableset tableset,
            string tableName,
            IceTableConverter tableConverter,
            JsonSerializer serializer)
        {
            var table = tableset.GetTable(tableName);

            // An unknown table name is not an error; its whole value is skipped so the reader
            // stays in step.
            if (table == null)
            {
                reader.Skip();

                return;
            }

            tableConverter.ReadJson(reader, table.GetType(), table, serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
