/*
 * Describes an extension table, meaning its system code, name, schema, database table name,
 * columns, primary key columns and optional peer table, and holds its rows as an IceTable of
 * ExtensionRow. Serialize and Deserialize write and read that metadata in one fixed order, then
 * hand the rows to the base class. The metadata setters are internal, so builders and the
 * collection fill the metadata in after construction. Relations come from SetupRelations and are
 * only served in a server process, where reading them before setup throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Ice.Tableset;
using Ice.Utility;
using Brironix.ServiceModel.Resources;

namespace Ice.Extensions
{
    [CollectionDataContract]
    public class ExtensionTable : IceTable<ExtensionRow>
    {
        private bool _relationsInitialized;
        private TableRelation _parentRelation;
        /// <summary>
        /// Defaults to the helper's database table type; ExtensionTableBuilder overwrites it from
        /// metadata.
        /// </summary>
        public string TableType { get; internal set; } = ExtensionTableHelper.DatabaseTableType;
        private string _tableName = "ExtensionTable";
        private string _systemCode = "";
        private string _schemaName = "";
        private string _databaseTableName = "";
        public IceColumnCollection PrimaryKeyColumns { get; } = new IceColumnCollection();

        private List<TableRelation> _childRelations = new List<TableRelation>();

        public ExtensionTable()
        {

        }

        public ExtensionTable(IceTableset parentTableset)
        {
            _parentTableset = parentTableset;
        }

        /// <summary>
        /// Write order is system code, table name, column count, then each column's name and type
        /// full name, key count and key names, peer system code, peer name, then base data.
        /// Deserialize must read in exactly this order. Schema name and database table name are not
        /// written.
        /// </summary>
        public override void Serialize(Stream stream)
        {
            Serializer.Serialize(SystemCode, stream);
            Serializer.Serialize(TableName, stream);

            Serializer.Serialize(Columns.Count, stream);
            foreach (var col in Columns)
            {
                Serializer.Serialize(col.ColumnName, stream);
                Serializer.Serialize(col.DataType.FullName, stream);
            }

            Serializer.Serialize(PrimaryKeyColumns.Count, stream);
            foreach (var col in PrimaryKeyColumns)
            {
                Serializer.Serialize(col.ColumnName, stream);
            }

            Serializer.Serialize(PeerTableSystemCode, stream);
            Serializer.Serialize(PeerTableName, stream);

            base.Serialize(stream);
        }

        public override void Deserialize(Stream stream)
        {
            SetSystemCode(Serializer.DeserializeString(stream));
            SetTableName(Serializer.DeserializeString(stream));

            int columnCount = Serializer.DeserializeInt32(stream);
            Columns.Clear();
            for (int i = 0; i < columnCount; i++)
            {
                string columnName = Serializer.DeserializeString(stream);
                // Rebuilds the column type from the full name string that Serialize wrote.
                Type dataType = Type.GetType(Serializer.DeserializeString(stream));
                Columns.Add(IceColumn.CreateExtensionColumn(columnName, dataType));
            }

            // Key names are resolved against the columns just read, so columns must come first.
            // Matching ignores case, and a key name with no matching column is dropped rather than
            // raising an error.
            int pkCount = Serializer.DeserializeInt32(stream);
            PrimaryKeyColumns.Clear();
            for (int i = 0; i < pkCount; i++)
            {
                string columnName = Serializer.DeserializeString(stream);

                var pkColumn = Columns.FirstOrDefault(col =>
                    col.ColumnName.Equals(columnName, StringComparison.OrdinalIgnoreCase));

                if (pkColumn != null)
                {
                    PrimaryKeyColumns.Add(pkColumn);
                }
            }

            PeerTableSystemCode = Serializer.DeserializeString(stream);
            PeerTableName = Serializer.DeserializeString(stream);

            base.Deserialize(stream);
        }

        public override string DatabaseTableName
        {
            get
            {
                return _databaseTableName;
            }
        }

        public override string SchemaName
        {
            get { return _schemaName; }
        }

        public override string SystemCode
        {
            get { return _systemCode; }
        }

        public override string TableName
        {
            get { return _tableName; }
        }

        public override IceTableset Tableset
        {
            get
            {
                return _parentTableset;
            }
        }

        internal void SetTableName(string tableName)
        {
            _tableName = tableName;
        }

        internal void SetSystemCode(string systemCode)
        {
            _systemCode = systemCode;
        }

        internal void SetSchemaName(string schemaName)
        {
            _schemaName = schemaName;
        }

        internal void SetDatabaseTableName(string databaseTableName)
        {
            _databaseTableName = databaseTableName;
        }

        internal void SetTableset(IceTableset tableset)
        {
            _parentTableset = tableset;
        }

        public override FindByPKDelegate DataRowExistsInTable
        {
            get
            {
                return (xTable, dr) =>
                {
                    // A row matches when every key column value equals the candidate row's value,
                    // using this table's key list. With no key columns All is true, so any row in
                    // a non-empty table counts as a match.
                    return ((ExtensionTable)xTable).Any(rr => PrimaryKeyColumns.All(pk => rr[pk.ColumnName].Equals(dr[pk.ColumnName])));
                };
            }
        }

        [DataMember]
        internal string PeerTableName { get; set; }

        [DataMember]
        internal string PeerTableSystemCode { get; set; }

        public bool HasPeerTable => !string.IsNullOrEmpty(PeerTableName);

        /// <summary>
        /// Must run before ChildRelations or ParentTableRelation is read in a server process. The
        /// list reference is stored as given.
        /// </summary>
        public void SetupRelations(TableRelation parentRelation, List<TableRelation> childRelations)
        {
            _parentRelation = parentRelation;
            _childRelations = childRelations;
            _relationsInitialized = true;
        }

        public override IList<TableRelation> ChildRelations
        {
            get
            {
                // Outside a server process relations fall back to the base class and the setup
                // flag is ignored.
                if (!Lib.IceDbHostInfo.DbHost.IsServerProcess)
                {
                    return base.ChildRelations;
                }

                if (!_relationsInitialized)
                {
                    throw new Exception("Relations are not initialized");
                }

                return _childRelations;
            }
        }

        public virtual TableRelation ParentTableRelation
        {
            get
            {
                // Outside a server process there is no parent relation, even after SetupRelations.
                if (!Lib.IceDbHostInfo.DbHost.IsServerProcess)
                {
                    return null;
                }

                if (!_relationsInitialized)
                {
                    throw new Exception("Relations are not initialized");
                }

                return _parentRelation;
            }
        }
    }
}
