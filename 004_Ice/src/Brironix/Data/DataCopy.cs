using System;
using System.Linq;
using Brironix.ServiceModel;
using Ice;
using Ice.Extensions;

namespace Brironix.Data
{
	/// <summary>
	/// Copies the contents of one Dataset to another.
	/// </summary>
	public class DataCopy
	{
		/// <summary>
		/// Copies the contents of a source TableSet into another TableSet.  This method only copies the values.  The TableSets must have the same structure.
		/// </summary>
		/// <param name="sourceTableset">The source tableset with the desired contents.</param>
		/// <param name="targetTableset">The target tableset that you want to be updated with the source contents.</param>
		public static void CopyTableset(IceTableset sourceTableset, IceTableset targetTableset)
		{
			// Only target tables that have a source table with the same system code and name,
			// compared case-insensitively, are refilled. Other target tables are left unchanged.
			foreach (IIceTable targetTable in targetTableset.Tables)
			{
				IIceTable sourceTable = sourceTableset.Tables.FirstOrDefault(tbl => tbl.SystemCode.Equals(targetTable.SystemCode, StringComparison.OrdinalIgnoreCase) && tbl.TableName.Equals(targetTable.TableName, StringComparison.OrdinalIgnoreCase));

				if (sourceTable != null)
					CopyTable(sourceTable, targetTable);
			}

			// Every source extension table is copied. The matching target extension table is
			// created first if it is missing, so the target gains any extension tables the source
			// has.
			foreach (ExtensionTable sourceTable in sourceTableset.ExtensionTables)
			{
				ExtensionTable targetTable = ExtensionTableBuilder.EnsureExtensionTableCreated(sourceTable, targetTableset);
				CopyTable(sourceTable, targetTable);
			}
		}

		/// <summary>
		/// Copies the contents of a source TableSet into another TableSet.  This method only copies the values.  The TableSets must have the same structure.
		/// </summary>
		/// <param name="sourceTable">The source table with the desired contents.</param>
		/// <param name="targetTable">The target table that you want to be updated with the source contents.</param>
		public static void CopyTable(IIceTable sourceTable, IIceTable targetTable)
		{
			// Full row copy with a column filter that accepts every column.
			CopyTable(
				sourceTable,
				targetTable,
				true,
				_ => __ => true);
		}

		/// <summary>
		/// Copies the contents of a source table into another table.  This method only copies the values that are passed in the usingList.  The TableSets must have the same structure.
		/// </summary>
		/// <param name="sourceTable">The source table with the desired contents.</param>
		/// <param name="targetTable">The target table that you want to be updated with the source contents.</param>
		/// <param name="usingList">Only columns that match on the source and target and in the using list will be copied.</param>
		public static void CopyTableUsing(IIceTable sourceTable, IIceTable targetTable, params string[] usingList)
		{
			// Only columns named in usingList are copied. The same filter is used for every row.
			CopyTable(
				sourceTable,
				targetTable,
				false,
				targetRow =>
					BufferCopy.GetCopyUsingColumnPredicate(
						targetRow,
						usingList: usingList));
		}

		/// <summary>
		/// Copies the contents of a source TableSet into another TableSet.  This method only copies the values that are NOT passed in the exceptForList.  The TableSets must have the same structure.
		/// </summary>
		/// <param name="sourceTable">The source table with the desired contents.</param>
		/// <param name="targetTable">The target table that you want to be updated with the source contents.</param>
		/// <param name="exceptForList">Only columns that match on the source and target and not in the exceptFor list will be copied.</param>
		public static void CopyTableExceptFor(IIceTable sourceTable, IIceTable targetTable, params string[] exceptForList)
		{
			CopyTable(
				sourceTable,
				targetTable,
				false,
				targetRow =>
					BufferCopy.GetCopyExceptForColumnPredicate(
						targetRow,
						exceptForList));
		}

		/// <summary>
		/// The target is always cleared first, so after the copy it holds exactly one new row for
		/// each source row, in source order. An empty source leaves an empty target.
		/// </summary>
		private static void CopyTable(
			IIceTable sourceTable,
			IIceTable targetTable,
			bool fullRowCopy,
			Func<object, Func<string, bool>> copyColumnPredicateCreatorFunc)
		{
			targetTable.Clear();

			Action<object, object, Func<string, bool>> rowCopyAction = null;
			Func<string, bool> copyColumnPredicate = null;

			for (int i = 0; i < sourceTable.Count; i++)
			{
				object srcRow = sourceTable[i];
				IceRow tgtRow = targetTable.NewRow();

				// Each new row is added to the target before its values are copied, so the copier
				// and filter are built from a row that already belongs to the target table.
				targetTable.Add(tgtRow);

				// The copier and column filter are built once from the first row pair and reused
				// for all rows, so every source row must have the same type as the first.
				if (rowCopyAction == null)
				{
					rowCopyAction = BufferCopy.GetRowCopier(srcRow, tgtRow, fullRowCopy);
					copyColumnPredicate = copyColumnPredicateCreatorFunc(tgtRow);
				}

				rowCopyAction(srcRow, tgtRow, copyColumnPredicate);
			}
		}
	}
}
