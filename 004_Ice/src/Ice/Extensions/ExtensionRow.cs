/*
 * Stores an extension row's values in an object array that lines up by index with its table's
 * columns. Any name or index outside that array falls back to the base row. RowMod and SysRowID
 * are read and written through cached positions of those columns; EnsureIndicesSet fills the
 * positions lazily, and SetTable or deserialization clears them. Binding a table sizes the array
 * to the table's column count. Stream serialization writes a specified-properties byte block
 * followed by the values, and it needs the bound table to know the columns. The key delegates read
 * primary key columns from the extension table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brironix.ServiceModel.Resources;
using Ice.Utility;
using Brironix.Data;
using System.IO;

namespace Ice.Extensions
{
    /// <summary>
    /// represents a physical extension row instance
    /// </summary>
    [DataContract]
    public class ExtensionRow : IceRow
    {
        /// <summary>
        /// Holds one slot per table column, in table column order. It can be longer than the
        /// current column count, because SetTable grows it but never shrinks it.
        /// </summary>
        private object[] columnValues;

        /// <summary>
        /// Gets or sets the cached column values.
        /// </summary>
        /// <value>
        /// The cached column values.
        /// </value>
        /// <exception cref="System.ArgumentNullException">columnValues</exception>
        [DataMember]
        internal object[] ColumnValues
        {
            get { return columnValues; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("columnValues");
                columnValues = value;
            }
        }

        /// <summary>
        /// -1 means not resolved yet. EnsureIndicesSet also leaves -1 when the table has no such
        /// column, so the lookup is repeated on every access in that case.
        /// </summary>
        private int sysRowIDIndex = -1;
        private int rowModIndex = -1;

        /// <summary>
        /// Used only when no table is bound: a two-slot array keeps RowMod at slot 0 and SysRowID
        /// at slot 1.
        /// </summary>
        private const int DefaultSysRowIDIndex = 1;
        private const int DefaultRowModIndex = 0;

        public ExtensionRow()
        {
        }

        // This is used by the server factory to create ExtensionRows
        public ExtensionRow(IIceTable table)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            if (!(table is ExtensionTable))
                throw new ArgumentException("table");
            SetTable(table);
        }

        public override object this[IceColumn column]
        {
            get
            {
                return this[column.ColumnName];
            }
            set
            {
                this[column.ColumnName] = value;
            }
        }

        public override object this[int columnIndex]
        {
            get
            {
                EnsureIndicesSet();
                // EnsureIndicesSet runs first so that columnValues exists even with no table
                // bound, because it creates the two-slot default array in that case. Indexes below
                // the array length use local slots, and larger ones go to the base row.
                if (columnIndex < columnValues.Length)
                {
                    return columnValues[columnIndex];
                }
                return base[columnIndex];
            }
            set
            {
                EnsureIndicesSet();
                if (columnIndex < columnValues.Length)
                {
                    columnValues[columnIndex] = value;
                }
                else
                {
                    base[columnIndex] = value;
                }
            }
        }

        public override object this[string columnName]
        {
            get
            {
                // A name lookup needs a bound table. The found index is used only if it fits
                // inside the array; otherwise the base row handles the name. Unlike the int
                // indexer, this path does not call EnsureIndicesSet.
                if (Table != null)
                {
                    var index = Table.Columns.IndexOf(columnName);
                    if (index >= 0)
                    {
                        if (index < columnValues.Length)
                            return columnValues[index];
                    }
                }
                return base[columnName];
            }
            set
            {
                if ((Table != null))
                {
                    var index = Table.Columns.IndexOf(columnName);
                    if (index >= 0)
                    {
                        if (index < columnValues.Length)
                        {
                            columnValues[index] = value;
                            return;
                        }
                    }
                }
                base[columnName] = value;
            }
        }

        [XmlIgnore]
        public override IIceTable Table
        {
            get { return base.Table; }
            
            // Only extension tables are accepted, matching the check in the table constructor;
            // binding goes through SetTable so the array and cached indexes follow the new table.
            internal set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (!(value is ExtensionTable))
                    throw new ArgumentException("value");
                SetTable(value);
            }
        }

        [DataMember]
        public override byte[] SpecifiedProperties { get; set; }

        [DataMember]
        public override string RowMod
        {
            get
            {
                EnsureIndicesSet();
                // With no RowMod column, the getter returns an empty string and the setter does
                // nothing. A stored null also reads as an empty string.
                if (rowModIndex < 0)
                    return "";
                // return value from columnValues
                return (string)(columnValues[rowModIndex] ?? "");
            }
            set
            {
                EnsureIndicesSet();
                if (rowModIndex < 0)
                    return;
                columnValues[rowModIndex] = value;
            }
        }

        [DataMember]
        public override Guid SysRowID
        {
            get
            {
                EnsureIndicesSet();
                if (sysRowIDIndex < 0)
                    return Guid.Empty;
                //return value from columnValues
                var id = columnValues[sysRowIDIndex];
                if (id == null)
                    return Guid.Empty;
                // A string value is parsed, and text that is not a valid GUID yields Guid.Empty
                // because the result of TryParse is ignored. Any other non-null value is cast
                // directly to Guid.
                if (id is string)
                {
                    Guid outval = Guid.Empty;
                    Guid.TryParse(id.ToString(), out outval);
                    return outval;
                }
                else
                {
                    return (Guid)columnValues[sysRowIDIndex];
                }
            }
            set
            {
                EnsureIndicesSet();
                if (sysRowIDIndex < 0)
                    return;
                columnValues[sysRowIDIndex] = value;
            }
        }

        public override string GetSchemaName()
        {
            return Table?.SchemaName ?? "";
        }

        public override string GetDatabaseTableName()
        {
            return Table?.DatabaseTableName ?? "";
        }

        public override string GetTableName()
        {
            return Table?.TableName;
        }

        /// <summary>
        /// Deserializes row data from the specified stream.
        /// </summary>
        /// <param name="stream"></param>
        public override void Deserialize(Stream stream)
        {
            // The table must be bound first, because its column count sizes the fresh array and
            // its columns drive decoding. Change tracking is turned off while values are read and
            // is turned back on even if decoding throws.
            if (Table == null)
                throw new Exception("Table must be specified for extension row.");
            var numCols = Table.Columns.Count;
            SpecifiedProperties = Utility.Serializer.DeserializeBytes(stream);
            columnValues = new object[numCols];
            try
            {
                _trackChanges = false;
                RowSerializer.DeserializeExtensionRow(stream, columnValues, Table.Columns);
            }
            finally
            {
                _trackChanges = true;
            }
        }

        /// <summary>
        /// Serializes the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <exception cref="System.Exception"></exception>
        public override void Serialize(Stream stream)
        {
            if (Table == null)
                throw new Exception("Table must be specified for extension row.");

            // The specified-properties bytes are written before the column values, which is the
            // same order Deserialize reads them in.
            Utility.Serializer.Serialize(SpecifiedProperties, stream);
            RowSerializer.SerializeExtensionRow(columnValues, Table.Columns, stream);
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Clears the cached RowMod and SysRowID positions so they are looked up again against
            // the deserialized data.
            ResetSystemColumnIndices();
        }

        /// <summary>
        /// Determines whether [is specified] [the specified column name].
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>
        ///   <c>true</c> if [is specified] [the specified column name]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsSpecified(string columnName)
        {
            // A column counts as specified when it holds any value other than null or DBNull. A
            // null value counts only when the column's type is a nullable value type and GetBit
            // reports that column's index as set in SpecifiedProperties. Unknown names and an
            // unbound table return false.
            if (Table == null)
                return false;
            var index = Table.Columns.IndexOf(columnName);

            if (index == -1) return false;

            var value = columnValues[index];
            if (value == DBNull.Value)
                value = null;
            if (value != null)
                return true;

            if (!TypeHelper.IsNullableValueType(Table.Columns[index].DataType))
                return false;

            if (SpecifiedProperties == null)
                return false;

            return GetBit(SpecifiedProperties, index);
        }


        /// <summary>
        /// Gets the get key values delegate.
        /// </summary>
        public override GetKeyValuesDelegate KeyValuesDelegate
        {
            get
            {
                // The delegate reads Table when it is invoked, not when it is built, and casts it
                // to ExtensionTable. Values come through the name indexer, so they follow the same
                // local-or-base lookup.
                if (Table != null)
                {
                    return () =>
                    {
                        return ((ExtensionTable)Table).PrimaryKeyColumns.Select(col => this[col.ColumnName]).ToArray();
                    };
                }

                return base.KeyValuesDelegate;
            }
        }

        /// <summary>
        /// Gets the get key names delegate.
        /// </summary>
        public override GetKeyNamesDelegate KeyNamesDelegate
        {
            get
            {
                if (Table != null)
                {
                    return () =>
                    {
                        return ((ExtensionTable)Table).PrimaryKeyColumns.Select(col => col.ColumnName).ToArray();
                    };
                }
                return base.KeyNamesDelegate;
            }
        }

        /// <summary>
        /// Gets the get keys name value pairs delegate.
        /// </summary>
        public override GetKeysNameValuePairsDelegate KeysNameValuePairsDelegate
        {
            get
            {
                if (Table != null)
                {
                    return () =>
                    {
                        return ((ExtensionTable)Table).PrimaryKeyColumns.Select(col => new KeyValuePair<string, object>(col.ColumnName, this[col.ColumnName])).ToArray();
                    };
                }
                return base.KeysNameValuePairsDelegate;
            }
        }

        private void SetTable(IIceTable table)
        {
            // When the same table is bound again, base.Table is set to null first, so the base
            // setter always receives a table that differs from the current one. The array is then
            // created, or grown to the column count, and never shrunk, so existing values keep
            // their positions. The cached system column indexes are cleared last.
            if (base.Table == table)
                base.Table = null;
            base.Table = table;
            if (columnValues == null)
            {
                columnValues = new object[Table.Columns.Count];
            }
            else if (columnValues.Length < Table.Columns.Count)
            {
                Array.Resize<object>(ref columnValues, Table.Columns.Count);
            }
            ResetSystemColumnIndices();
        }


        private void EnsureIndicesSet()
        {
            // The fast path is taken only when both positions are known and the array exists. With
            // no table, the default layout is used: a new two-element array where RowMod reads
            // slot 0 and SysRowID reads slot 1.
            if (rowModIndex != -1 && sysRowIDIndex != -1 && columnValues != null)
                return;

            if (Table == null)
            {
                if (columnValues == null)
                    columnValues = new object[2];
                sysRowIDIndex = DefaultSysRowIDIndex;
                rowModIndex = DefaultRowModIndex;
                return;
            }
            rowModIndex = Table.Columns.IndexOf("RowMod");
            sysRowIDIndex = Table.Columns.IndexOf("SysRowID");
        }

        private void ResetSystemColumnIndices()
        {
            rowModIndex = -1;
            sysRowIDIndex = -1;
        }
    }
}
