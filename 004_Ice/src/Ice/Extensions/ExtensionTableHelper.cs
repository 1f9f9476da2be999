using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Brironix.ServiceModel.Resources;
using Ice.Common;
using Ice.Extensions;
using Ice.Tableset;

namespace Ice.Extensions
{
    /// <summary>
    /// Contains helper/extension methods for common extension table operations used by the client API.
    /// </summary>
    public static class ExtensionTableHelper
    {
        /// <summary>
        /// The text value defined for the Ice.Extensions.ExtensionTable.TableType property of a table that is a database table.
        /// </summary>
        public static readonly string DatabaseTableType = "XT";

        /// <summary>
        /// The text value defined for the Ice.Extensions.ExtensionTable.TableType property of a table that is a temp (in-memory table).
        /// </summary>
        public static readonly string TempTableType = "TT";


        public static readonly string ExtensionTableAttributeName = "ExtensionTable";

        public static readonly string ExtensionTableSystemCodeAttributeName = "ExtensionTableSystemCode";


        /// <summary>
        /// Extended property name for an object when it is used as a data column within a data 
        /// table that represents a peer table column
        /// </summary>
        public static readonly string PeerTableNameColumnAttribute = "PeerTableName";
        /// <summary>
        /// Extended property name for an object when it is used as a data column within a data 
        /// table that represents a peer table column
        /// </summary>
        public static readonly string PeerSystemCodeColumnAttribute = "PeerSystemCode";
        /// <summary>
        /// Extended property name for an object when it is used as a data column within a data 
        /// table that represents a peer table column
        /// </summary>
        public static readonly string PeerColumnIndexAttribute = "PeerColumnIndex";

