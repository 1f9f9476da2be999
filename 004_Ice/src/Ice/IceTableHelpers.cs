namespace Ice
{
	using Ice.Extensions;

	/// <summary>
	/// Helpers shared by the readers that fill tables row by row.
	/// </summary>
	internal static class IceTableHelpers
	{
		/// <summary>
		/// Creates an empty row of the table's row type, not yet added to the table. Rows of an
		/// extension table are bound to that table, which defines their columns.
		/// </summary>
		public static IceRow CreateNewIceRow(IIceTable table)
		{
			var extensionTable = table as ExtensionTable;
			if (extensionTable != null)
			{
				return new ExtensionRow(extensionTable);
			}

			return table.NewRow();
		}
	}
}
