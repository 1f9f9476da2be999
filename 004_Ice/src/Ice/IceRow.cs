/*
 * Abstract base for data-contract rows carrying a state code in RowMod, a SysRowID, and a
 * SpecifiedProperties bit mask with one bit per column index for values that were set. Access by
 * index or by IceColumn goes through the column's getter and setter. It uses the owning table's
 * columns when the row is attached, and otherwise the columns reflected from the row type. A row
 * belongs to at most one table. UserDefinedColumns carries dynamic column values through
 * serialization as name and value pairs.
 */
using Ice.ExtendedData;
using Ice.Lib;
using Brironix.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Ice
{
    [DataContract]
    public abstract class IceRow : TempRowBase, IRowWithRowMod
    {
        /// <summary>
        /// Codes stored in RowMod; the empty code means unchanged, and IceRowExtensions matches it
        /// with IsNullOrEmpty.
        /// </summary>
        public const string ROWSTATE_ADDED = "A";
        public const string ROWSTATE_UPDATED = "U";
        public const string ROWSTATE_DELETED = "D";
        public const string ROWSTATE_UNCHANGED = "";

        /// <summary>
        /// The name of the column which contains the bit mask of non-specified properties (previously called 'SpecifiedProperties')
        /// </summary>
        internal const string SPECIFIED_PROPERTY_COLUMN_NAME = "SpecifiedProperties";

        /// <summary>
        /// The name of the column which contains the list of user defined (aka dynamic) properties
        /// </summary>
        internal const string UDCOLUMNS_PROPERTY_COLUMN_NAME = "UserDefinedColumns";

        /// <summary>
        /// The table this row belongs to.
        /// </summary>
        private IIceTable table;
        
        [DataMember]
        public abstract string RowMod { get; set; }

        [DataMember]
        public abstract Guid SysRowID { get; set; }

        [DataMember]
        public abstract byte[] SpecifiedProperties { get; set; }

        /// <summary>
        /// When false, SetSpecifiedProperty leaves the bit mask untouched, so values can be written
        /// without being marked as specified.
        /// </summary>
        protected bool _trackChanges = true;
        
        public IceRow() { }

        public IceRow(IIceTable table)
        {
            this.table = table;
        }

        public virtual object this[int columnIndex]
        {
            get
            {
                // Attached rows use the table's columns, which may differ from those reflected
                // from the row type.
                IceColumnCollection columns = GetIceColumns();
                IceColumn column = columns[columnIndex];
                return column.GetValue(this);
            }
            set
            {
                IceColumnCollection columns = GetIceColumns();
                IceColumn column = columns[columnIndex];
                column.SetValue(this, value);
            }
        }

        public virtual object this[IceColumn column]
        {
            get
            {
                return column.GetValue(this);
            }
            set
            {
                column.SetValue(this, value);
            }
        }
        
        public abstract void Serialize(Stream stream);

        public abstract void Deserialize(Stream stream);

        protected void SetSpecifiedProperty(int index, bool value)
        {
            if (_trackChanges)
            {
                SetBit(SpecifiedProperties, index, value);
            }
        }

        protected void CreateSpecificProperties(int numberOfColumns)
        {
            // Replaces any existing mask with an all-zero one, so every column starts out as not
            // specified.
            SpecifiedProperties = CreateColumnBitMask(numberOfColumns);
        }

        /// <summary>
        /// Gets the column index of the column with the provided name
        /// </summary>
        /// <remarks>This should be overriden by any BAM that allows
        /// runtime extension of datasets, since those datasets could
        /// have more columns at runtime than at compile timeObject.
        /// </remarks>
        /// <param name="columnName">Name"</param>
        /// <returns>Column index</returns>
        public virtual int GetColumnIndex(string columnName)
        {
            // The base implementation returns 0 for any name.
            return 0;
        }

        public virtual bool IsSpecified(int index)
        {
            return GetBit(SpecifiedProperties, index);
        }

        public virtual bool IsSpecified(string columnName)
        {
            // Looks up the type's reflected columns, not the table's, so a name known only to the
            // attached table reports false.
            int index = IceColumnCollection.GetColumns(GetType()).IndexOf(columnName);
            return index == -1 ? false : GetBit(SpecifiedProperties, index);
        }

        public virtual GetKeyValuesDelegate KeyValuesDelegate
        {
            // The base row has no keys; each read returns a delegate that yields an empty array.
            get { return () => new object[] { }; }
        }

        public virtual GetKeyNamesDelegate KeyNamesDelegate
        {
            get { return () => new string[] { }; }
        }

        public virtual GetKeysNameValuePairsDelegate KeysNameValuePairsDelegate
        {
            get { return () => new KeyValuePair<string, object>[] { }; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public virtual IIceTable Table
        {
            get
            {
                return table;
            }
            internal set
            {
                // A row can join a table only while detached. Setting null detaches it, after
                // which it can be assigned again.
                if (value != null && table != null)
                {
                    throw new InvalidOperationException(Brironix.ServiceModel.Resources.Strings.IceRowCanNotBeAddedToAnotherTable);
                }

                table = value;
            }
        }

        public virtual string GetSchemaName()
        {
            return "";
        }

        public virtual string GetDatabaseTableName()
        {
            return "";
        }

        public virtual string GetTableName()
        {
            return null;
        }

        public virtual IList<TRow> GetChildRows<TRow>(Ice.Tableset.TableRelation childRelation)
        {
            // Casting to object forces a reference comparison, so the relation's parent must be
            // this exact table instance; otherwise ArgumentException is thrown.
            if ((object)childRelation.ParentTable != (object)table)
            {
                throw new ArgumentException("", "childRelation");
            }

            // The base row returns an empty array of children.
            return new TRow[] { };
        }
        
        public virtual void InitializeRow()
        {
            IceDbHostInfo.DbHost.InitializeRow(this);
        }

        private IceColumnCollection GetIceColumns()
        {
            if (Table == null)
            {
                return IceColumnCollection.GetColumns(GetType());
            }

            return Table.Columns;
        }

        #region User Defined Columns Property

        [DataMember]
        internal UserDefinedColumnList UserDefinedColumns
        {
            get
            {
                // Built fresh on each read from the dynamic column values, so changes to the
                // returned list do not reach the row.
                UserDefinedColumnList list = new UserDefinedColumnList();
                DynamicColumnValues dynamicColumnValues = GetDynamicColumnValues();
                if (dynamicColumnValues != null)
                {
                    foreach (KeyValuePair<string, object> columnValue in dynamicColumnValues.ColumnValuesList)
                    {
                        list.Add(columnValue.Key, columnValue.Value);
                    }
                }
                return list;
            }
            set
            {
                if (value != null)
                {
                    foreach (var keyValuePair in value)
                    {
                        // Values are written through the string indexer, and DBNull is stored as
                        // null. A null list is ignored.
                        this[keyValuePair.Key] = keyValuePair.Value == System.DBNull.Value ? null : keyValuePair.Value;
                    }
                }
            }
        }

        #endregion User Defined Columns Property

        #region BitMask Utilities

        internal static byte[] CreateColumnBitMask(int numberOfColumns)
        {
            // Integer division plus one byte: 7 columns take 1 byte, 8 or 10 take 2, and 16 take
            // 3, so index numberOfColumns - 1 always fits.
            int numberOfBytesNeeded = (numberOfColumns / 8) + 1; //Add one byte to guarentee enough space
            return new byte[numberOfBytesNeeded];
        }

        internal static void SetBit(byte[] bytes, int index, bool value)
        {
            //Allow unspecified properties arrays from older client serializations
            if (bytes == null)
            {
                // With no mask, every bit write is dropped.
                return;
            }

            // Bit i lives in byte i/8 at position i%8; index 10 is bit 2 of byte 1.
            int offset = index / 8;
            int bitIndex = index % 8;
            if (value)
            {
                bytes[offset] = (byte)(bytes[offset] | (1 << bitIndex));
            }
            else
            {
                // Clears the bit: b ^ m flips it, and b & (b ^ m) keeps every other bit. With b =
                // 0110 and m = 0100, the result is 0010.
                bytes[offset] &= (byte)(bytes[offset] ^ (1 << bitIndex));
            }
        }

        internal static bool GetBit(byte[] bytes, int index)
        {
            //Allow unspecified properties arrays from older client serializations
            if (bytes == null)
            {
                // A missing mask reports every property as specified.
                return true;
            }

            int offset = index / 8;
            int bitIndex = index % 8;
            byte mask = (byte)(1 << bitIndex);
            // An index past the end of the mask throws IndexOutOfRangeException.
            return (bytes[offset] & mask) == mask;
        }

        #endregion BitMask Utilities
    }
}
