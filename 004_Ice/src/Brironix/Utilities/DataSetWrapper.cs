/*
 * Converts between DataSet or DataTable objects and plain lists and dictionaries. Outward, each
 * table becomes a list of rows, each row being either a list of cell values in column order or a
 * map from column name to value, and tables are keyed by TableName. Inward, ToDataSet builds one
 * table per dictionary entry through ToDataTable.
 */
using System.Data;
using static System.Activator;
using System.Collections.Generic;
using System.Linq;

namespace Brironix.Utilities
{
    public static class DataSetWrapper
    {
        public static Dictionary<string, IEnumerable<IEnumerable<object>>> ConvertDataSetNoColumnNames(DataSet input)
        {
            Dictionary<string, IEnumerable<IEnumerable<object>>> output = new Dictionary<string, IEnumerable<IEnumerable<object>>>();
            // DataSet.Tables holds DataTable objects, so the as cast yields the table.
            // Dictionary.Add would throw if two tables had the same TableName.
            foreach (var table in input.Tables)
            {
                var dataTable = (table as DataTable);
                output.Add(dataTable.TableName, ConvertDataTableNoColumnNames(dataTable));
            }
            return output;
        }

        public static List<List<object>> ConvertDataTableNoColumnNames(DataTable table)
        {
            var output = new List<List<object>>(table.Rows.Count);
            foreach (var row in table.Rows)
            {
                // ItemArray copies the cell values in column order. Empty database cells come
                // through as DBNull.Value, not null.
                var rowData = (row as DataRow).ItemArray;
                output.Add(rowData.ToList());
            }
            return output;
        }

        public static Dictionary<string, IEnumerable<Dictionary<string, object>>> ConvertDataSet(
            DataSet input)
        {
            Dictionary<string, IEnumerable<Dictionary<string, object>>> output = 
                new Dictionary<string, IEnumerable<Dictionary<string, object>>>();
            foreach (var table in input.Tables)
            {
                var dataTable = (table as DataTable);
                output.Add(dataTable.TableName, ConvertDataTable(dataTable));
            }
            return output;
        }

        public static List<Dictionary<string, object>> ConvertDataTable(DataTable table)
        {
            var output = new List<Dictionary<string, object>>(table.Rows.Count);
            DataColumnCollection columns = table.Columns;
            foreach (var row in table.Rows)
            {
                var rowData = new Dictionary<string, object>(table.Rows.Count);
                var r = (row as DataRow).ItemArray;
                for (int i = 0; i < r.Length; i++)
                {
                    // ItemArray indices line up with the column collection, so index i names cell
                    // i. For example, columns Id and Name with row [7, "a"] give {Id: 7, Name:
                    // "a"}.
                    rowData.Add(columns[i].ColumnName, r[i]);
                }
                output.Add(rowData);
            }
            return output;
        }

        public static DType ToDataSet<DType, TType>(Dictionary<string, List<Dictionary<string, object>>> input)
            where DType : DataSet, new()
            where TType : DataTable, new()
        {
            var retVal = CreateInstance<DType>();
            foreach (var name in input.Keys)
            {
                retVal.Tables.Add(ToDataTable<TType>(name, input[name]));
            }
            return retVal;
        }

        public static TType ToDataTable<TType>(string tableName, List<Dictionary<string, object>> table)
            where TType : DataTable, new()
        {
            var retVal = CreateInstance<TType>();
            retVal.TableName = tableName;
            // Columns are created only when TType is exactly DataTable; they are all typed string
            // and named after the first row's keys. For a derived table type no columns are added
            // here, so the rows can only fill columns that type already defines.
            if (typeof(TType) == typeof(DataTable) && table.Count > 0)
            {
                //add the columns if it's a real table
                foreach (var key in table[0].Keys)
                {
                    retVal.Columns.Add(key, typeof(string));
                }
            }

            //add the rows
            foreach (var row in table)
            {
                var dataRow = retVal.NewRow();
                foreach (var key in row.Keys)
                {
                    // Setting a column the table lacks throws, so every row's keys must be among
                    // the table's columns, which for a plain DataTable means the first row's keys.
                    dataRow[key] = row[key];
                }
                retVal.Rows.Add(dataRow);
            }
            return retVal;
        }
    }
}
