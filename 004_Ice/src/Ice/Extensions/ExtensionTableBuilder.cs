using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Ice.Extensions
{
    /// <summary>
    /// Methods for creating and populating extension tables and datarows.
    /// </summary>
    internal class ExtensionTableBuilder
    {
        /// <summary>
        /// Creates an empty datatable in the dataset if one is not already in there.
        /// </summary>
        /// <param name="table">Extension table metadata definition.</param>
        /// <param name="destinationDataset">Dataset into which the result table will be built.</param>
        /// <returns>Dataset defined in extension tables not already in the destination dataset.</returns>
        public static DataTable EnsureExtensionTableCreated(ExtensionTable table, DataSet destinationDataset)
        {
            // The lookup uses the client table name, so an existing table of that name is returned
            // as is, even if its columns differ.
            var tableName = ExtensionTableHelper.GetClientDataTableName(table);

            if (destinationDataset.Tables.Contains(tableName))
            {
                return destinationDataset.Tables[tableName];
            }

            var destinationDataTable = CreateDataTable(table);
            destinationDataset.Tables.Add(destinationDataTable);
            return destinationDataTable;
        }

        /// <summary>
        /// Creates an empty extension table in the tableset if one is not already in there.
        /// </summary>
        /// <param name="table">Extension table metadata definition.</param>
        /// <param name="destinationTableset">Tableset into which the result table will be built.</param>
        /// <returns>Tableset defined in extension tables not already in the destination tableset.</returns>
        public static ExtensionTable EnsureExtensionTableCreated(ExtensionTable table, IceTableset destinationTableset)
        {
            var destinationTable = destinationTableset.ExtensionTables.GetExtensionTable(table.SystemCode, table.TableName);

            if (destinationTable != null)
            {
                return destinationTable;
            }

            destinationTable = CreateExtensionTable(table, destinationTableset);
            return destinationTable;
        }

        /// <summary>
        /// Creates an empty extension table in the tableset if one is not already in there.
        /// </summary>
        /// <param name="table">Extension table metadata definition.</param>
        /// <param name="destinationTableset">Tableset into which the result table will be built.</param>
        /// <returns>Tableset defined in extension tables not already in the destination tableset.</returns>
        public static ExtensionTable EnsureExtensionTableCreated(DataTable table, IceTableset destinationTableset)
        {
            // Existing tables are matched by system code and name, both compared ignoring case.
            ExtensionTableHelper.GetExtensionTableNameFromDataTable(table, out var systemCode, out var tableName);

            var destinationTable = destinationTableset.ExtensionTables.GetExtensionTable(systemCode, tableName);

            if (destinationTable != null)
            {
                return destinationTable;
            }

            // This overload adds the new table itself, while the metadata overloads add it inside
            // CreateExtensionTable.
            destinationTable = CreateExtensionTable(table);
            destinationTableset.ExtensionTables.Add(destinationTable);
            return destinationTable;
        }

        /// <summary>
        /// Creates an empty extension table based on the metadata given.
        /// </summary>
        /// <param name="sourceTable">Extension table metadata definition.</param>
        /// <param name="destinationTableset">Destination tableset into which the table should be added.</param>
        /// <returns>An empty extension table without records.</returns>
        public static ExtensionTable CreateExtensionTable(ExtensionTable sourceTable, IceTableset destinationTableset)
        {
            // Columns and key columns are shared from the source table, not copied.
            var result = new ExtensionTable(destinationTableset);

            result.SetSystemCode(sourceTable.SystemCode);
            result.SetTableName(sourceTable.TableName);
            result.SetSchemaName(sourceTable.SchemaName);
            result.SetDatabaseTableName(sourceTable.DatabaseTableName);
            result.PrimaryKeyColumns.AddRange(sourceTable.PrimaryKeyColumns);

            result.Columns.Clear();
            result.Columns.AddRange(sourceTable.Columns);

            destinationTableset.ExtensionTables.Add(result);

            return result;
        }


        /// <summary>
        /// Creates an extension table based on the DataTable given.
        /// </summary>
        /// <param name="sourceTable">Extension DataTable.</param>
        /// <returns>An empty extension table without records.</returns>
        public static ExtensionTable CreateExtensionTable(DataTable sourceTable)
        {
            ExtensionTableHelper.GetExtensionTableNameFromDataTable(sourceTable, out var systemCode,
                out var tableName);

            // Each column's key flag comes from the source DataTable's primary key, matched by
            // exact name.
            return CreateExtensionTableFromClientData(systemCode, tableName, sourceTable.Columns.Cast<DataColumn>().Select(column => IceColumn.CreateExtensionColumn(column.ColumnName, column, sourceTable.PrimaryKey.Any(pk => pk.ColumnName == column.ColumnName))),
                sourceTable.PrimaryKey.Select(pk => pk.ColumnName));
        }

        /// <summary>
        /// Creates an empty extension table based on the client metadata given.
        /// </summary>
        /// <param name="systemCode">System name of table.</param>
        /// <param name="tableName">Name of table.</param>
        /// <param name="columns">Columns.</param>
        /// <param name="pkColumns">Primary key columns.</param>
        /// <returns>An empty extension table without records.</returns>
        internal static ExtensionTable CreateExtensionTableFromClientData(string systemCode, string tableName, IEnumerable<IceColumn> columns, IEnumerable<string> pkColumns)
        {
            var result = new ExtensionTable();

            result.SetSystemCode(systemCode);
            result.SetTableName(tableName);
            // Client data carries no schema or database name, so the system code and table name
            // stand in for them.
            result.SetSchemaName(systemCode);
            result.SetDatabaseTableName(tableName);

            result.Columns.Clear();
            result.Columns.AddRange(columns);

            foreach (var pkCol in pkColumns)
            {
                var pkColumn = result.Columns.FirstOrDefault(col =>
                    col.ColumnName.Equals(pkCol, StringComparison.OrdinalIgnoreCase));

                if (pkColumn != null)
                {
                    result.PrimaryKeyColumns.Add(pkColumn);
                }
            }

            // RowMod is added last when missing; AddPeerDataColumns skips the final column on the
            // assumption that it is RowMod.
            if (!result.Columns.Contains("RowMod"))
            {
                result.Columns.Add(IceColumn.CreateExtensionColumn("RowMod", typeof(string)));
            }

            return result;
        }

        /// <summary>
        /// Creates an empty extension table based on the metadata given.
        /// </summary>
        /// <param name="tableMetadata">Extension table metadata definition.</param>
        /// <param name="destinationTableset">Destination tableset into which the table should be added.</param>
        /// <returns>An empty extension table without records.</returns>
        public static ExtensionTable CreateExtensionTable(ExtensionMetadata tableMetadata, IceTableset destinationTableset)
        {
            var result = new ExtensionTable(destinationTableset);

            result.TableType = tableMetadata.TableType;
            result.SetSystemCode(tableMetadata.SystemCode);
            result.SetTableName(tableMetadata.DataTableID);
            result.SetSchemaName(tableMetadata.SchemaName);
            result.SetDatabaseTableName(tableMetadata.DBTableName);
            result.PrimaryKeyColumns.AddRange(tableMetadata.PrimaryKeyColumns);

            result.Columns.Clear();
            result.Columns.AddRange(tableMetadata.Columns);
            // System columns are added after the metadata columns so they follow them in column
            // order.
            ExtensionTableHelper.EnsureSystemColumnsCreated(result);

            if (tableMetadata.HasPeerTable)
            {
                result.PeerTableSystemCode = tableMetadata.PeerSystemCode;
                result.PeerTableName = tableMetadata.PeerTableName;
            }

            destinationTableset.ExtensionTables.Add(result);
            return result;
        }

        /// <summary>
        /// Creates an empty DataTable based on an extension table.
        /// </summary>
        /// <param name="table">Extension table.</param>
        /// <returns>An empty DataTable without records.</returns>
        public static DataTable CreateDataTable(ExtensionTable table)
        {
            var dataTable = ExtensionTableHelper.CreateClientDataTable(table.SystemCode, table.TableName);

            foreach (var col in table.Columns)
            {
                dataTable.Columns.Add(col.ColumnName, DatasetAdapter.GetUnderlyingType(col.DataType));
            }

            // Key columns are located by name in the new DataTable; they must be among the table's
            // columns.
            dataTable.PrimaryKey = table.PrimaryKeyColumns.Select(col => dataTable.Columns[col.ColumnName]).ToArray();

            return dataTable;
        }

        /// <summary>
        /// Builds peer datacolumns into the client datatable.
        /// </summary>
        /// <param name="xTables">Extension tables.</param>
        /// <param name="destinationTable">Destination datatable.</param>
        internal static void AddPeerDataColumns(IEnumerable<ExtensionTable> xTables, DataTable destinationTable)
        {
            foreach (var xTable in xTables)
            {
                // The last column is skipped, so this relies on RowMod being the final column;
                // with three columns only indexes 0 and 1 are visited.
                for (var cNum = 0; cNum < xTable.Columns.Count - 1; cNum++) //RowMod cannot be in peer table
                {
                    var col = xTable.Columns[cNum];

                    // Key columns are not duplicated; the client table's own column of that name
                    // is tagged with its index in the extension table, if it exists.
                    if (xTable.PrimaryKeyColumns.Contains(col.ColumnName))
                    {
                        //Need to mark pk attributes, but not create a data column.
                        var peerDataColumn = destinationTable.Columns[col.ColumnName];
                        if (peerDataColumn != null)
                        {
                            peerDataColumn.ExtendedProperties[
                                ExtensionTableHelper.PrimaryKeyIndexPeerAttribute(xTable.SystemCode,
                                    xTable.TableName)] = cNum;
                        }
                        continue;
                    }

                    // Other columns get a name qualified by the extension table, so several peer
                    // tables can add columns to one client table without clashing.
                    var columnName = ExtensionTableHelper.GetClientPeerTableColumnName(xTable, col.ColumnName);
                    
                    // Existing columns are left untouched, so calling this again adds nothing new.
                    if (!destinationTable.Columns.Contains(columnName))
                    {
                        var peerDataColumn = new DataColumn(
                            columnName,
                            DatasetAdapter.GetUnderlyingType(col.DataType));

                        ExtensionTableHelper.CreatePeerColumnAttributes(peerDataColumn, cNum, xTable.SystemCode,
                            xTable.TableName);

                        if (col.ColumnName.Equals("SysRevID"))
                        {
                            peerDataColumn.ExtendedProperties.Add("IsHidden", true);
                        }

                        // Peer values may be missing for a client row, so the column must accept
                        // nulls.
                        peerDataColumn.AllowDBNull = true;
                        destinationTable.Columns.Add(peerDataColumn);
                    }
                }
            }
        }
    }
}
