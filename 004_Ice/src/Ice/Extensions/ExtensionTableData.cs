/*
 * Wraps an extension table as a data contract that sends its system code, table name, column names
 * with type names, key column names and peer table names. Columns and keys are computed from Table
 * when written and rebuilt into Table when read. Member Order matters for this: Table comes first,
 * then columns, then keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ice.Extensions
{
    [DataContract]
    public class ExtensionTableData
    {
        [DataMember(Order = 0)]
        internal ExtensionTable Table;

        [DataMember(Order = 1)]
        public string SystemCode { get; set; }

        [DataMember(Order = 2)]
        public string TableName { get; set; }

        /// <summary>
        /// A null table leaves system code and table name null.
        /// </summary>
        public ExtensionTableData(ExtensionTable extensionTable)
        {
            Table = extensionTable;
            SystemCode = extensionTable != null ? extensionTable.SystemCode : null;
            TableName = extensionTable != null ? extensionTable.TableName : null;
            PeerTableSystemCode = extensionTable?.PeerTableSystemCode;
            PeerTableName = extensionTable?.PeerTableName;
        }

        [DataMember(Order = 3)]
        public List<ExtensionTableColumn> Columns
        {
            get
            {
                // A new list is built on each read, so changes to the returned list do not reach
                // Table.
                var result = new List<ExtensionTableColumn>();
                foreach (var col in Table.Columns)
                {
                    result.Add(new ExtensionTableColumn()
                    {
                        ColumnName = col.ColumnName,
                        ColumnType = col.DataType.FullName
                    });
                }

                return result;
            }

            set
            {
                // Table has a lower Order, so it must already be deserialized before the columns
                // can be rebuilt.
                if (Table == null)
                {
                    throw new System.Exception("Deserialize table columns first");
                }

                Table.Columns.Clear();
                foreach (var column in value)
                {
                    Table.Columns.Add(IceColumn.CreateExtensionColumn(column.ColumnName, System.Type.GetType(column.ColumnType)));
                }
            }
        }

        [DataMember(Order = 4)]
        private string[] PrimaryKeyColumns
        {
            get
            {
                return Table.PrimaryKeyColumns.Select(col => col.ColumnName).ToArray();
            }

            // Key names resolve against the columns set through Columns, ignoring case. Unknown
            // names are skipped, and existing keys are not cleared first.
            set
            {
                if (Table == null || Table.Columns == null)
                {
                    throw new System.Exception("Deserialize table columns first");
                }

                foreach (var pkColumName in value)
                {
                    var pkColumn = Table.Columns.FirstOrDefault(col =>
                        col.ColumnName.Equals(pkColumName, System.StringComparison.OrdinalIgnoreCase));

                    if (pkColumn != null)
                    {
                        Table.PrimaryKeyColumns.Add(pkColumn);
                    }
                }
            }
        }

        [DataMember(Order = 6)]
        public string PeerTableSystemCode { get; set; }

        [DataMember(Order = 7)]
        public string PeerTableName { get; set; }

        public static void SetExtensionTablesFromExtensionTableData(IceTableset destinationTableSet,
            List<ExtensionTableData> extensionTableData)
        {
            // Stores the list reference on the tableset and builds no tables here.
            destinationTableSet.ExtensionTableData = extensionTableData;
        }
    }
}
