namespace Ice.Api.Serialization
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Reads a JSON array of rows into a table: each row object is read into a new row of the
    /// table's row type (its data members, including SpecifiedProperties and UserDefinedColumns)
    /// and added to the table. A null value leaves the table empty.
    /// </summary>
    internal class IceTableConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(IIceTable).IsAssignableFrom(objectType);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            var table = (IIceTable)existingValue ?? (IIceTable)Activator.CreateInstance(objectType);

            // Positioned on the table's property name (or already on its value).
            if (reader.TokenType == JsonToken.PropertyName)
            {
                reader.ReadAndAssert();
            }

            if (reader.TokenType == JsonToken.Null)
            {
                return table;
            }

            if (reader.TokenType != JsonToken.StartArray)
            {
                throw new JsonSerializationException(
                    $"Unexpected JSON token when reading table {table.TableName}. Expected StartArray, got {reader.TokenType}.");
            }

            // A row hands out a copy of its UD column list, so that list is replaced (through the
            // row's setter) rather than filled in place.
            var creationHandling = serializer.ObjectCreationHandling;
            serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
            try
            {
                reader.ReadAndAssert();
                while (reader.TokenType != JsonToken.EndArray)
                {
                    var row = IceTableHelpers.CreateNewIceRow(table);
                    serializer.Populate(reader, row);
                    table.Add(row);

                    reader.ReadAndAssert();
                }
            }
            finally
            {
                serializer.ObjectCreationHandling = creationHandling;
            }

            return table;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
