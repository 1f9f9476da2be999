using System.Data;
using System.ComponentModel;
using Ice;

namespace Brironix.Data
{
	/// <summary>
	/// This is a class that is used for internal visualization purposes and should not generally be used otherwise.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class TempRowBaseVisualizationSerializer
	{
		/// <summary>
		/// This is a function that is used for internal visualization purposes and should not generally be used otherwise.
		/// </summary>
		public static DataTable Serialize(TempRowBase row)
		{
			DataTable table = TempTableBaseVisualizationSerializer.BuildDataTable(GetColumnsForRow(row));
			table.TableName = row.GetType().Name;
			TempTableBaseVisualizationSerializer.AddRowToTable(table, row);

			return table;
		}

		private static IceColumnCollection GetColumnsForRow(TempRowBase row)
		{
			// A row that is also an IceRow uses its table's columns, which can differ from the
			// columns found by reflecting on the row type.
			IceRow iceRow = row as IceRow;

			if (iceRow == null)
				return IceColumnCollection.GetColumns(row.GetType());

			return iceRow.Table.Columns;
		}
	}
}
