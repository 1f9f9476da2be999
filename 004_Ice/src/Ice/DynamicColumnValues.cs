namespace Ice
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using Brironix.Data;

	/// <summary>
	/// Holds the values of a row's dynamic (user-defined) columns, that is the columns a row type
	/// does not declare as properties, by column name regardless of case.
	/// </summary>
	public class DynamicColumnValues
	{
		private readonly Dictionary<string, object> columnValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		/// <summary> The dynamic column values by column name. </summary>
		public Dictionary<string, object> ColumnValuesList
		{
			get { return this.columnValues; }
		}

		/// <summary> A dynamic column is specified once a value has been set for it. </summary>
		public bool IsSpecified(string columnName)
		{
			return this.columnValues.ContainsKey(columnName);
		}

		public object GetValue(string columnName)
		{
			object value;
			return this.columnValues.TryGetValue(columnName, out value) ? value : null;
		}

		public void SetValue(string columnName, object value)
		{
			this.columnValues[columnName] = value;
		}

		/// <summary>
		/// Returns the row's dynamic column values, creating and attaching an empty set first when
		/// the row has none.
		/// </summary>
		public static DynamicColumnValues EnsureRowHasDynamicColumnValues(IDynamicColumnValues row)
		{
			if (row.DynamicColumnValues == null)
			{
				row.DynamicColumnValues = new DynamicColumnValues();
			}

			return row.DynamicColumnValues;
		}

		/// <summary>
		/// A dynamic value of that name wins; otherwise the row's typed column is read. A name that
		/// is neither gives null.
		/// </summary>
		public static object GetDynamicValueOrIceColumnValue(TempRowBase row, string columnName)
		{
			var dynamicValues = ((IDynamicColumnValues)row).DynamicColumnValues;
			object value;
			if (dynamicValues != null && dynamicValues.columnValues.TryGetValue(columnName, out value))
			{
				return value;
			}

			var column = GetTypedColumn(row, columnName);
			return column == null ? null : column.GetValue(row);
		}

		/// <summary>
		/// Writes a typed column of that name when the row has one (converting the value to the
		/// column's type); any other name is kept as a dynamic value.
		/// </summary>
		public static void SetIceColumnValueOrDynamicValue(TempRowBase row, string columnName, object value)
		{
			var column = GetTypedColumn(row, columnName);
			if (column != null && column.HasSetter)
			{
				column.SetValue(row, ConvertToColumnType(value, column.DataType));
				return;
			}

			EnsureRowHasDynamicColumnValues(row).SetValue(columnName, value);
		}

		/// <summary>
		/// Copies the user-defined columns of a client DataRow into the row's dynamic values; the
		/// predicate, when given, picks the columns to copy. DBNull is stored as null.
		/// </summary>
		public static void CopyExtendedFromDataTableToTableSet(DataRow dataRow, IceRow iceRow, Func<string, bool> copyColumnPredicate, List<DataColumn> udColumns)
		{
			foreach (var dataColumn in udColumns)
			{
				if (copyColumnPredicate != null && !copyColumnPredicate(dataColumn.ColumnName))
				{
					continue;
				}

				var value = dataRow[dataColumn];
				iceRow[dataColumn.ColumnName] = value == DBNull.Value ? null : value;
			}
		}

		/// <summary>
		/// Copies the dynamic values of the source row to the target row; only columns the
		/// predicate accepts are copied. Rows without dynamic values copy nothing.
		/// </summary>
		public static void CopyExceptFor(object sourceRow, object targetRow, Func<string, bool> shouldProcessColumn)
		{
			var source = sourceRow as IDynamicColumnValues;
			var target = targetRow as IDynamicColumnValues;
			if (source?.DynamicColumnValues == null || target == null)
			{
				return;
			}

			foreach (var columnValue in source.DynamicColumnValues.columnValues.ToList())
			{
				if (shouldProcessColumn != null && !shouldProcessColumn(columnValue.Key))
				{
					continue;
				}

				EnsureRowHasDynamicColumnValues(target).SetValue(columnValue.Key, columnValue.Value);
			}
		}

		/// <summary>
		/// Compares the dynamic values of two rows. Only names in the using list (when given) and
		/// not in the except-for list are compared. Without a results list the first difference
		/// returns false; with one, every differing name is added to it.
		/// </summary>
		public static bool DynamicColumnsBufferCompare(object fromItem, object toItem, IEnumerable<string> usingList, IEnumerable<string> exceptForList, List<string> resultsList)
		{
			var usingSet = usingList == null ? null : new HashSet<string>(usingList, StringComparer.OrdinalIgnoreCase);
			var exceptSet = exceptForList == null ? null : new HashSet<string>(exceptForList, StringComparer.OrdinalIgnoreCase);

			var equal = true;
			foreach (var columnName in GetDynamicColumnNames(fromItem, toItem))
			{
				if ((usingSet != null && !usingSet.Contains(columnName)) || (exceptSet != null && exceptSet.Contains(columnName)))
				{
					continue;
				}

				if (BufferCompare.TwoObjectsEquals(GetDynamicValue(fromItem, columnName), GetDynamicValue(toItem, columnName), StringComparer.CurrentCultureIgnoreCase))
				{
					continue;
				}

				equal = false;
				if (resultsList == null)
				{
					return false;
				}

				resultsList.Add(columnName);
			}

			return equal;
		}

		/// <summary>
		/// Compares the dynamic values of two rows whose names the selector accepts. Without a
		/// callback a difference returns false; with one, the callback decides: returning false
		/// stops the comparison with a false result, returning true goes on.
		/// </summary>
		public static bool DynamicColumnsBufferCompare(object fromItem, object toItem, Predicate<string> fieldSelector, Func<string, object, object, bool> differenceFound)
		{
			foreach (var columnName in GetDynamicColumnNames(fromItem, toItem))
			{
				if (fieldSelector != null && !fieldSelector(columnName))
				{
					continue;
				}

				var fromValue = GetDynamicValue(fromItem, columnName);
				var toValue = GetDynamicValue(toItem, columnName);
				if (BufferCompare.TwoObjectsEquals(fromValue, toValue, StringComparer.CurrentCultureIgnoreCase))
				{
					continue;
				}

				if (differenceFound == null || !differenceFound(columnName, fromValue, toValue))
				{
					return false;
				}
			}

			return true;
		}

		private static IEnumerable<string> GetDynamicColumnNames(object fromItem, object toItem)
		{
			var fromValues = (fromItem as IDynamicColumnValues)?.DynamicColumnValues;
			var toValues = (toItem as IDynamicColumnValues)?.DynamicColumnValues;

			var names = new List<string>();
			if (fromValues != null)
			{
				names.AddRange(fromValues.columnValues.Keys);
			}

			if (toValues != null)
			{
				names.AddRange(toValues.columnValues.Keys);
			}

			return names.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
		}

		private static object GetDynamicValue(object item, string columnName)
		{
			var values = (item as IDynamicColumnValues)?.DynamicColumnValues;
			return values?.GetValue(columnName);
		}

		private static IceColumn GetTypedColumn(TempRowBase row, string columnName)
		{
			var iceRow = row as IceRow;
			var columns = iceRow?.Table != null ? iceRow.Table.Columns : IceColumnCollection.GetColumns(row.GetType());
			var column = columns[columnName];
			return column == null || column.IsDynamic ? null : column;
		}

		private static object ConvertToColumnType(object value, Type dataType)
		{
			if (value == null || value == DBNull.Value)
			{
				return dataType.IsValueType && Nullable.GetUnderlyingType(dataType) == null ? Activator.CreateInstance(dataType) : null;
			}

			var targetType = Nullable.GetUnderlyingType(dataType) ?? dataType;
			if (targetType.IsInstanceOfType(value))
			{
				return value;
			}

			if (targetType == typeof(Guid))
			{
				return Guid.Parse(value.ToString());
			}

			return value is IConvertible ? Convert.ChangeType(value, targetType) : value;
		}
	}
}
