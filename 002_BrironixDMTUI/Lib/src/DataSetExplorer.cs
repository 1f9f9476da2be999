using System;
using System.Collections.Generic;
using System.Data;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// The data layout of an import: one row per field it takes, with Name (fields of the main
    /// table by their own name, the others as "Table#Field"), Description, Type, Format and
    /// Selected (set for the required fields).
    /// </summary>
    public class DataSetExplorer
    {
        public DataSetExplorer(IImport import)
        {
            this.RequiredColumns = import.RequiredColumns();
            this.DataTable = new DataTable(import.ImportType());
            this.DataTable.Columns.Add("Selected", typeof(bool));
            this.DataTable.Columns.Add("Name", typeof(string));
            this.DataTable.Columns.Add("Description", typeof(string));
            this.DataTable.Columns.Add("Type", typeof(string));
            this.DataTable.Columns.Add("Format", typeof(string));

            DataSet dataSet = import.GetDataSet();
            string[] tables = import.GetDefaultTable().Split(',');
            for (int t = 0; t < tables.Length; t++)
            {
                DataTable table = dataSet.Tables[tables[t].Trim()];
                if (table == null)
                {
                    continue;
                }

                foreach (DataColumn column in table.Columns)
                {
                    string name = t == 0 ? column.ColumnName : table.TableName + "#" + column.ColumnName;
                    string description = column.Caption == column.ColumnName ? string.Empty : column.Caption;
                    object format = column.ExtendedProperties["Format"];

                    this.DataTable.Rows.Add(this.RequiredColumns.Contains(name), name, description, column.DataType.Name, format == null ? string.Empty : format.ToString());
                }
            }
        }

        public DataTable DataTable { get; private set; }

        public List<string> RequiredColumns { get; private set; }
    }
}
