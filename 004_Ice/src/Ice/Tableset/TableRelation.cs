namespace Ice.Tableset
{
	using System.Collections.Generic;

	/// <summary>
	/// A parent/child relation between two tables of a tableset, joined by one or more column pairs.
	/// </summary>
	public class TableRelation
	{
		public TableRelation(IIceTable parentTable, IIceTable childTable, params ColumnRelation[] columnRelations)
		{
			this.ParentTable = parentTable;
			this.ChildTable = childTable;
			this.ColumnRelations = columnRelations ?? new ColumnRelation[0];
		}

		/// <summary> The table holding the parent rows. </summary>
		public IIceTable ParentTable { get; }

		/// <summary> The table holding the child rows. </summary>
		public IIceTable ChildTable { get; }

		/// <summary> The column pairs joining the two tables. </summary>
		public IList<ColumnRelation> ColumnRelations { get; }
	}
}
