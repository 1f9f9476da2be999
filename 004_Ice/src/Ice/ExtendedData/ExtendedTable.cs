using System;

namespace Ice.ExtendedData
{
    /// <summary>
    /// Represents an extended partner for an IceTable.  In BAQ terms
    /// the ExtendedTable is the equivalent of a Child Table.
    /// </summary>
    public class ExtendedTable
    {
        /// <summary>
        /// Extended table names are the base name plus this suffix, for example "Part" becomes
        /// "Part_UD".
        /// </summary>
        public const string Suffix = "_UD";

        public static string GetExtendedTableNameFromBase(string baseTableName)
        {
            return baseTableName + ExtendedTable.Suffix;
        }

        /// <summary>
        /// The IceColumns.  In theory this is the complete list
        /// of columns, but we may allow overrides later on so that
        /// a particular version of the extended table may
        /// support only a subset of the columns defined for the table.
        /// Right now we do not support such overrides.
        /// </summary>
        protected IceColumnCollection iceColumns;

        /// <summary>
        /// A List of ExtendedColumns supported by the table.
        /// </summary>
        protected ExtendedColumn[] columnList;

        /// <summary>
        /// Returns true if the table has the specifed column
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public virtual bool HasColumn(string columnName)
        {
            // The base class reports no columns; derived tables override this.
            return false;
        }

        /// <summary>
        /// The IceColumns.  In theory this is the complete list
        /// of columns, but we may allow overrides later on so that
        /// a particular version of the extended table may
        /// support only a subset of the columns defined for the table.
        /// Right now we do not support such overrides.
        /// </summary>
        public virtual IceColumnCollection IceColumns
        {
            get { return this.iceColumns; }
        }

        /// <summary>
        /// A List of ExtendedColumns supported by the table.
        /// </summary>
        public virtual ExtendedColumn[] ColumnList
        {
            get { return this.columnList; }
        }

        /// <summary>
        /// Strips the last Suffix.Length characters without checking them, so the name must end in
        /// "_UD". For example "Part_UD" gives "Part". A name shorter than the suffix makes
        /// Substring throw.
        /// </summary>
        public static string GetBaseTableName(string userTableName)
        {
            return userTableName.Substring(0, userTableName.Length - ExtendedTable.Suffix.Length);
        }

        /// <summary>
        /// Columns every extended table carries: the link to the base row and the revision stamp.
        /// </summary>
        public class SystemColumns
        {
            public static readonly IceColumnCollection Columns;

            public static IceColumn ForeignSysRowID;
            public static IceColumn UD_SysRevID;
            static SystemColumns()
            {
                ForeignSysRowID = IceColumn.Create("ForeignSysRowID", typeof(Guid));
                UD_SysRevID = IceColumn.Create("UD_SysRevID", typeof(Byte[]));

                Columns = new IceColumnCollection();
                Columns.Add(ForeignSysRowID);
                Columns.Add(UD_SysRevID);
            }

            /// <summary>
            /// Matches by column name only.
            /// </summary>
            public static bool IsSystemColumn(IceColumn column)
            {
                return SystemColumns.Columns.Contains(column.ColumnName);
            }

            public static bool IsSystemColumn(string columnName)
            {
                return SystemColumns.Columns.Contains(columnName);
            }
        }

    }
}
