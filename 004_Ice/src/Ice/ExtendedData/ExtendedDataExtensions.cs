/*
 * Extension methods that find the user-defined extended table paired with a row or table, list its
 * columns, move extended values between rows and name/value arrays, and serialize the extended
 * column list. Lookups go through ExtendedDataManager.GetExtendedTable, keyed by schema and
 * database table name, and each row or table kind resolves that pair in its own way. A null lookup
 * means there is no extended table, and most methods turn that into an empty collection or false.
 * On DataRows, extended columns are recognised by the UserDefined extended property, and the
 * serialize and deserialize methods must read and write the same order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Brironix.Data;
using Ice;
using Ice.Extensions;
using Ice.Lib;
using Ice.Utility;

namespace Ice.ExtendedData
{
    public static class ExtendedDataExtensions
    {
        /// <summary>
        /// Only ILinqRow and IceRow are resolved; any other IRow gets an empty collection.
        /// </summary>
        public static IceColumnCollection ExtendedIceColumns(this IRow row)
        {
            if (row == null)
            {
                return new IceColumnCollection();
            }

            ExtendedTable extTable = null;
            // ILinqRow is tested first, so a row implementing both is looked up by Schema and
            // EntitySetName.
            if (row is ILinqRow)
            {
                ILinqRow linqRow = row as ILinqRow;
                extTable = ExtendedDataManager.GetExtendedTable(linqRow.Schema, linqRow.EntitySetName);
            }
            else if (row is IceRow)
            {
                extTable = (row as IceRow).ExtendedTable();
            }
            
            if (extTable == null)
            {
                return new IceColumnCollection();
            }
            // Unlike the table overload below, this returns extTable.IceColumns itself instead of
            // copying it into a new collection.
            return extTable.IceColumns;
        }

        public static IceColumnCollection ExtendedIceColumns(this IIceTable iceTable)
        {
            // A new collection is returned even when there is no extended table, so callers get an
            // empty one rather than null.
            IceColumnCollection iceColumnList = new IceColumnCollection();

            ExtendedTable extTable = ExtendedDataManager.GetExtendedTable(iceTable as IIceTable);
            if (extTable != null)
            {
                iceColumnList.AddRangeWithCheck(extTable.IceColumns);
            }
            return iceColumnList;
        }

        /// <summary>
        /// Retrieve the ExtendedTable for an IceRow.
        /// Returns null if the table does not contain an ExtendedTable
        /// </summary>
        /// <param name="row">The row for which an extended data instance will be retrieved., 
        /// The row needs to have its Table property set to be able to retrieve the extended instance</param>
        /// <returns></returns>
        public static ExtendedTable ExtendedTable(this IceRow row)
        {
            if (row == null)
            {
                return null;
            }

            string tableName = "";
            string schemaName;

            // A row without a Table takes its names from the row itself; an attached row uses its
            // table's database table name and schema.
            if (row.Table == null)
            {
                tableName = row.GetDatabaseTableName();
                schemaName = row.GetSchemaName();
            }
            else
            {
                tableName = row.Table.DatabaseTableName;
                schemaName = row.Table.SchemaName;
            }

            return ExtendedDataManager.GetExtendedTable(schemaName, tableName);
        }

        public static ExtendedTable ExtendedTable(this ILinqRow row)
        {
            if (row == null)
            {
                return null;
            }

            return ExtendedDataManager.GetExtendedTable(row.Schema, row.EntitySetName);
        }

        /// <summary>
        /// Retrieve the ExtendedTable for an IceTable.
        /// Returns null if the table does not contain an ExtendedTable
        /// </summary>
        /// <returns></returns>
        public static ExtendedTable ExtendedTable(this IIceTable table)
        {
            if (table == null)
            {
                return null;
            }
            return ExtendedDataManager.GetExtendedTable(table.SchemaName, table.DatabaseTableName);
        }

        /// <summary>
        /// Checks if an IceTable has an ExtendedTable
        /// </summary>
        /// <returns></returns>
        public static bool HasExtendedTable(this IIceTable table)
        {
            if (table == null)
            {
                return false;
            }
            return ExtendedDataManager.GetExtendedTable(table.SchemaName, table.DatabaseTableName) != null;
        }

        /// <summary>
        /// Checks if a linqRow has an ExtendedTable
        /// </summary>
        /// <returns></returns>
        public static bool HasExtendedTable(this ILinqRow row)
        {
            if (row == null)
            {
                return false;
            }
            return row.ExtendedTable() != null;
        }

        /// <summary>
        /// Checks if an IceRow has an ExtendedTable
        /// </summary>
        /// <returns></returns>
        public static bool HasExtendedTable(this IceRow row)
        {
            if (row == null)
            {
                return false;
            }
            return row.ExtendedTable() != null;
        }

        /// <summary>
        /// Checks if an IceRow has Extended Data
        /// </summary>
        /// <returns></returns>
        public static bool HasExtendedData(this IceRow row)
        {
            // A row with no dynamic values object, or with an empty list, reports no extended
            // data.
            DynamicColumnValues dynamicColumns = row.GetDynamicColumnValues();
            if (dynamicColumns != null)
            {
                return dynamicColumns.ColumnValuesList.Any();
            }

            return false;
        }

        /// <summary>
        /// Retrieves the extended data for an IceRow
        /// </summary>
        /// <param name="row">The row from which the extended data will be retrieved</param>
        /// <returns></returns>
        public static ExtendedDataValue[] GetExtendedData(this IceRow row)
        {
            DynamicColumnValues dynamicColumns = row.GetDynamicColumnValues();

            if (dynamicColumns != null)
            {
                // Each Key/Value pair becomes ColumnName/Value, in the order of ColumnValuesList.
                return dynamicColumns.ColumnValuesList.Select(v => new ExtendedDataValue(v.Key, v.Value)).ToArray();
            }

            // Returns an empty array rather than null, so callers can loop without checking.
            return new ExtendedDataValue[] { };
        }

        /// <summary>
        /// Sets extended data on the row.
        /// </summary>
        /// <param name="row">The row for which extended data will be set</param>
        /// <param name="cols">A list of extended data values</param>
        public static void SetExtendedData(this IceRow row, ExtendedDataValue[] cols)
        {
            foreach (ExtendedDataValue col in cols)
            {
                // DBNull.Value is turned into null before it is written through the row's name
                // indexer, which undoes the DBNull that the DataRow overload can produce.
                row[col.ColumnName] = col.Value == DBNull.Value ? null : col.Value;
            }
        }

        /// <summary>
        /// Retrieves the extended data for a DataRow
        /// </summary>
        /// <param name="row">The row for which the extended data will be retrieved</param>
        public static ExtendedDataValue[] GetExtendedData(this DataRow row)
        {
            // Passing null makes the overload below find the flagged columns from the row's own
            // table.
            return row.GetExtendedData(null);
        }

        /// <summary>
        /// Retrieves the extended data for a DataRow
        /// </summary>
        /// <param name="row">The row for which the extended data will be retrieved</param>
        /// <param name="extendedColumns">The list of extended columns from the schema</param>
        internal static ExtendedDataValue[] GetExtendedData(this DataRow row, IEnumerable<DataColumn> extendedColumns)
        {
            if (row == null)
            {
                return new ExtendedDataValue[] { };
            }

            if (extendedColumns == null)
            {
                if (row.Table == null)
                {
                    return new ExtendedDataValue[] { };
                }

                // Columns are picked by the UserDefined property that AddExtendedDataColumns sets;
                // a row without a Table yields an empty array above.
                extendedColumns = row.Table.Columns.Cast<DataColumn>().Where(dc => dc.ExtendedProperties.ContainsKey(ExtendedDataManager.UserDefinedColumnAttribute));
            }

            List<ExtendedDataValue> extendedDataValues = new List<ExtendedDataValue>();

            foreach (DataColumn col in extendedColumns)
            {
                // Values are read by ordinal and can be DBNull.Value.
                extendedDataValues.Add(new ExtendedDataValue(col.ColumnName, row[col.Ordinal]));
            }

            return extendedDataValues.ToArray();
        }

        public static IEnumerable<DataColumn> ExtendedDataColumns(this IIceExtendedTable iceExtTable, DataTable table)
        {
            ExtendedColumn[] extendedColumns = iceExtTable.ExtendedColumns;

            // A column counts as extended if it carries the UserDefined flag or matches an
            // ExtendedColumns name ignoring case, e.g. "abc" and "ABC"; the query is deferred and
            // reflects the table's columns at enumeration time.
            var extDataColumns = from c in table.Columns.Cast<DataColumn>()
                where
                    c.ExtendedProperties.ContainsKey(ExtendedDataManager.UserDefinedColumnAttribute) ||
                    (extendedColumns != null &&
                     (from c1 in extendedColumns
                      where String.Equals(c1.ColumnName, c.ColumnName, StringComparison.OrdinalIgnoreCase)
                      select c1).Any())
                select c;
            return extDataColumns;
        }

        internal static int SerializeExtendedTableColumns(this IIceTable iceTable, Stream stm)
        {
            IIceExtendedTable iceExtendedTable = iceTable as IIceExtendedTable;

            int count = 0;

            // A table that is not extended still writes a count of 0, so the reader always finds
            // an Int32 first.
            if (iceExtendedTable == null)
            {

                Ice.Utility.Serializer.Serialize(count, stm);
                return 0;
            }

            count = iceExtendedTable.ExtendedColumns.Length;

            Ice.Utility.Serializer.Serialize(count, stm);
            foreach (ExtendedColumn extCol in iceExtendedTable.ExtendedColumns)
            {
                Ice.Utility.Serializer.Serialize(extCol.ColumnName, stm);
                // Each column writes its name, then its type's full name;
                // DeserializeExtendedTableColumns reads them in the same order and resolves the
                // name with Type.GetType.
                Ice.Utility.Serializer.Serialize(extCol.ColumnType.FullName, stm);
            }

            return count;
        }

        internal static ExtendedColumn[] DeserializeExtendedTableColumns(this IIceTable iceTable, Stream stm)
        {
            IIceExtendedTable iceExtendedTable = iceTable as IIceExtendedTable;

            int count = Ice.Utility.Serializer.DeserializeInt32(stm);

            // The count is always read first; when the table is not extended, an empty array is
            // returned and any name/type pairs after the count are left unread.
            if (iceExtendedTable == null || count == 0)
            {
                return new ExtendedColumn[] { };
            }

            ExtendedColumn[] extendedColumns = new ExtendedColumn[count];

            for (int i = 0; i < count; i++)
            {
                string colName = Ice.Utility.Serializer.DeserializeString(stm);
                Type colType = Type.GetType(Ice.Utility.Serializer.DeserializeString(stm));
                extendedColumns[i] = new ExtendedColumn(colName, colType);
            }
            // The table's ExtendedColumns are replaced with the list just read.
            iceExtendedTable.ExtendedColumns = extendedColumns;
            return extendedColumns;
        }

        public static Ice.DynamicColumnValues DynamicColumnValues(this IDynamicColumnValues row)
        {
            return Ice.DynamicColumnValues.EnsureRowHasDynamicColumnValues(row);
        }

        public static bool IsSpecifiedExtended(this IDynamicColumnValues row, string columnName)
        {
            return row.DynamicColumnValues().IsSpecified(columnName);
        }

        public static IceColumnCollection GetIceColumnsWithExtended(this IIceTable iceTable)
        {
            if (iceTable == null)
            {
                return new IceColumnCollection();
            }

            // An ExtensionTable supplies its own Columns; other tables derive their columns from
            // the row type.
            IceColumnCollection iceColumnList = iceTable is ExtensionTable
                ? (iceTable as ExtensionTable).Columns
                : IceColumnCollection.GetColumns(iceTable.GetRowType());

            // Extended columns are added only in a server process, so other processes get the base
            // columns alone.
            if (IceDbHostInfo.DbHost.IsServerProcess)
            {
                ExtendedTable extTable = ExtendedDataManager.GetExtendedTable(iceTable);
                if (extTable?.IceColumns != null)
                {
                    iceColumnList.AddRangeWithCheck(extTable.IceColumns);
                }
            }
            return iceColumnList;
        }

        public static bool ExtendedRevisionEqual(this IRow tempRow, ILinqRow databaseRow)
        {
            // With no extended table there is no revision to compare, so the rows count as equal.
            if (databaseRow.HasExtendedTable)
            {
                object tempRevIDObj = tempRow[Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.ColumnName];
                // A missing or non-byte temporary revision also counts as equal.
                if (tempRevIDObj == null || !(tempRevIDObj is Byte[]))
                {
                    return true;
                }

                byte[] tempRevID = (byte[])tempRevIDObj;
                //Revision ID is all 0's, so the user has not saved any UD data since creation.
                if (tempRevID.All(B => B == 0))
                {
                    return true;
                }

                byte[] databaseRevID = databaseRow[Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.ColumnName] as byte[];
                // A database row with no byte array revision counts as equal.
                if (databaseRevID == null)
                {
                    return true;
                }

                // Comparison is byte by byte and lengths must match: {1,2} and {1,3} differ, and
                // {1,2} and {1,2,0} differ too.
                return tempRevID.SequenceEqual(databaseRevID);
            }
            return true;
        }

        public static byte[] GetUDSysRevID(this IRow tempRow)
        {
            if (tempRow != null && tempRow[Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.ColumnName] != null && tempRow[Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.ColumnName] is byte[])
            {
                return (byte[])tempRow[Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.ColumnName];
            }
            // A null row or missing or non-byte value gives a new 8-byte array instead of null.
            return new byte[8];
        }
    }
}
