/*
 * Describes one extension table. It holds the table's identity (system code, table ID, schema and
 * database table name), its columns created as extension columns, primary keys taken from those
 * columns, per-column default values, an optional peer table and parent/child relations. Columns
 * must be added before AddPrimaryKey names them, because keys are resolved by looking each name up
 * in the column list. TableType starts as the database type and can be reassigned later, which
 * IsTempTable reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ice.Tableset;
using Brironix.ServiceModel.Utilities;

namespace Ice.Extensions
{

    public class ExtensionMetadata
    {
        public class RelatedTable
        {
            public string SystemCode { get; set; }
            public string TableName { get; set; }
            public List<ColumnRelation> RelatedColumns { get; set; }
        }

        public string SystemCode { get; }
		public string DataTableID { get; }
        public string SchemaName { get; }
        public string DBTableName { get; }

        public string TableType { get; set; }
        public string PeerSystemCode { get; private set; }
        public string PeerTableName { get; private set; }

        private readonly IceColumnCollection _columnList = new IceColumnCollection();
        private readonly IceColumnCollection _primaryKeys = new IceColumnCollection();
        /// <summary>
        /// Defaults are keyed case-insensitively, so "Amount" and "amount" share one entry.
        /// </summary>
        private readonly Dictionary<string, object> _columnDefaults = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ExtensionMetadata(string systemCode, string dataTableID, string schemaName, string dBTableName)
        {
            SystemCode = systemCode;
            DataTableID = dataTableID;
            SchemaName = schemaName;
            DBTableName = dBTableName;
            TableType = ExtensionTableHelper.DatabaseTableType;
        }

        public ExtensionMetadata.RelatedTable ParentTable { get; private set; }

        public List<ExtensionMetadata.RelatedTable> ChildTables { get; private set; }
        public void SetPeerTable(string peerSystemCode, string peerTableName)
        {
            PeerSystemCode = peerSystemCode;
            PeerTableName = peerTableName;
        }

        public bool HasPeerTable
        {
            get
            {
                // Only the peer table name decides this; the peer system code is not checked.
                return !string.IsNullOrEmpty(PeerTableName);
            }
        }

        public bool IsTempTable
        {
            get
            {
                // TableType must not be null here, because Equals is called on it; the comparison
                // ignores case.
                return TableType.Equals(ExtensionTableHelper.TempTableType, StringComparison.OrdinalIgnoreCase);
            }
        }
        public IEnumerable<IceColumn> Columns
        {
            get
            {
                return _columnList;
            }
        }

        public IEnumerable<IceColumn> PrimaryKeyColumns
        {
            get
            {
                return _primaryKeys;
            }
        }

        /// <summary>
        /// The SQL type is mapped to a CLR type for the new column. A default is stored only when
        /// its text is non-empty, converted using the same SQL type. A later call with the same
        /// column name overwrites the earlier default.
        /// </summary>
        public void AddColumn(string columnName, string sqlDataType, string defaultValue = null)
        {
            var dataType = DataTypeMapping.GetTypeFromSqlType(sqlDataType);
            AddColumn(columnName, dataType);
            if (!String.IsNullOrEmpty(defaultValue))
                _columnDefaults[columnName] = DataTypeMapping.ConvertInitialValueToType(sqlDataType, defaultValue);

        }
        public void AddColumn(string columnName, Type dataType)
        {
            _columnList.Add(IceColumn.CreateExtensionColumn(columnName, dataType));
        }

        /// <summary>
        /// Returns null when no default was recorded for the name, matching the name without regard
        /// to case.
        /// </summary>
        public object GetDefaultValue(string columnName)
        {
            if (_columnDefaults.TryGetValue(columnName, out var val))
                return val;
            return null;
        }

        public KeyValuePair<string, object>[] GetDefaultValues()
        {
            return _columnDefaults.ToArray();
        }

        /// <summary>
        /// Each name is found in the column list and the matching column is appended to the keys.
        /// The first unknown name throws ArgumentException carrying that name, and keys added
        /// before it stay in place.
        /// </summary>
        public void AddPrimaryKey(IEnumerable<string> pkColumns)
        {
            foreach (var pkColumn in pkColumns)
            {
                var index = _columnList.IndexOf(pkColumn);
                if (index >= 0)
                {
                    _primaryKeys.Add(_columnList[index]);
                }
                else
                {
                    throw new ArgumentException(pkColumn);
                }
            }
        }

        public void AddRelations(ExtensionMetadata.RelatedTable parentTable, List<ExtensionMetadata.RelatedTable> childTables)
        {
            ParentTable = parentTable;
            ChildTables = childTables;
        }

        public override string ToString()
        {
            return SystemCode + "." + DataTableID;
        }
    }
}
