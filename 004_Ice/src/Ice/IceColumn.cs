using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq.Expressions;
using Ice.Extensions;

namespace Ice
{
    /// <summary>
    /// Base description of a row column: a name and CLR type, plus getter and setter expressions
    /// that concrete column kinds supply.
    /// </summary>
    [DebuggerDisplay("ColumnName = {ColumnName}, Type = {DataType}")]
    public abstract class IceColumn
    {
        private readonly string columnName;
        private readonly Type dataType;

        /// <param name="columnName">Name of the column</param>
        /// <param name="dataType">Type of data stored in the column</param>
        protected IceColumn(string columnName, Type dataType)
        {
            this.columnName = columnName;
            this.dataType = dataType;
        }

        /// <summary>
        /// The name of the column. IceDataTable and IceRow column names are PascalCase.
        /// </summary>
        public string ColumnName
        {
            get
            {
                return columnName;
            }
        }

        /// <summary>
        /// The CLR type of values stored in this IceColumn
        /// </summary>
        public Type DataType
        {
            get
            {
                return dataType;
            }
        }

        /// <summary>
        /// Returns true if the column can get values from an IceRow
        /// </summary>
        public abstract bool HasGetter { get; }

        /// <summary>
        /// Returns true if the column can set values on an IceRow
        /// </summary>
        public abstract bool HasSetter { get; }

        /// <summary>
        /// Used in Linq to ADO.Net expression parsing to determine if the provider needs to perform name resolution.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract bool IsMangledColumnName { get; }

        /// <summary>
        /// True if the column is dynamic: created at runtime by the user. Always False for concrete IceColumn types representing static columns in code.
        /// </summary>
        public virtual bool IsDynamic
        {
            get
            {
                return false;
            }
        }

        public static IceColumn Create(System.Reflection.PropertyInfo property)
        {
            return new PropertyIceColumn(property);
        }

        public static IceColumn Create(string columnName, Type dataType)
        {
            return new DynamicIceColumn(columnName, dataType);
        }

        public static IceColumn CreateExtensionColumn(string columnName, Type dataType)
        {
            return new ExtensionColumn(columnName, dataType);
        }

		// DataType argument for extension columns is forced to the underlying DataTable column type to allow proper sql parameter typing
        internal static ExtensionColumn CreateExtensionColumn(string columnName, DataColumn sourceDataColumn, bool isPK)
        {
            Type destDataType;
            // Non-key DateTime columns are widened to DateTime? so an unset value can be passed as
            // a null SQL parameter; key columns keep the exact type.
            if (sourceDataColumn.DataType == typeof(DateTime) && !isPK)
            {
                destDataType = typeof(DateTime?);
            }
            else
            {
                destDataType = sourceDataColumn.DataType;
            }

            return new ExtensionColumn(columnName, destDataType);
        }

        public static IceColumn Create(DataColumn column)
        {
            return new DataRowIceColumn(column);
        }

        protected internal abstract Expression BuildGetterExpression(Expression rowExpression);

        protected internal abstract Expression BuildSetterExpression(Expression rowExpression, Expression valueExpression);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetMangledColumnName()
        {
            // A mangled name is the plain name with "1" appended, for example "Company" becomes
            // "Company1"; an already mangled name is returned as is.
            return IsMangledColumnName ? ColumnName : ColumnName + "1";
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetUnmangledColumnName()
        {
            // Drops the trailing character added by mangling, for example "Company1" becomes
            // "Company"; assumes a mangled name is never empty.
            return IsMangledColumnName ? ColumnName.Substring(0, ColumnName.Length - 1) : ColumnName;
        }

        /// <summary>
        /// Column names match case-insensitively, so "custid" and "CustID" name the same column.
        /// </summary>
        public bool IsThisName(string columnName)
        {
            return ColumnName.Equals(columnName, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsThisName(IceColumn column)
        {
            return ColumnName.Equals(column.ColumnName, StringComparison.OrdinalIgnoreCase);
        }

        public abstract object GetValue(object row);

        public abstract void SetValue<TValue>(object row, TValue value);
    }
}
