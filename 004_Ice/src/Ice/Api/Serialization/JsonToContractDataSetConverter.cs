/*
 * Serializes typed DataSet subclasses through a matching tableset type found by naming convention
 * in the same assembly. Reading deserializes the tableset and copies it into a new dataset.
 * Writing copies the dataset into a new tableset and serializes that. A DataSet type with no
 * matching tableset is not claimed.
 */
namespace Ice.Api.Serialization
{
    using System;
    using System.Data;
    using Newtonsoft.Json;

    internal class JsonToContractDataSetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return GetTableSetTypeToDeserialize(objectType) != null;
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            var tableSetType = GetTableSetTypeToDeserialize(objectType);
            // Goes back through the serializer, so whatever converter it holds for the tableset
            // type does the parsing.
            var tableSet = (IceTableset)serializer.Deserialize(reader, tableSetType);
            var result = (DataSet)Activator.CreateInstance(objectType);

            DatasetAdapter.Copy(tableSet, result);

            return result;
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            var sourceTableSet = Activator.CreateInstance(GetTableSetTypeToDeserialize(value.GetType()));

            DatasetAdapter.Copy((DataSet)value, (IceTableset)sourceTableSet, false);

            serializer.Serialize(writer, sourceTableSet);
        }

        internal static Type GetTableSetTypeToDeserialize(Type objectType)
        {
            if (!IsContractDataSet(objectType))
            {
                return null;
            }

            var tableSetTypeName = GetTableSetTypeName(objectType);

            // Passing false makes a missing type return null instead of throwing, which makes
            // CanConvert decline.
            return objectType.Assembly.GetType(tableSetTypeName, false);
        }

        private static bool IsContractDataSet(Type objectType)
        {
            // Determine if type is likely a typed contract dataset.
            return objectType.Name.EndsWith("DataSet") && objectType != typeof(DataSet) && typeof(DataSet).IsAssignableFrom(objectType);
        }

        private static string GetTableSetTypeName(Type objectType)
        {
            var rootNamespace = objectType.Namespace.Split(Type.Delimiter)[0];
            var unsuffixedName = objectType.Name;
            // Drops the seven-character "DataSet" suffix that IsContractDataSet requires; for
            // example Foo.Bar.OrderDataSet maps to Foo.Tablesets.OrderTableset.
            var rootName = unsuffixedName.Substring(0, unsuffixedName.Length - 7);

            return rootNamespace + ".Tablesets." + rootName + "Tableset";
        }
    }
}
