/*
 * Builds a tableset from a JSON object loaded fully into memory. For each table the new tableset
 * holds whose name appears as a property, every row item becomes a new row. Each row is filled
 * from properties matching base column names, then overlaid with extended column values, then
 * added to the table. A non-empty ExtensionTables property is then deserialized with its own pair
 * of extension converters. Property order does not matter, and top-level properties that name no
 * table are ignored.
 */
namespace Ice.Api.Serialization
{
    using System;
    using Ice.Extensions;
    using Ice.ExtendedData;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal class IceTablesetCreator : Json2IceTablesetConverter<IceTableset>
    {
        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);

            var tableset = this.Create(objectType, jsonObject);

            foreach (var table in tableset.Tables)
            {
                var data = jsonObject[table.TableName];

                if (data == null)
                {
                    continue;
                }

                var extendedColumns = table.ExtendedIceColumns();
                var baseColumns = table.Columns;

                foreach (var row in data)
                {
                    var iceRow = IceTableHelpers.CreateNewIceRow(table);

                    foreach (var jsonRow in row)
                    {
                        // Only object properties map to columns; any other child token of a row
                        // item is passed over.
                        if (jsonRow is JProperty != true)
                        {
                            continue;
                        }

                        var value = (JProperty)jsonRow;
                        var columnName = value.Name;

                        if (!baseColumns.Contains(columnName))
                        {
                            // Properties with no base column are dropped here, though an extended
                            // column of that name is still picked up below.
                            continue;
                        }

                        var type = baseColumns[columnName].DataType;

                        // Binary columns arrive as base64 text, for example "AQI=" becomes the two
                        // bytes 1 and 2.
                        if (type == typeof(byte[]))
                        {
                            iceRow[columnName] = Convert.FromBase64String(value.Value.ToString());
                        }
                        else
                        {
                            iceRow[columnName] = jsonRow.ToObject(type);
                        }
                    }

                    // Add specific extended column properties. These overwrite the base columns or add new columns.
                    foreach (var extendedColumn in extendedColumns)
                    {
                        // Looks the property up by name on the row token itself, so a value is set
                        // only when the JSON carries it.
                        if (row[extendedColumn.ColumnName] != null)
                        {
                            iceRow[extendedColumn.ColumnName] = row[extendedColumn.ColumnName].ToObject(extendedColumn.DataType);
                        }
                    }

                    table.Add(iceRow);
                }
            }

            var extensionTableData = jsonObject["ExtensionTables"];

            // An empty array or object has no values and is skipped, as is a missing property.
            if (extensionTableData != null && extensionTableData.HasValues)
            {
                this.DeserializeExtensionTables(extensionTableData, tableset);
            }

            return tableset;
        }

        protected override IceTableset Create(Type objectType, JObject jsonObject)
        {
            return (IceTableset)Activator.CreateInstance(objectType);
        }

        private void DeserializeExtensionTables(JToken extensionTableData, IceTableset tableSet)
        {
            var extTableConv = new ExtensionTableConverter();
            var extRowConv = new ExtensionRowConverter(extTableConv);

            // Works from the token's text with the converters passed directly, leaving the
            // caller's serializer unchanged; the table converter hands its last created table to
            // each row.
            var extTables = JsonConvert.DeserializeObject<System.Collections.Generic.List<ExtensionTableData>>(extensionTableData.ToString(), extRowConv, extTableConv);

            ExtensionTableData.SetExtensionTablesFromExtensionTableData(tableSet, extTables);
        }
    }
}
