// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class MenuTabDataSet : DataSet
	{
		/// <summary>
		/// Adds the single MenuTab table, which the MenuTab property finds again by that name.
		/// </summary>
		public MenuTabDataSet()
		{
			this.DataSetName = "MenuTabDataSet";
			this.Tables.Add(new MenuTabDataTable());
		}

		public MenuTabDataTable MenuTab
		{
			get { return (MenuTabDataTable)this.Tables["MenuTab"]; }
		}

		public partial class MenuTabDataTable : TypedTable<MenuTabRow>
		{
			/// <summary>
			/// The key (UserID, TabSeq) keeps each tab number unique per user. All five columns
			/// come from Column&lt;T&gt;, so a new row reads "" for UserID, Content and RowMod and
			/// 0 for TabSeq and Type. Rows are made with NewRow and attached with Rows.Add.
			/// </summary>
			public MenuTabDataTable()
				: base("MenuTab")
			{
				this.Column<string>("UserID");
				this.Column<int>("TabSeq");
				this.Column<int>("Type");
				this.Column<string>("Content");
				this.Column<string>("RowMod");
				this.Key("UserID", "TabSeq");
			}

		}

		public partial class MenuTabRow : TypedRow
		{
			internal MenuTabRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string UserID
			{
				get { return this.Get<string>("UserID"); }
				set { this.Set("UserID", value); }
			}

			public int TabSeq
			{
				get { return this.Get<int>("TabSeq"); }
				set { this.Set("TabSeq", value); }
			}

			public int Type
			{
				get { return this.Get<int>("Type"); }
				set { this.Set("Type", value); }
			}

			public string Content
			{
				get { return this.Get<string>("Content"); }
				set { this.Set("Content", value); }
			}

			public string RowMod
			{
				get { return this.Get<string>("RowMod"); }
				set { this.Set("RowMod", value); }
			}
		}
	}
}
