namespace Ice.Tableset
{
	using System;

	/// <summary>
	/// One pair of columns joining a parent table to a child table: the child column holds the
	/// value of the parent column.
	/// </summary>
	[Serializable]
	public class ColumnRelation
	{
		public ColumnRelation()
		{
		}

		public ColumnRelation(string parentColumn, string childColumn)
		{
			this.ParentColumn = parentColumn;
			this.ChildColumn = childColumn;
		}

		/// <summary> Name of the column in the parent table. </summary>
		public string ParentColumn { get; set; }

		/// <summary> Name of the column in the child table. </summary>
		public string ChildColumn { get; set; }
	}
}
