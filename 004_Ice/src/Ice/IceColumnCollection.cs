/*
 * Holds the ordered set of IceColumn objects that describe a row's shape, and finds them by index
 * or by name, ignoring case, including a mangled or unmangled form of the name. A collection
 * starts from an empty list, from a DataTable's columns, or from a row type. For a row type, the
 * list is fetched from IceColumnListBuilder on first access through Columns. GetColumns(object)
 * picks the source from a row's runtime type, and IceRow uses GetColumns(Type) when it has no
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ice.Extensions;

namespace Ice
{
    public class IceColumnCollection : IEnumerable<IceColumn>
    {
        /// <summary>
        /// Null after construction from a row type until Columns loads it. Add and Remove write
        /// this field directly only after Contains has forced Columns to fill it.
        /// </summary>
        private IList<IceColumn> columns;
        private readonly Type rowType;

        public IceColumnCollection()
        {
            columns = new List<IceColumn>();
        }

        private IceColumnCollection(Type rowType)
        {
            this.rowType = rowType;
        }

        private IceColumnCollection(DataTable table)
        {
            columns = IceColumnListBuilder.GetColumns(table);
        }

        public static IceColumnCollection GetColumns(Type rowType)
        {
            return new IceColumnCollection(rowType);
        }

        public static IceColumnCollection GetColumns(DataTable table)
        {
            return new IceColumnCollection(table);
        }

        /// <summary>
        /// A row attached to a table uses that table's columns; a detached row falls back to the
        /// columns reflected from the ExtensionRow type.
        /// </summary>
        internal static IceColumnCollection GetColumns(ExtensionRow row)
        {
            return row.Table?.Columns ?? GetColumns(typeof(ExtensionRow));
        }

        /// <summary>
        /// Only exact runtime types match the branches: subclasses of ExtensionRow or DataRow, and
        /// DataRows without a table, are resolved by their type. A null item throws when GetType is
        /// called.
        /// </summary>
        internal static IceColumnCollection GetColumns(object item)
        {
            IceColumnCollection columns = null;

            Type type = item.GetType();

            if (type == typeof(ExtensionRow))
            {
                columns = GetColumns((ExtensionRow)item);
            }

            if (type == typeof(DataRow))
            {
                DataTable table = ((DataRow)item).Table;

                if (table != null)
                {
                    columns = GetColumns(table);
                }
            }

            return columns ?? GetColumns(type);
        }

        /// <summary>
        /// Loads lazily, once per instance; the builder caches the list per type.
        /// </summary>
        private IList<IceColumn> Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = IceColumnListBuilder.GetColumns(rowType);
                }
                return columns;
            }
        }

        /// <summary> The number of columns </summary>
        public int Count
        {
            get
            {
                return Columns.Count;
            }
        }

        /// <summary>
        /// Names must be unique without regard to case, so adding "amount" when "Amount" exists
        /// throws ArgumentException.
        /// </summary>
        public void Add(IceColumn column)
        {
            if (Contains(column.ColumnName))
            {
                throw new ArgumentException(Brironix.ServiceModel.Resources.Strings.IceColumnAlreadyExists(column.ColumnName), "column");
            }

            columns.Add(column);
        }

        public void AddRange(IEnumerable<IceColumn> columns)
        {
            foreach (IceColumn column in columns)
            {
                Add(column);
            }
        }

        /// <summary>
        /// Skips names already present instead of throwing, including repeats within the input
        /// after the first one is added.
        /// </summary>
        public void AddRangeWithCheck(IEnumerable<IceColumn> columns)
        {
            foreach (IceColumn column in columns)
            {
                if (!Contains(column.ColumnName))
                {
                    Add(column);
                }
            }
        }

        /// <summary>
        /// The presence check is by name, ignoring case, but removal uses the column object itself,
        /// so only an equal entry in the list is taken out.
        /// </summary>
        public void Remove(IceColumn column)
        {
            if (Contains(column.ColumnName))
            {
                columns.Remove(column);
            }
        }

        /// <summary> Check for the existence of a column. </summary>
        /// <param name="columnName">The build column name</param>
        /// <returns>True if the table contains it, false otherwise.</returns>
        public bool Contains(string columnName)
        {
            return IndexOf(columnName) >= 0;
        }

        /// <summary> Gets the private columns enumerator </summary>
        /// <returns>Columns enumerator</returns>
        public IEnumerator<IceColumn> GetEnumerator()
        {
            return Columns.GetEnumerator();
        }

        /// <summary>Gets the actual dataset column with the provided name</summary>
        /// <param name="columnName">The column name to find.</param>
        /// <returns>DataSetColumn</returns>
        public IceColumn this[string columnName]
        {
            get
            {
                // Returns the first match ignoring case, or null when no column has that name.
                return Columns.Where(column => string.Equals(column.ColumnName, columnName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }
        }

        public IceColumn this[string columnName, bool searchForMangledNames]
        {
            get
            {
                // With mangled search on, a mangled column named "Amount1" also answers to
                // "Amount", because GetUnmangledColumnName drops the last character.
                return searchForMangledNames
                    ? Columns.Where(column => string.Equals(column.ColumnName, columnName, StringComparison.OrdinalIgnoreCase) ||
                                              (column.IsMangledColumnName &&
                                               string.Equals(column.GetUnmangledColumnName(), columnName, StringComparison.OrdinalIgnoreCase))).FirstOrDefault()
                    : this[columnName];
            }
        }

        public IceColumn GetMatchingColumn(IceColumn searchColumn)
        {
            IceColumn matchingColumn = this[searchColumn.ColumnName];

            // Falls back to the other form of the name: a non-mangled "Amount" searches for
            // "Amount1", and a mangled "Amount1" searches for "Amount".
            if (matchingColumn == null)
            {
                if (searchColumn.IsMangledColumnName)
                {
                    string unmangledColumnName = searchColumn.GetUnmangledColumnName();
                    matchingColumn = this[unmangledColumnName];
                }
                else
                {
                    string mangledColumnName = searchColumn.GetMangledColumnName();
                    matchingColumn = this[mangledColumnName];
                }
            }

            return matchingColumn;
        }

        public IceColumn this[int columnIndex]
        {
            get { return Columns[columnIndex]; }
        }

        /// <summary> Gets the column index of the column with the provided name </summary>
        /// <param name="columnName">The name of the column to find</param>
        /// <returns>The column index of the column with the provided name</returns>
        public int IndexOf(string columnName)
        {
            // Linear scan using the same comparison as the name indexer, so Contains, Add and
            // lookups agree; -1 means not found.
            for (int i = 0; i < Columns.Count; i++)
            {
                if (string.Equals(Columns[i].ColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary> Gets the private columns enumerator </summary>
        /// <returns>Columns enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Clears through Columns, which forces a lazy list to load before it is emptied.
        /// </summary>
        internal void Clear()
        {
            Columns.Clear();
        }
    }
}
