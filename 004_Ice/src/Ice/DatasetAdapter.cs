namespace Ice
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using Brironix.Data;

	using Ice.ExtendedData;

	/// <summary>
	/// Copies data between ADO.NET DataSets/DataTables (the client's contract datasets) and
	/// tablesets/tables. Tables and columns are matched by name; a DataTable column marked as
	/// user-defined travels as a dynamic (UD) column of the row.
	/// </summary>
	public static class DatasetAdapter
	{
		/// <summary>
		/// Nullable&lt;T&gt; gives T, any other type itself (DataColumns cannot hold nullable types).
		/// </summary>
		public static Type GetUnderlyingType(Type type)
		{
			return Nullable.GetUnderlyingType(type) ?? type;
		}

		/// <summary>
		/// Adds the rows of every tableset table to the DataSet table of the same name; tables the
		/// DataSet does not have are skipped.
		/// </summary>
		public static void Copy(IceTableset source, DataSet target)
		{
			foreach (var table in source.Tables)
			{
				var dataTable = target.Tables[table.TableName];
				if (dataTable != null)
				{
					CopyTable(table, dataTable);
				}
			}
		}

		/// <summary>
		/// Adds the rows of every DataSet table to the tableset table of the same name. Deleted
		/// DataRows are skipped; with onlyChangedRows, rows that are unchanged (no RowMod and
		/// DataRowState.Unchanged) are skipped too.
		/// </summary>
		public static void Copy(DataSet source, IceTableset target, bool onlyChangedRows)
		{
			foreach (var table in target.Tables)
			{
				var dataTable = source.Tables[table.TableName];
				if (dataTable != null)
				{
					CopyTable(dataTable, table, onlyChangedRows);
				}
			}
		}

		public static void CopyDataTableToTSTable<TRow>(DataTable source, IceTable<TRow> target)
			where TRow : IceRow, new()
		{
			CopyTable(source, target, false);
		}

		public static void CopyTSTableToDataTable<TRow, TDataTable>(IceTable<TRow> source, TDataTable target)
			where TRow : IceRow, new()
			where TDataTable : DataTable
		{
			CopyTable(source, target);
		}

		/// <summary>
		/// DataTable to table, copying for each row only the columns that hold a value other than
		/// DBNull and the column's default, so the rows sent carry only the fields that were set.
		/// </summary>
		public static void CopySparsely<TRow>(DataTable source, IceTable<TRow> target)
			where TRow : IceRow, new()
		{
			foreach (var dataRow in source.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
			{
				var setColumns = source.Columns.Cast<DataColumn>()
					.Where(c => !dataRow.IsNull(c) && !Equals(dataRow[c], c.DefaultValue))
					.Select(c => c.ColumnName)
					.ToList();

				var row = new TRow();
				CopyRow(dataRow, row, setColumns);
				target.Add(row);
			}
		}

		/// <summary>
		/// Table to DataTable, copying for each row only the columns the selector names.
		/// </summary>
		public static void CopySparsely<TRow>(IceTable<TRow> source, DataTable target, Func<TRow, IEnumerable<string>> fieldSelector)
			where TRow : IceRow, new()
		{
			foreach (var row in source)
			{
				var dataRow = target.NewRow();
				var fields = fieldSelector(row).ToList();
				foreach (var column in row.Table.Columns.Where(c => fields.Contains(c.ColumnName, StringComparer.OrdinalIgnoreCase)))
				{
					if (target.Columns.Contains(column.ColumnName))
					{
						dataRow[column.ColumnName] = column.GetValue(row) ?? DBNull.Value;
					}
				}

				target.Rows.Add(dataRow);
			}
		}

		private static void CopyTable(DataTable source, IIceTable target, bool onlyChangedRows)
		{
			var columnNames = source.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
			var extendedDataCopier = new ExtendedDataCopier(source, target.SystemCode, target.TableName);

			foreach (var dataRow in source.Rows.Cast<DataRow>())
			{
				if (dataRow.RowState == DataRowState.Deleted)
				{
					continue;
				}

				if (onlyChangedRows && dataRow.RowState == DataRowState.Unchanged
					&& (!source.Columns.Contains("RowMod") || string.IsNullOrEmpty(dataRow["RowMod"] as string)))
				{
					continue;
				}

				var row = target.NewRow();
				if (dataRow.GetType() == typeof(DataRow))
				{
					CopyRow(dataRow, row, columnNames);
				}
				else
				{
					BufferCopy.CopyUsing(dataRow, row, extendedDataCopier, columnNames);
				}

				target.Add(row);
			}
		}

		private static void CopyTable(IIceTable source, DataTable target)
		{
			foreach (IceRow row in source)
			{
				var dataRow = target.NewRow();
				if (dataRow.GetType() == typeof(DataRow))
				{
					foreach (var column in source.Columns)
					{
						if (target.Columns.Contains(column.ColumnName))
						{
							dataRow[column.ColumnName] = column.GetValue(row) ?? DBNull.Value;
						}
					}
				}
				else
				{
					BufferCopy.Copy(row, dataRow);
				}

				CopyDynamicColumns(row, dataRow);
				target.Rows.Add(dataRow);
			}
		}

		/// <summary>
		/// A UD value goes to the DataTable column of that name; a missing column is added and
		/// marked as user-defined, so copying the DataTable back keeps it a UD value.
		/// </summary>
		private static void CopyDynamicColumns(IceRow row, DataRow dataRow)
		{
			var dynamicColumnValues = row.GetDynamicColumnValues();
			if (dynamicColumnValues == null)
			{
				return;
			}

			var table = dataRow.Table;
			foreach (var columnValue in dynamicColumnValues.ColumnValuesList)
			{
				if (!table.Columns.Contains(columnValue.Key))
				{
					var column = table.Columns.Add(columnValue.Key, columnValue.Value == null ? typeof(string) : GetUnderlyingType(columnValue.Value.GetType()));
					column.ExtendedProperties[ExtendedDataManager.UserDefinedColumnAttribute] = true;
				}

				dataRow[columnValue.Key] = columnValue.Value ?? DBNull.Value;
			}
		}

		/// <summary>
		/// Copies the named columns of a DataRow into a row by name: typed columns through the row's
		/// columns, user-defined DataTable columns into its UD values. DBNull becomes null.
		/// </summary>
		private static void CopyRow(DataRow dataRow, IceRow row, IEnumerable<string> columnNames)
		{
			foreach (var columnName in columnNames)
			{
				var dataColumn = dataRow.Table.Columns[columnName];
				var value = dataRow[dataColumn];
				row[columnName] = value == DBNull.Value ? null : value;
			}
		}
	}
}
