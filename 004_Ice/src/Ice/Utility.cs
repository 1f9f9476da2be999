namespace Ice
{
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Reflection;

	using Ice.ExtendedData;
	using Ice.Tableset;

	/// <summary>
	/// Holds meta information about a <see cref="DataTable"/> and its rows in a <see cref="DataSet"/>
	/// </summary>
	internal class BOReaderCacheItem
	{
		/// <summary>
		/// Identifies this cached entry.
		/// </summary>
		public long Id { get; private set; }

		public DataSet DataSet { get; private set; }

		public List<BOReaderTableProfile> TableProfiles { get; private set; }

		public BOReaderCacheItem(long id, List<BOReaderTableProfile> tableProfiles, DataSet dataSet)
		{
			this.Id = id;
			this.TableProfiles = tableProfiles;
			this.DataSet = dataSet;
		}
	}

	/// <summary>
	/// Holds the relationship between a <see cref="DataTable"/> and a table
	/// </summary>
	internal class BOReaderTableProfile
	{
		public int TableIndex { get; private set; }

		public string TableName { get; private set; }

		/// <summary>
		/// A null accessor list marks the profile as an extension table.
		/// </summary>
		public List<MethodInfo> Accessors { get; private set; }

		public string[] ColumnNames { get; private set; }

		public bool IsExtensionTable { get; }

		/// <summary>
		/// The column names are copied into an array when the profile is built, so a lazy sequence
		/// passed in is read once, and a null value throws.
		/// </summary>
		public BOReaderTableProfile(int tableIndex, string tableName, List<MethodInfo> accessors, IEnumerable<string> columnNames)
		{
			// The index refers to the table's position in the DataSet.
			this.TableIndex = tableIndex;
			this.TableName = tableName;
			this.Accessors = accessors;
			this.IsExtensionTable = accessors == null;
			this.ColumnNames = columnNames.ToArray();
		}
	}
}
