using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.ComponentModel;
using Ice;

namespace Brironix.Data
{
	/// <summary>
	/// This is a class that is used for internal visualization purposes and should not generally be used otherwise.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class TempTableBaseVisualizationSerializer
	{
		/// <summary>
		/// This is a function that is used for internal visualization purposes and should not generally be used otherwise.
		/// </summary>
		public static void AddRowToTable(DataTable table, IRow row)
		{
			DataRow visRow = table.NewRow();
			// The row is added before it is filled. Null values become DBNull because DataRow does
			// not accept null.
			table.Rows.Add(visRow);

			foreach (DataColumn column in table.Columns)
			{
				object rowValue = row[column.ColumnName];
				if (rowValue == null)
					rowValue = DBNull.Value;

				visRow[column] = rowValue;
			}
		}

		/// <summary>
		/// This is a function that is used for internal visualization purposes and should not generally be used otherwise.
		/// </summary>
		public static DataTable BuildDataTable(IceColumnCollection columns)
		{
			DataTable table = new DataTable();

			foreach (IceColumn column in columns)
			{
				Type dataType = column.DataType;
				// DataColumn does not accept Nullable<T>, so nullable value types are unwrapped.
				// For example, int? becomes int.
				if (!dataType.IsClass)
				{
					Type nonNullable = Nullable.GetUnderlyingType(dataType);
					if (nonNullable != null)
						dataType = nonNullable;
				}

				table.Columns.Add(column.ColumnName, dataType);
			}

			return table;
		}

		/// <summary>
		/// This is a function that is used for internal visualization purposes and should not generally be used otherwise.
		/// </summary>
		public static object Serialize(object tempTable)
		{
			if (tempTable is IIceTable)
				return SerializeIceTable((IIceTable) tempTable);

			// Any other object must implement IList and derive from TempTableBase<>, or the cast
			// or the type search throws.
			return SerializeTempTable((IList) tempTable);
		}

		private static DataTable SerializeIceTable(IIceTable iceTable)
		{
			DataTable table = BuildDataTable(iceTable.Columns);
			table.TableName = iceTable.TableName;

			foreach (IceRow row in iceTable)
			{
				AddRowToTable(table, row);
			}

			return table;
		}

		private static object SerializeTempTable(IList tempTable)
		{
			Type rowType = GetRowType(tempTable);

			if (!typeof(TempRowBase).IsAssignableFrom(rowType))
			{
				// For row types that cannot be shown, a message string is returned instead of a
				// table.
				return
					"The rows must derive off of Brironix.Data.TempRowBase to be shown. In most cases, you can simply modify your row type to derive off of Brironix.Data.TempRowBase.";
			}

			DataTable table = BuildDataTable(IceColumnCollection.GetColumns(rowType));
			table.TableName = tempTable.GetType().Name;

			// OfType skips null entries.
			foreach (TempRowBase row in tempTable.OfType<TempRowBase>())
			{
				AddRowToTable(table, row);
			}

			return table;
		}

		private static Type GetRowType(object tempTable)
		{
			return GetTempTableType(tempTable).GetGenericArguments().First();
		}

		private static Type GetTempTableType(object tempTable)
		{
			for (Type type = tempTable.GetType(); type != null; type = type.BaseType)
			{
				// The match is on the simple name only, which includes the generic arity
				// ("TempTableBase`1"). Any type with that name matches, whatever its namespace.
				if (type.Name == typeof(TempTableBase<>).Name)
					return type;
			}

			throw new InvalidOperationException("The instance must be derived off of TempTableBase<>.");
		}
	}
}
