// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class ShellLayoutDataSet : DataSet
	{
		/// <summary>
		/// Adds the single ShellLayout table, which the ShellLayout property finds again by that
		/// name.
		/// </summary>
		public ShellLayoutDataSet()
		{
			this.DataSetName = "ShellLayoutDataSet";
			this.Tables.Add(new ShellLayoutDataTable());
		}

		public ShellLayoutDataTable ShellLayout
		{
			get { return (ShellLayoutDataTable)this.Tables["ShellLayout"]; }
		}

		public partial class ShellLayoutDataTable : TypedTable<ShellLayoutRow>
		{
			/// <summary>
			/// No primary key is set here, so several rows may share a LayoutID and Rows.Find
			/// cannot be used on this table. All four columns read "" in a new row.
			/// </summary>
			public ShellLayoutDataTable()
				: base("ShellLayout")
			{
				this.Column<string>("LayoutID");
				this.Column<string>("ShellHomePage");
				this.Column<string>("ShellUserOptions");
				this.Column<string>("FavoriteItems");
			}

			/// <summary>
			/// The returned row is detached and reads "" in every column until AddShellLayoutRow
			/// attaches it.
			/// </summary>
			public ShellLayoutRow NewShellLayoutRow()
			{
				return (ShellLayoutRow)this.NewRow();
			}

			/// <summary>
			/// With no key on the table, any number of rows with the same values are accepted.
			/// </summary>
			public void AddShellLayoutRow(ShellLayoutRow row)
			{
				this.Rows.Add(row);
			}

		}

		public partial class ShellLayoutRow : TypedRow
		{
			internal ShellLayoutRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string LayoutID
			{
				get { return this.Get<string>("LayoutID"); }
				set { this.Set("LayoutID", value); }
			}

			public string ShellHomePage
			{
				get { return this.Get<string>("ShellHomePage"); }
				set { this.Set("ShellHomePage", value); }
			}

			public string ShellUserOptions
			{
				get { return this.Get<string>("ShellUserOptions"); }
				set { this.Set("ShellUserOptions", value); }
			}

			public string FavoriteItems
			{
				get { return this.Get<string>("FavoriteItems"); }
				set { this.Set("FavoriteItems", value); }
			}
		}
	}
}
