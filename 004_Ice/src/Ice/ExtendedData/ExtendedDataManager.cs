using System;
using System.Data;
using System.Linq;
using Ice.Lib;
namespace Ice.ExtendedData
{
    /// <summary>
    /// A class manages all accesses to user defined columns and extended tables
    /// </summary>
    public class ExtendedDataManager
    {
        /// <summary>
        /// An extended properties indicating that a column is a User Defined column
        /// </summary>
        public static readonly string UserDefinedColumnAttribute = "UserDefined";

        /// <summary>
        /// Get an extended table for a given table
        /// returns null if there is not registered extended table for this table
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static ExtendedTable GetExtendedTable(IIceTable table)
        {
            return IceDbHostInfo.DbHost.GetExtendedTable(table.SchemaName, table.DatabaseTableName);
        }

        public static ExtendedTable GetExtendedTable(string schemaName, string tableName)
        {
            return IceDbHostInfo.DbHost.GetExtendedTable(schemaName, tableName);
        }

        public static bool HasExtendedTable(IIceTable table)
        {
            return GetExtendedTable(table) != null;
        }

        /// <summary>
        /// Add extended data columns to a non-extended table.
        /// The columns are taken from the ExtendedTable.
        /// </summary>
        internal static void AddExtendedDataColumns(IIceExtendedTable iceExtendedTable, DataTable destinationTable)
        {
            // Skips columns already on the destination, so calling this again adds no duplicates.
            foreach (ExtendedColumn extendedColum in iceExtendedTable.ExtendedColumns)
            {
                if (!destinationTable.Columns.Contains(extendedColum.ColumnName))
                {
                    Type dataType = extendedColum.ColumnType;
                    // DataColumn cannot hold a Nullable type, so DateTime? becomes DateTime and
                    // nulls are kept through AllowDBNull.
                    if (dataType == typeof(DateTime?))
                    {
                        dataType = typeof(DateTime);
                    }
                    DataColumn dataColumn = new DataColumn(extendedColum.ColumnName, dataType);
                    dataColumn.ExtendedProperties.Add(ExtendedDataManager.UserDefinedColumnAttribute, true);
                    // The revision stamp column is tagged hidden so it can be kept out of view.
                    if (ExtendedTable.SystemColumns.UD_SysRevID.ColumnName.Equals(extendedColum.ColumnName, StringComparison.OrdinalIgnoreCase))
                    {
                        dataColumn.ExtendedProperties.Add("IsHidden", true);
                    }
                    dataColumn.AllowDBNull = true;
                    destinationTable.Columns.Add(dataColumn);
                }
            }
        }
    }
}