        /// <summary>
        /// Determines if the extension table is a temp/in-memory table (by default, eg created via client data).
        /// </summary>
        public static bool IsTempTable(this ExtensionTable extensionTable)
        {
            // Comparison ignores case, so a TableType of "tt" also counts as a temp table. Any
            // other type, including the database type "XT", counts as not temp.
            return extensionTable.TableType.Equals(TempTableType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates a new row, automatically adds it to the extension table, and then returns the new row.
        /// </summary>
        public static ExtensionRow AddNewRow(this ExtensionTable extensionTable)
        {
            // The row is created by this table's own NewRow, so the cast holds only if the table
            // hands out ExtensionRow instances. It is added before being returned, so callers
            // always get a row that already belongs to the table.
            ExtensionRow newRow = (ExtensionRow)extensionTable.NewRow();
            extensionTable.Add(newRow);
            return newRow;
        }

        internal static void EnsureSystemColumnsCreated(this ExtensionTable extensionTable)
        {
            // Temp tables never receive SysRowID. Later code reads CurrentRow["SysRowID"], so the
            // peer-row state logic depends on how this column was set up. Each Contains check
            // keeps a repeated call from adding a duplicate column.
            if (!extensionTable.IsTempTable() && !extensionTable.Columns.Contains("SysRowID"))
            {
                extensionTable.Columns.Add(IceColumn.CreateExtensionColumn("SysRowID", typeof(Guid)));
            }
            if (!extensionTable.Columns.Contains("RowMod"))
            {
                extensionTable.Columns.Add(IceColumn.CreateExtensionColumn("RowMod", typeof(string)));
            }
        }

        /// <summary>
        /// The the table from an IceTableset with the specified system code and table name or method.
        /// </summary>
        /// <remarks>
        /// If the IceTableset contains extension tables and no match if found in base table, then an
        /// extension table is searched for a match using the specified paramters.
        /// </remarks>
        /// <param name="ts">The tableset to search for the table.</param>
        /// <param name="systemCode">The system code of the table. For all base tables, the system code should be "".</param>
        /// <param name="tableName">The table name (if it is a method, then this should be the method name).</param>
        /// <returns></returns>
        public static IIceTable GetTable(this IceTableset ts, string systemCode, string tableName)
        {
            // if we have extension table, then attempt to find the table in extension tables
            IIceTable table = null;
            if (ts.ContainsExtensionTables)
            {
                // Extension tables are searched first. If an extension table and a base table
                // share a name, the extension table wins whenever the system codes match.
                table = ts.ExtensionTables.GetExtensionTable(systemCode, tableName);
            }

            if (table != null)
            {
                return table;
            }

            // look for the base table or method
            table = ts.GetTable(tableName);
            if (table == null)
            {
                return null;
            }

            // validate system code too
            if (!table.SystemCode.Equals(systemCode, StringComparison.OrdinalIgnoreCase))
            {
                // we found a table, but the system code doesn't match, so return not found
                return null;
            }

            return table;

        }

        /// <summary>
        /// Convenience method to get all tables and methods in a tableset (both base tables and methods, and extension tables).
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public static IEnumerable<IIceTable> GetAllTables(this IceTableset ts)
        {
            foreach (IIceTable table in ts.Tables)
            {
                yield return table;
            }

            if (!ts.ContainsExtensionTables)
            {
                yield break;
            }

            foreach (var table in ts.ExtensionTables)
            {
                yield return table;
            }

        }

        /// <summary>
        /// Called by the api client, after the tableset has been built by the Better XML parsing code on the client assembly, 
        /// to validate and make sure the tableset has the correct table metadata information, since this information cannot be determined
        /// based on the shape of the xml data.
        /// </summary>
        /// <remarks>
        /// The API call Erp.Ice.GetTableMetaData returns table metadata for both base tables and extension tables, where base tables have the 
        /// system code blank ("").
        /// </remarks>
        /// <param name="ts">The tableset parsed on the client.</param>
        /// <param name="tableMetadata">The table metadata information, from the Erp.Ice.GetTableMetaData API.</param>
        public static void CheckExtensionTablesFromClient(this IceTableset ts, IList<ExtensionMetadata> tableMetadata)
        {
            // this whole method is about making sure that the table metadata for extension tables is correct,
            // as well as the PK info and santity checks
            // we need to get the correct metadata for both the base table and extension tables only, so first
            // determine what tables we have

            if (!ts.ContainsExtensionTables)
            {
                return;
            }

            // for each of the extension tables, make sure the table type, schema name and database table name is correct based on the 
            // metadata in the table
            foreach (ExtensionTable xTable in ts.ExtensionTables)
            {
                // The match ignores case on both system code and table name. The first matching
                // entry wins, so any later duplicate metadata entries are ignored.
                ExtensionMetadata matchingMetadata = tableMetadata.FirstOrDefault(meta =>
                        meta.SystemCode.Equals(xTable.SystemCode, StringComparison.OrdinalIgnoreCase)
                        && meta.DataTableID.Equals(xTable.TableName, StringComparison.OrdinalIgnoreCase));

                if (matchingMetadata == null)
                {
                    // if we don't find any matching table, then throw an error! something is wrong, cannot determine the extension table information
                    throw new BrironixServerException(Strings.ExtensionTableNotFoundInMetadata(xTable.SystemCode, xTable.TableName));
                }

                // update the metadata of the XML table 
                xTable.TableType = matchingMetadata.TableType;
                xTable.SetSchemaName(matchingMetadata.SchemaName);
                xTable.SetDatabaseTableName(matchingMetadata.DBTableName);

                // Primary keys are rebuilt only from server metadata, and any keys guessed while
                // parsing are discarded. Each key must resolve to an existing column, or the whole
                // check throws.
                xTable.PrimaryKeyColumns.Clear();
                foreach (IceColumn pkCol in matchingMetadata.PrimaryKeyColumns)
                {
                    IceColumn col = xTable.Columns.FirstOrDefault(column => column.ColumnName.Equals(pkCol.ColumnName, StringComparison.OrdinalIgnoreCase));
                    if (col == null)
                    {
                        // if we don't find the primary key column then throw an error, we can't determine the primary key of the table
                        throw new BrironixServerException(Strings.ExtensionTableColumnForPkNotFound(pkCol.ColumnName, xTable.SystemCode, xTable.TableName));
                    }

                    xTable.PrimaryKeyColumns.Add(col);
                }
            }
        }

        /// <summary>
        /// Used by the client api to setup the extension table relations that are not determinable solely by parsing the xml.
        /// </summary>
        /// <remarks>
        /// The API call Erp.Ice.GetTableMetaData returns table metadata for both base tables and extension tables, where base tables have the 
        /// system code blank ("").
        /// </remarks>
        /// <param name="ts"></param>
        /// <param name="tableMetadata"></param>
        public static void InitializeRelationsFromMetadata(this IceTableset ts, IList<ExtensionMetadata> tableMetadata)
        {
            if (!ts.ContainsExtensionTables)
            {
                return;
            }

            // Entries that resolve to base tables or to nothing are skipped. A parent or child
            // that can't be found in this tableset is left out instead of raising an error.
            foreach(ExtensionMetadata tableInfo in tableMetadata)
            {
                // we only need to check extension tables
                ExtensionTable xTable = ts.GetTable(tableInfo.SystemCode, tableInfo.DataTableID) as ExtensionTable;
                if (xTable == null)
                {
                    continue;
                }

                TableRelation parentRelation = null;
                List<TableRelation> childRelations = new List<TableRelation>();
                if (tableInfo.ParentTable != null)
                {
                    // find the matching table for the parent relation
                    IIceTable parentTable = ts.GetTable(tableInfo.ParentTable.SystemCode, tableInfo.ParentTable.TableName);
                    if (parentTable != null)
                    {
                        parentRelation = new TableRelation(parentTable, xTable, tableInfo.ParentTable.RelatedColumns.ToArray());
                    }
                }

                foreach (ExtensionMetadata.RelatedTable relatedTable in tableInfo.ChildTables)
                {
                    IIceTable childTable = ts.GetTable(relatedTable.SystemCode, relatedTable.TableName);
                    if (childTable != null)
                    {
                        childRelations.Add(new TableRelation(xTable, childTable, relatedTable.RelatedColumns.ToArray()));
                    }
                }

                // Relations are set even when the parent is null and the child list is empty. This
                // clears any relations the table held before.
                xTable.SetupRelations(parentRelation, childRelations);
            }
        }

        /// <summary>
        /// Gets the child relations for the specified table, including the extension tables.
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="table">The base table or extension table to look for child relations for.</param>
        /// <returns></returns>
        public static IList<TableRelation> GetChildRelationsForTable(this IceTableset ts, IIceTable table)
        {
            // mismatched tableset, so get a matching table in this tableset
            if (table.Tableset != ts)
            {
                // When the table comes from another tableset, its counterpart is looked up by
                // system code and name. If there is no counterpart, an empty list is returned.
                table = ts.GetTable(table.SystemCode, table.TableName);
            }

            if (table == null)
            {
                return new List<TableRelation>();
            }

            // the table is already an extension table, the default table relations will handle it
            if (table is ExtensionTable)
            {
                return table.ChildRelations;
            }

            // else if we have extension tables, get all extension tables whose parent table is the specified table
            if (ts.ContainsExtensionTables)
            {
                // For a base table, the extension tables that name it as their parent are added on
                // top of its own child relations.
                var xtables = ts.ExtensionTables.Where(xt => xt.ParentTableRelation != null
                                                              && xt.ParentTableRelation.ParentTable.TableName.Equals(table.TableName, StringComparison.OrdinalIgnoreCase)
                                                              && xt.ParentTableRelation.ParentTable.SystemCode.Equals(table.SystemCode, StringComparison.OrdinalIgnoreCase))
                                           .Select(xt => xt.ParentTableRelation)
                                           .ToArray();

                return table.ChildRelations.Concat(xtables).ToArray();
            }

            return table.ChildRelations;
        }

        internal static bool UseArrayIndexAccessForBuffer(ExtensionRow sourceRow, ExtensionRow targetRow)
        {
            /*
             * We could using array indexing in the buffer if:

            1. the source row's table is null and the target row's table is null meaning we are dealing with base table rows
            2. OR the extension tables (table name and system code) of the source and the target rows are the same (consistent/homogeneous)
            */

            // a base table source row cannot be copied by index into an extension table row
            if (sourceRow?.Table == null && targetRow?.Table != null)
            {
                // Index copying is refused only when a base-table source meets an extension-table
                // target. A source with a table and a null target still returns true.
                return false;
            }

            // are we dealing with extension tables and all of the columns match?
            if (sourceRow?.Table != null && targetRow?.Table != null)
            {
                if (!sourceRow.Table.TableName.Equals(targetRow.Table.TableName, StringComparison.OrdinalIgnoreCase) 
                    || !sourceRow.Table.SystemCode.Equals(targetRow.Table.SystemCode, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Used by the client api to translate an extension table name (systemcode + _ + table name), and also
        /// translate "legacy" extension table names of extension tables created with client data.
        /// </summary>
        /// <remarks>
        /// Normal client extension tables always have the system code and underscore followed by the table name, say "Partner_Ticket".
        /// This works when the extension table only has a single underscore in it.
        /// If there are underscores in both the system code and the table name, we need to be able to determine if the name is the new
        /// format or the pre-9.05.100 C# client extension table format. We determine this based on the ExtensionTableSystemCodeAttributeName
        /// attribute of the DataTable object, as extension tables from the server or any new client-side created extension tables will always have
        /// this property set. If the extended property doesn't exist, then we assume it is a legacy/pre-9.05.100 extension table where
        /// the system code was omitted from the table name. In this case we don't know the system code, but we do have the table name.
        /// </remarks>
        /// <param name="dataTable"></param>
        /// <param name="systemCode"></param>
        /// <param name="tableName"></param>
        public static void GetExtensionTableNameFromDataTable(DataTable dataTable, out string systemCode, out string tableName)
        {
            // the default, this handles the normal scenario
            tableName = dataTable.TableName;
            systemCode = "";

            // With "Partner_Ticket", the split gives exactly two parts, so the system code is
            // "Partner" and the table name is "Ticket". A name without an underscore keeps a
            // system code of "".
            string[] nameParts = tableName.Split('_');
            if (nameParts.Length == 2)
            {
                systemCode = nameParts[0];
                tableName = nameParts[1];
                return;
            }

            if (nameParts.Length > 2)
            {
                // we've added a second underscore to the system code, so see if we have an extended property too
                // identifying the system code
                systemCode = (dataTable.ExtendedProperties[ExtensionTableSystemCodeAttributeName] ?? "").ToString();

                // if we have a system code, remove it from the table name
                int systemCodeLength = systemCode.Length;
                if (systemCodeLength > 0 && tableName.Length > systemCodeLength)
                {
                    // With code "A_B" and name "A_B_Ticket", this skips 3+1 characters and leaves
                    // "Ticket".
                    tableName = tableName.Substring(systemCodeLength+1);
                }
            }
        }

        public static bool IsExtensionDataTable(DataTable table)
        {
            return table.ExtendedProperties.ContainsKey(ExtensionTableAttributeName) 
                   && table.ExtendedProperties[ExtensionTableAttributeName].ToString().Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Used by the client api to construct a table name for an extension table data table that is in the format supported by 
        /// the client api, as well as set extended properties on the table that define the besides the table ame.
        /// </summary>
        /// <param name="extensionSystemCode"></param>
        /// <param name="extensionTableName"></param>
        /// <returns></returns>
        public static DataTable CreateClientDataTable(string extensionSystemCode, string extensionTableName)
        {
            var clientTable = new DataTable(GetClientDataTableName(extensionSystemCode, extensionTableName))
            {
                ExtendedProperties = {
                        {ExtensionTableAttributeName, true},
                        {ExtensionTableSystemCodeAttributeName, extensionSystemCode}
                    }
            };

            return clientTable;

        }

        /// <summary>
        /// Creates the name of a .Net client data table that will contain the client-side data of an extension table.
        /// </summary>
        public static string GetClientDataTableName(string systemCode, string tableName)
        {
            return systemCode + "_" + tableName;
        }

        /// <summary>
        /// Creates the name of a .Net client data table that will contain the client-side data of an extension table.
        /// </summary>
        public static string GetClientDataTableName(ExtensionTable table)
        {
            return GetClientDataTableName(table.SystemCode, table.TableName);
        }

        
        /// <summary>
        /// Gets a column name for a column of an extension table peered to a database table when sent to the client side as part of the .Net Client data.
        /// </summary>
        /// <param name="extensionTable"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static string GetClientPeerTableColumnName(ExtensionTable extensionTable, string columnName)
        {
            return GetClientPeerTableColumnName(extensionTable.SystemCode, extensionTable.TableName, columnName);
        }

        /// <summary>
        /// Gets a column name for a column of an extension table peered to a database table when sent to the client side as part of the .Net Client data.
        /// </summary>
        /// <param name="extensionSystemCode"></param>
        /// <param name="extensionTableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static string GetClientPeerTableColumnName(string extensionSystemCode, string extensionTableName, string columnName)
        {
            return extensionSystemCode + "_" + extensionTableName + "_" + columnName;
        }

        public static string GetColumnName(string columnName, string systemCode, string tableName)
        {
            // if the column name is sent in the format <System like Partner>_<Table like Ticket>_<Column like CompanyName>, then 
            // the extension table name is the first two words and the column name is the next word
            // we can't use the string.Split method because that would split away extension table column names that had underscores
            // in them already, and we want to avoid altering the extension column names unintentionally.
            var peerTableNamePrefix = systemCode + "_" + tableName + "_";
            // The prefix is only measured, never compared with the name. Any name longer than the
            // prefix loses that many leading characters, whatever those characters are.
            if (columnName.Length > peerTableNamePrefix.Length)
            {
                return columnName.Substring(peerTableNamePrefix.Length);
            }

            return columnName;
        }

        /// <summary>
        /// Creates the extended property name that identifies that the data column is a primary key to the peer table.
        /// </summary>
        /// <param name="systemCode"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string PrimaryKeyIndexPeerAttribute(string systemCode, string tableName)
        {
            return systemCode + "." + tableName;
        }

        /// <summary>
        /// Sets the extended attributes for a data column to mark it as a peer column.
        /// </summary>
        public static void CreatePeerColumnAttributes(DataColumn dc, int xColumnIndex, string xSystemCode, string xTableName)
        {
            // ExtendedProperties.Add throws if a key already exists, so each column can be marked
            // as a peer only once.
            dc.ExtendedProperties.Add(Ice.ExtendedData.ExtendedDataManager.UserDefinedColumnAttribute, true);
            dc.ExtendedProperties.Add(PeerSystemCodeColumnAttribute, xSystemCode);
            dc.ExtendedProperties.Add(PeerTableNameColumnAttribute, xTableName);
            dc.ExtendedProperties.Add(PeerColumnIndexAttribute, xColumnIndex);
        }

        /// <summary>
        /// Gets peer tables for the specified Ice table, in the same tableset.
        /// </summary>
        public static IEnumerable<ExtensionTable> GetPeerTables(this IIceTable table)
        {
            // if we're not in a tableset, don't worry about it!
            if (table.Tableset == null)
            {
                yield break;
            }

            var tables = table.Tableset.ExtensionTables.Where(xtbl => 
                            table.SystemCode.Equals(xtbl.PeerTableSystemCode, StringComparison.OrdinalIgnoreCase) 
                            && table.TableName.Equals(xtbl.PeerTableName, StringComparison.OrdinalIgnoreCase));
            foreach (var xTable in tables)
            {
                yield return xTable;
            }
        }

        /// <summary>
        /// Determines if an ADO.NET data column is used to peer into an extension table or not.
        /// </summary>
        public static bool IsPeerColumn(this DataColumn column)
        {
            return column.ExtendedProperties.ContainsKey(PeerColumnIndexAttribute);
        }

        public static ExtensionRow FindPeerExtensionRow(this IceRow baseRow, ExtensionTable xTable)
        {
            // here we should always find a row, even if it is just an empty row (e.g. with all primary keys missing or empty in the client data)
            var peerRow = xTable.FirstOrDefault(xRow =>
                                   PrimaryKeysAreEqual(baseRow, xRow, xTable) &&
                                   RowModValuesAreCompatible(baseRow, xRow));

            return peerRow;
        }

        private static bool PrimaryKeysAreEqual(IceRow baseRow, ExtensionRow xRow, ExtensionTable xTable)
        {
            // String keys are compared as text, ignoring case under the current culture. Other
            // types use object.Equals, so boxed values of different numeric types do not count as
            // equal.
            return xTable.PrimaryKeyColumns.All(pkcol => pkcol.DataType == typeof(string) 
                ? string.Equals(xRow[pkcol.ColumnName].ToString(), baseRow[pkcol.ColumnName].ToString(), StringComparison.CurrentCultureIgnoreCase) 
                : Equals(xRow[pkcol.ColumnName], baseRow[pkcol.ColumnName]));
        }

        private static bool RowModValuesAreCompatible(IceRow baseRow, ExtensionRow xRow)
        {
            // A null RowMod on either row matches anything, and so do two non-empty RowMods even
            // when they differ. Only an empty RowMod set against a non-empty one fails.
            return (baseRow.RowMod == null || xRow.RowMod == null || baseRow.RowMod.Equals(xRow.RowMod, StringComparison.OrdinalIgnoreCase) ||
                               (!string.IsNullOrEmpty(baseRow.RowMod) && !string.IsNullOrEmpty(xRow.RowMod)));
        }
    }

    internal class PeerColumnCopyToDataRow
    {
        private readonly List<IndexLists> _columnCopy = new List<IndexLists>();

        private class IndexLists
        {
            public string ExtensionTableName { get; set; }
            public string ExtensionSystemCode { get; set; }
            public List<int> DataColumnIndices { get; set; } = new List<int>();
            public List<int> ExtensionColumnIndices { get; set; } = new List<int>();
        }

        internal void StorePeerColumn(DataColumn column)
        {
            int dataColumnIndex = column.Ordinal;
            // A missing index becomes -1. The check below then skips the column without raising an
            // error.
            int extensionColumnIndex = (int?)column.ExtendedProperties[ExtensionTableHelper.PeerColumnIndexAttribute] ?? -1;

            var peerTableName = column.ExtendedProperties[ExtensionTableHelper.PeerTableNameColumnAttribute]?.ToString();
            var peerSystemCode = column.ExtendedProperties[ExtensionTableHelper.PeerSystemCodeColumnAttribute]?.ToString();

            if (extensionColumnIndex >= 0 && peerTableName != null && peerSystemCode != null)
            {
                // Columns are grouped per extension table, so there is one ColumnsCopy call for
                // each peer table. Within a group, the two index lists stay aligned by position.
                var peerTableIndices = _columnCopy.Find(item =>
                    item.ExtensionSystemCode.Equals(peerSystemCode, StringComparison.OrdinalIgnoreCase)
                    && item.ExtensionTableName.Equals(peerTableName, StringComparison.OrdinalIgnoreCase));
                if (peerTableIndices == null)
                {
                    peerTableIndices = new IndexLists
                    {
                        ExtensionTableName = peerTableName,
                        ExtensionSystemCode = peerSystemCode
                    };

                    _columnCopy.Add(peerTableIndices);
                }

                peerTableIndices.DataColumnIndices.Add(dataColumnIndex);
                peerTableIndices.ExtensionColumnIndices.Add(extensionColumnIndex);
            }
        }

        internal IEnumerable<System.Linq.Expressions.Expression> CreateCopyCalls(System.Linq.Expressions.ParameterExpression iceRowVariable, 
                                                                                 System.Linq.Expressions.ParameterExpression valuesVariable)
        {
            // Each call is bound by name to the non-public static ColumnsCopy. Renaming it or
            // changing its signature breaks the expression only when it is built, not when it is
            // compiled.
            return _columnCopy.Select(item =>
                System.Linq.Expressions.Expression.Call(typeof(PeerColumnCopyToDataRow),
                                               "ColumnsCopy", Type.EmptyTypes,
                                               iceRowVariable,
                                               valuesVariable,
                                               System.Linq.Expressions.Expression.Constant(item.ExtensionSystemCode),
                                               System.Linq.Expressions.Expression.Constant(item.ExtensionTableName),
                                               System.Linq.Expressions.Expression.NewArrayInit(typeof(int),
                                                   item.ExtensionColumnIndices.Select(ind => System.Linq.Expressions.Expression.Constant(ind))
                                               ),
                                               System.Linq.Expressions.Expression.NewArrayInit(typeof(int),
                                                   item.DataColumnIndices.Select(ind => System.Linq.Expressions.Expression.Constant(ind))
                                               )
                                               ));
        }

        internal static void ColumnsCopy(IceRow row, object[] values, string xSystemCode, string xTableName, int[] sourceInds, int[] targetInds)
        {
            ExtensionTable xTable = row.Table.Tableset.ExtensionTables.GetExtensionTable(xSystemCode, xTableName);
            if (xTable == null)
            {
                return;
            }

            ExtensionRow xRow = ExtensionTableHelper.FindPeerExtensionRow(row, xTable);

            if (xRow == null)
            {
                return;
            }

            for(int i = 0; i < targetInds.Length; i++)
            {
                var val = xRow[sourceInds[i]];
                // A null value in a nullable value-type column is turned into DBNull. Null values
                // in other columns are passed through unchanged.
                if (val == null && Brironix.Data.TypeHelper.IsNullableValueType(xTable.Columns[sourceInds[i]].DataType))
                {
                    // set DB null value explicitly since the caller, the generated buffer method,
                    // won't handle missing values appropriately in the indexer access
                    val = DBNull.Value;
                }
                values[targetInds[i]] = val;
            }
        }
    }

    internal class PeerColumnCopyToExtensionRow
    {
        private class ExtensionCopyInfo
        {
            public string ExtensionTableName { get; set; }

            public string ExtensionSystemCode { get; set; }

            public string[] PkColumns;

            public struct ColumnIndex
            {
                public int Index;
                public bool IsPk;
            }
            public ColumnIndex[] DataColumnIndices { get; set; }

            public ExtensionColumn[] ExtensionColumns { get; set; }
            public int FoundColumnCount { get; set; }
            public ExtensionTable Table { get; set; }

            public ExtensionRow CurrentRow { get; set; }

            public bool ValueFound { get; set; }
        }

        private readonly List<ExtensionCopyInfo> _peerTables = new List<ExtensionCopyInfo>();
        private readonly List<int> _sourceColumnIndices = new List<int>();

        internal void StorePeerColumn(DataTable clientDataTable, DataColumn column, int peerColumnInd)
        {
            var peerTableName = column.ExtendedProperties[ExtensionTableHelper.PeerTableNameColumnAttribute]?.ToString();
            var peerSystemCode = column.ExtendedProperties[ExtensionTableHelper.PeerSystemCodeColumnAttribute]?.ToString();

            if (peerTableName == null || peerSystemCode == null)
            {
                throw new Exception(Strings.ExtensionColumnAttributesAreMissed(column.ColumnName));
            }

            var copyData = _peerTables.Find(ci => ci.ExtensionSystemCode.Equals(peerSystemCode, StringComparison.OrdinalIgnoreCase) && ci.ExtensionTableName.Equals(peerTableName, StringComparison.OrdinalIgnoreCase));
            if (copyData == null)
            {
                // Both arrays are sized to the client table's column count, and they are indexed
                // by extension column position. Any peer or key index at or above that count
                // throws.
                int clientTableColumnCount = clientDataTable.Columns.Count;
                copyData = new ExtensionCopyInfo
                {
                    ExtensionTableName = peerTableName,
                    ExtensionSystemCode = peerSystemCode,
                    DataColumnIndices = new ExtensionCopyInfo.ColumnIndex[clientTableColumnCount],
                    ExtensionColumns = new ExtensionColumn[clientTableColumnCount]
                };

                // Key columns are placed when the table is first seen, before any non-key peer
                // column is stored for it.
                SetPkInfo(clientDataTable, copyData);

                _peerTables.Add(copyData);
            }

            // set the extension column for the peer column position, but first we need to parse the column name up to find the actual
            // extension table column name
            ExtensionColumn extensionColumn = IceColumn.CreateExtensionColumn(
                                        ExtensionTableHelper.GetColumnName(column.ColumnName, peerSystemCode, peerTableName), 
                                        column,
                                        false);
            // peerColumnInd is the position in the extension table. A repeated index overwrites
            // the earlier slot but still raises FoundColumnCount, which creates a gap that
            // GetExtensionTableColumns then reports.
            copyData.ExtensionColumns[peerColumnInd] = extensionColumn;
            copyData.DataColumnIndices[peerColumnInd].Index = column.Ordinal;
            _sourceColumnIndices.Add(column.Ordinal);
            copyData.FoundColumnCount++;
        }

        private static void SetPkInfo(DataTable clientDataTable, ExtensionCopyInfo copyData)
        {
            string pkColumnExtensionAttribute =
                ExtensionTableHelper.PrimaryKeyIndexPeerAttribute(copyData.ExtensionSystemCode, copyData.ExtensionTableName);

            var pkFields = clientDataTable.Columns.Cast<DataColumn>().Where(
                col => col.ExtendedProperties[pkColumnExtensionAttribute] != null).ToList();

            copyData.PkColumns = pkFields.Select(k => k.ColumnName).ToArray();

            foreach (var pkColumn in pkFields)
            {
                // The key attribute value is the key column's position in the extension table, and
                // it must parse as an int.
                if (!int.TryParse(pkColumn.ExtendedProperties[pkColumnExtensionAttribute].ToString(), out var pkColumnExtensionInd))
                {
                    throw new Exception(Strings.PeerIndexForPkIsNotSet(pkColumn.ColumnName));
                }

                ExtensionColumn extensionColumn = IceColumn.CreateExtensionColumn(pkColumn.ColumnName, pkColumn, true);
                copyData.ExtensionColumns[pkColumnExtensionInd] = extensionColumn;
                copyData.DataColumnIndices[pkColumnExtensionInd].Index = pkColumn.Ordinal;
                copyData.DataColumnIndices[pkColumnExtensionInd].IsPk = true;
                copyData.FoundColumnCount++;
            }
        }

        internal void CreatePeerTables(string iceSystemCode, string iceTableName)
        {
            foreach (var copyInfo in _peerTables)
            {
                copyInfo.Table = ExtensionTableBuilder.CreateExtensionTableFromClientData(
                    copyInfo.ExtensionSystemCode, copyInfo.ExtensionTableName,
                    GetExtensionTableColumns(copyInfo),
                    copyInfo.PkColumns);

                copyInfo.Table.PeerTableName = iceTableName;
                copyInfo.Table.PeerTableSystemCode = iceSystemCode;
            }
        }

        private static IEnumerable<IceColumn> GetExtensionTableColumns(ExtensionCopyInfo copyInfo)
        {
            // Do not change the order the columns are returned in, the COPY process is depending on the order of the columns in this table!
            for (int i = 0; i < copyInfo.FoundColumnCount; i++)
            {
                var column = copyInfo.ExtensionColumns[i];
                if (column == null)
                {
                    throw new Exception(Strings.ExtensionColumnIsNotDefined(i));
                }

                yield return column;
            }
        }

        public IEnumerable<ExtensionTable> ExtensionTables
        {
            get
            {
                return _peerTables.Select(info => info.Table);
            }
        }

        public IEnumerable<int> DataColumnIndices
        {
            get
            {
                return _sourceColumnIndices;
            }
        }

        internal void ResetPeerRows()
        {
            if (_peerTables == null)
            {
                return;
            }

            foreach (var copyInfo in _peerTables)
            {
                copyInfo.CurrentRow = null;
            }
        }

        internal bool[] GetValueFoundFlagsInCurrentRows()
        {
            if (_peerTables == null)
            {
                return new bool[0];
            }

            var flags = new bool[_peerTables.Count];
            for (int i = 0; i < _peerTables.Count; i++)
            {
                flags[i] = _peerTables[i].ValueFound;
            }

            return flags;
        }

        internal void SetPeerRowState(IceRowState rowState, Func<int, IceRowState, bool> shouldRemoveRow)
        {
            if (_peerTables == null)
            {
                return;
            }

            for (int i = 0; i < _peerTables.Count; i++)
            {
                ExtensionCopyInfo copyInfo = _peerTables[i];
                if (copyInfo.CurrentRow != null)
                {
                    // The row is taken out of the client table instead of being marked deleted,
                    // because a peer row does not have to exist in the database.
                    if (shouldRemoveRow(i, rowState))
                    {
                        copyInfo.Table?.Remove(copyInfo.CurrentRow);
                    }
                    else
                    {
                        // for deleted or unchanged rows, just set the actual state on the client side as well
                        if (rowState != IceRowState.Updated)
                        {
                            copyInfo.CurrentRow.SetRowState(rowState);
                        }
                        else
                        {
                            // a modified peer row without a SysRowId has not been stored yet, so it is marked as added,
                            // otherwise it is marked as modified
                            if (copyInfo.CurrentRow["SysRowID"] == null)
                            {
                                copyInfo.CurrentRow.SetRowState(IceRowState.Added);
                            }
                            else
                            {
                                copyInfo.CurrentRow.SetRowState(IceRowState.Updated);
                            }
                        }
                    }
                }
            }
        }

        internal bool ShouldRemoveRow(int index, IceRowState rowState)
        {
            if (index < 0 || index >= _peerTables.Count)
            {
                return false;
            }

            // if no value was found, or the SysRowId is null for an inserted row,
            // then remove it
            if (!_peerTables[index].ValueFound 
                || (rowState == IceRowState.Added && _peerTables[index].CurrentRow["SysRowID"] == null))
            {
                // for peer rows, the current row can only be removed, not deleted, as the from the database it is not required to exist
                return true;
            }

            return false;
        }

        internal bool ShouldRemoveRow(int index, IceRowState rowState, bool[] valuesFoundInOriginalRow)
        {
            if (index < 0 || index >= _peerTables.Count || valuesFoundInOriginalRow == null)
            {
                return false;
            }

            if (rowState != IceRowState.Updated)
            {
                return !_peerTables[index].ValueFound;
            }

            var originalRowValueFound = valuesFoundInOriginalRow[index];
            // for modified rows, we remove it if there currently was no values found, and there wasn't an initial value found for this row
            return !_peerTables[index].ValueFound && !originalRowValueFound;
        }

        internal void SetPeerRowStateForUpdateExt(string sourceRowState)
        {
            if (_peerTables == null)
            {
                return;
            }

            foreach(var copyInfo in _peerTables)
            {
                if (copyInfo.CurrentRow != null)
                {
                    if (!copyInfo.ValueFound)
                    {
                        copyInfo.Table?.Remove(copyInfo.CurrentRow);
                    }
                    else
                    {
                        // When RowMod is set directly, the row's state does not change.
                        copyInfo.CurrentRow.RowMod = sourceRowState;

                        // don't set the rowState as that will clear out the RowMod property on IceRow
                    }
                }
            }
        }

        // CopyColumns takes a bool delegate on a column name.  A null delegate passes all columns.
        // A positive predicate indicates passing the column, a negative value intentionally skips the copy.
        public void CopyColumns(DataRow dataRow, IceRow iceRow, Func<string, bool> copyColumnPredicate)
        {
            foreach (ExtensionCopyInfo copyInfo in _peerTables)
            {
                // Each call adds a new row to every peer table, so callers use ResetPeerRows and
                // SetPeerRowState to remove rows that are not needed.
                ExtensionRow xRow = copyInfo.Table.AddNewRow();

                copyInfo.ValueFound = false;

                // The last column is left out. This relies on RowMod being the final column, which
                // EnsureSystemColumnsCreated appends after the copied ones.
                for (int j = 0; j < copyInfo.Table.Columns.Count - 1; j++)
                {
                    var val = dataRow[copyInfo.DataColumnIndices[j].Index];

                    // DBNull sources are skipped, so the new row keeps its default values for
                    // those columns.
                    if (val != DBNull.Value)
                    {
                        // Key columns are always copied, whatever the predicate says, so
                        // FindPeerExtensionRow can still match the row.
                        if (copyColumnPredicate != null 
                                && !copyInfo.DataColumnIndices[j].IsPk
                                && !copyColumnPredicate(dataRow.Table.Columns[copyInfo.DataColumnIndices[j].Index].ColumnName))
                            continue;   // if there is a predicate, don't copy a column unless it passes.  no predicate passes all columns.

                        xRow[j] = val;
                        // ValueFound means that at least one non-key value was copied. A row with
                        // keys only counts as empty.
                        if (!copyInfo.DataColumnIndices[j].IsPk)
                        {
                            copyInfo.ValueFound = true;
                        }
                    }
                }

                // and set the current row
                copyInfo.CurrentRow = xRow;
            }
        }
    }
}
