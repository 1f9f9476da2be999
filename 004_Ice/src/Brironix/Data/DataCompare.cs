using System;
using System.Collections.Generic;
using System.Linq;
using Ice;
using Ice.Extensions;

namespace Brironix.Data
{
	/// <summary>
	/// Compares two Datasets
	/// </summary>
	public class DataCompare
	{
		/// <summary>
		/// Compares the contents of two tablesets to determine if they are equal
		/// </summary>
		/// <param name="sourceTableset">the source tableset to compare</param>
		/// <param name="targetTableset">the target tableset to compare</param>
		/// <returns>True if the tablesets are equal</returns>
		public static bool CompareTableset(IceTableset sourceTableset, IceTableset targetTableset)
		{
			// Extension tables are counted first; a differing count means one side has a table the
			// other lacks, so the sets cannot match.
			if (sourceTableset.ExtensionTables.Count != targetTableset.ExtensionTables.Count)
				return false;

			foreach (IIceTable targetTable in targetTableset.Tables)
			{
				// Tables are matched on system code and table name, both compared ordinal and
				// case-insensitive. A target table with no source match is skipped, not treated as
				// a difference.
				IIceTable sourceTable = sourceTableset.Tables.FirstOrDefault(tbl => tbl.SystemCode.Equals(targetTable.SystemCode, StringComparison.OrdinalIgnoreCase) && tbl.TableName.Equals(targetTable.TableName, StringComparison.OrdinalIgnoreCase));
				if (sourceTable != null && !CompareTable(sourceTable, targetTable))
					return false;
			}

			// Extension tables are checked from the source side. A source extension table missing
			// from the target makes the sets unequal, which the standard table loop does not do.
			foreach (ExtensionTable sourceTable in sourceTableset.ExtensionTables)
			{
				ExtensionTable targetTable = targetTableset.ExtensionTables.GetExtensionTable(sourceTable.SystemCode, sourceTable.TableName);
				if (targetTable == null)
					return false;

				if (!CompareTable(sourceTable, targetTable))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Compares the contents of two tables to determine if they are equal
		/// </summary>
		/// <param name="sourceTable">the source table to compare</param>
		/// <param name="targetTable">the target table to compare</param>
		/// <param name="result">If different then indicates the fields that are different on each row</param>
		/// <returns>True if the tables are equal</returns>
		public static bool CompareTable(IIceTable sourceTable, IIceTable targetTable, SortedDictionary<int, List<string>> result = null)
		{
			return CompareTable(sourceTable, targetTable, null, null, result);
		}

		/// <summary>
		/// Compares the contents of two tables using only the columns specified in a UsingList to determine if they are equal
		/// </summary>
		/// <param name="sourceTable">the source table to compare</param>
		/// <param name="targetTable">the target table to compare</param>
		/// <param name="usingList">When called, the only elements on each row object that are evaluated are based on the values listed in the UsingList</param>
		/// <returns>True if the tables are equal</returns>
		public static bool CompareTableUsing(IIceTable sourceTable, IIceTable targetTable, params string[] usingList)
		{
			List<string> _usingList = new List<string>(usingList);
			return CompareTable(sourceTable, targetTable, _usingList, null);
		}

		/// <summary>
		/// Compares the contents of two tables using only the columns specified in a UsingList to determine if they are equal
		/// </summary>
		/// <param name="sourceTable">the source table to compare</param>
		/// <param name="targetTable">the target table to compare</param>
		/// <param name="usingList">When called, the only elements on each row object that are evaluated are based on the values listed in the UsingList</param>
		/// <param name="result">If the tables are different, returns the column names of the columns where the values are different</param>
		/// <returns>True if the tables are equal</returns>
		public static bool CompareTableUsing(IIceTable sourceTable, IIceTable targetTable, List<string> usingList, SortedDictionary<int, List<string>> result = null)
		{
			return CompareTable(sourceTable, targetTable, usingList, null, result);
		}

		/// <summary>
		/// Compares the contents of two tables using only the columns specified in a UsingList to determine if they are equal
		/// </summary>
		/// <param name="sourceTable">the source table to compare</param>
		/// <param name="targetTable">the target table to compare</param>
		/// <param name="exceptForList">When called, the only elements on each row object that are evaluated are based on the values NOT listed in the exceptForList</param>
		/// <returns>True if the tables are equal</returns>
		public static bool CompareTableExceptFor(IIceTable sourceTable, IIceTable targetTable, params string[] exceptForList)
		{
			List<string> _exceptForList = new List<string>(exceptForList);
			return CompareTable(sourceTable, targetTable, null, _exceptForList);
		}

		/// <summary>
		/// Compares the contents of two tables using only the columns specified in a UsingList to determine if they are equal
		/// </summary>
		/// <param name="sourceTable">the source table to compare</param>
		/// <param name="targetTable">the target table to compare</param>
		/// <param name="exceptForList">When called, the only elements on each row object that are evaluated are based on the values NOT listed in the exceptForList</param>
		/// <param name="result">If the tables are different, returns the column names of the columns where the values are different</param>
		/// <returns>True if the tables are equal</returns>
		public static bool CompareTableExceptFor(IIceTable sourceTable, IIceTable targetTable, List<string> exceptForList, SortedDictionary<int, List<string>> result = null)
		{
			return CompareTable(sourceTable, targetTable, null, exceptForList, result);
		}

		/// <summary>
		/// Compares the contents of two tables using only the columns specified in a UsingList or ExceptForList to determine if they are equal
		/// </summary>
		/// <param name="sourceTable">the source table to compare</param>
		/// <param name="targetTable">the target table to compare</param>
		/// <param name="usingList">When called, the only elements on each row object that are evaluated are based on the values listed in the UsingList</param>
		/// <param name="exceptForList">When called, the only elements on each row object that are evaluated are based on the values NOT listed in the exceptForList</param>
		/// <param name="result">If the tables are different, returns the column names of the columns where the values are different</param>
		/// <returns>True if the tables are equal</returns>
		private static bool CompareTable(IIceTable sourceTable, IIceTable targetTable, List<string> usingList, List<string> exceptForList, SortedDictionary<int, List<string>> result = null)
		{
			// If the counts aren't equal, the tables can't be.
			if (sourceTable.Count != targetTable.Count)
				return false;

			// The row comparer is built from the first row pair's runtime types and reused for
			// every later row, so all rows in a table are assumed to share those types.
			CompareDelegate cd = null;

			// For tables other than extension tables, the "Table" member is always excluded. The
			// caller's exceptForList is changed in place when "Table" is added to it.
			if (!(sourceTable is ExtensionTable))
			{
				if (exceptForList == null)
					exceptForList = new List<string>() {"Table"};
				else if (!exceptForList.Contains("Table"))
					exceptForList.Add("Table");
			}

			// Collects the differing column names for the current row only. It is created only
			// when the caller asked for a per-row result.
			List<string> result2 = null;

			if (result != null)
				result2 = new List<string>();

			bool tableEquals = true;

			// Comparison uses the current culture and ignores case, so string values that differ
			// only by case count as equal.
			StringComparer comparer = StringComparer.CurrentCultureIgnoreCase;

			for (int i = 0; i < sourceTable.Count; i++)
			{
				object srcRow = sourceTable[i];
				object tgtRow = targetTable[i];

				if (cd == null)
					cd = BufferCompare.GetBufferCompareDelegate(srcRow.GetType(), tgtRow.GetType());

				bool rowEquals = cd(srcRow, tgtRow, usingList, exceptForList, result2, comparer);

				// With no result dictionary, the first differing row ends the comparison. With
				// one, every row is checked so all differences are recorded.
				if (!rowEquals && result == null)
					return false;

				// Dynamic column values are compared separately from the typed row members and use
				// the same using and except-for lists.
				bool dynamicColsEquals = DynamicColumnValues.DynamicColumnsBufferCompare(srcRow, tgtRow, usingList, exceptForList, result2);

				if (!dynamicColsEquals && result == null)
					return false;

				if ((!rowEquals || !dynamicColsEquals) && result != null)
				{
					// The list is stored under the row index and a new one is started, so each row
					// keeps its own list. A row with no differences gets no entry.
					result[i] = result2;
					result2 = new List<string>();
					tableEquals = false;
				}
			}

			return tableEquals;
		}
	}
}
