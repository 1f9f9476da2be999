namespace Ice.Api.Serialization
{
    using System;
    using System.Data;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// DataSet converter that, when full synchronization is on, writes the XML schema as a
    /// "$schema" property ahead of the tables and reads it back.
    /// </summary>
    internal class UntypedDataSetConverter : DataSetConverter
    {
        private const string SchemaPropertyName = "$schema";

        private readonly Func<bool> determineFullSynchronize;

        public UntypedDataSetConverter(Func<bool> determineFullSynchronize)
        {
            this.determineFullSynchronize = determineFullSynchronize;
        }

        public override bool CanConvert(Type valueType)
        {
            // The delegate is evaluated on every check, so the setting can change between calls.
            return valueType == typeof(DataSet) && this.determineFullSynchronize();
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null || !this.determineFullSynchronize())
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }

            // Fills a supplied dataset in place, and otherwise starts a new one.
            var dataSet = existingValue as DataSet ?? new DataSet();
            var tableConverter = new DataTableConverter();

            while (true)
            {
                // The first read steps past StartObject, and the loop ends on EndObject.
                reader.ReadAndAssert();

                if (reader.TokenType != JsonToken.PropertyName)
                {
                    break;
                }

                var propertyName = (string)reader.Value;

                // WriteJson puts the schema first, so tables it defines already exist when their
                // rows are read and are filled rather than created.
                if (propertyName == SchemaPropertyName)
                {
                    reader.ReadAndAssert();

                    if (reader.TokenType != JsonToken.String)
                    {
                        throw new JsonSerializationException(
                            $"Unexpected JSON token when reading DataSet schema. Expected String, got {reader.TokenType}.");
                    }

                    var schema = (string)reader.Value;

                    ReadXmlSchema(dataSet, schema);
                }
                else
                {
                    var dataTable = dataSet.Tables[propertyName];
                    // A table not defined by the schema is created from its row data and is added
                    // after it has been read.
                    var addTable = dataTable == null;

                    dataTable = (DataTable)tableConverter.ReadJson(reader, typeof(DataTable), dataTable, serializer);
                    if (addTable)
                    {
                        dataSet.Tables.Add(dataTable);
                    }
                }
            }

            return dataSet;
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            if (value == null || !this.determineFullSynchronize())
            {
                base.WriteJson(writer, value, serializer);

                return;
            }

            var dataSet = (DataSet)value;
            // With a default contract resolver, table names follow its naming rules, for example
            // camel case.
            var resolver = serializer.ContractResolver as DefaultContractResolver;
            var tableConverter = new DataTableConverter();

            writer.WriteStartObject();

            writer.WritePropertyName(SchemaPropertyName);
            writer.WriteValue(dataSet.GetXmlSchema());

            foreach (DataTable table in dataSet.Tables)
            {
                writer.WritePropertyName(resolver != null ? resolver.GetResolvedPropertyName(table.TableName) : table.TableName);

                tableConverter.WriteJson(writer, table, serializer);
            }

            writer.WriteEndObject();
        }

        private static bool DetermineIfSchemaGuidIsNetFramework()
        {
            // Interestingly DataSet schema is always using the value from mscorlib to reference the Guid DataType even in .NET Core
            // so in a verbose DataSet schema the following is set:
            // msdata:DataType="System.Guid, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
            // When deserializing this value in .NET Framework everything is fine, however in .NET Core it will fail to deserialize as there's not mscorlib in .NET Core, so it will be replaced by System.Private.CoreLib
            // This will result in the error "Cannot find the type 'System.Guid, System.Private.CoreLib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e', and the global name space has not been imported or a reference has not been included."
            // Likewise, serializing .NET core first out will result in schema that fails to deserialize in .NET Framework, this is corrected by the Fix methods below.
            return typeof(Guid).Assembly.GetName().Name == "mscorlib";
        }

        private static void ReadXmlSchema(DataSet dataSet, string schema)
        {
            schema = FixDataSetXmlSchema(schema);

            dataSet.ReadXmlSchema(new StringReader(schema));
        }

        internal static string FixDataSetXmlSchema(string schema)
        {
            // On .NET Core, Framework-style Guid type references are rewritten to
            // System.Private.CoreLib, and on .NET Framework the reverse, so a schema written by
            // either runtime loads on the current one.
            if (!useNetFrameworkGuidForSchema)
            {
                return schema.Replace("msdata:DataType=\"System.Guid, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\"",
                                    "msdata:DataType=\"System.Guid, System.Private.CoreLib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e\"");
            }

            return schema.Replace("msdata:DataType=\"System.Guid, System.Private.CoreLib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e\"",
                                    "msdata:DataType=\"System.Guid, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\"");
        }

        /// <summary>
        /// Fixed once per process from the running runtime.
        /// </summary>
        private static readonly bool useNetFrameworkGuidForSchema = DetermineIfSchemaGuidIsNetFramework();
    }
}
