/*
 * Creates extension tables and rows during JSON deserialization so that rows get their table: the
 * table converter keeps the last table it created, the row converter passes that table to each new
 * row, and so both must share one table converter instance.
 */
namespace Ice.Api.Serialization
{
    using System;
    using Ice.Extensions;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal class ExtensionTableConverter : CustomCreationConverter<ExtensionTable>
    {
        public ExtensionTable Table { get; private set; }

        public override ExtensionTable Create(Type objectType)
        {
            this.Table = new ExtensionTable();

            return this.Table;
        }
    }

    internal class ExtensionRowConverter : CustomCreationConverter<ExtensionRow>
    {
        private readonly ExtensionTableConverter tableConv;

        public ExtensionRowConverter(ExtensionTableConverter tableConv)
        {
            this.tableConv = tableConv;
        }

        public override ExtensionRow Create(Type objectType)
        {
            if (this.tableConv.Table == null)
            {
                return new ExtensionRow();
            }

            return new ExtensionRow(this.tableConv.Table);
        }
    }
}
