// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class MenuDataSet : DataSet
	{
		/// <summary>
		/// Adds the single Menu table, which the Menu property finds again by the name "Menu".
		/// </summary>
		public MenuDataSet()
		{
			this.DataSetName = "MenuDataSet";
			this.Tables.Add(new MenuDataTable());
		}

		public MenuDataTable Menu
		{
			get { return (MenuDataTable)this.Tables["Menu"]; }
		}

		public partial class MenuDataTable : TypedTable<MenuRow>
		{
			public MenuDataTable()
				: base("Menu")
			{
				this.Column<string>("Company");
				this.Column<string>("MenuID");
				this.Column<string>("MenuDesc");
				this.Column<string>("ParentMenuID");
				this.Column<int>("Sequence");
				this.Column<string>("OptionType");
				this.Column<string>("OptionSubType");
				this.Column<string>("MenuType");
				this.Column<string>("Arguments");
				// The key is (Company, MenuID), so one MenuID may appear once per company.
				this.Key("Company", "MenuID");
			}

			public MenuRow NewMenuRow()
			{
				return (MenuRow)this.NewRow();
			}

			public void AddMenuRow(MenuRow row)
			{
				this.Rows.Add(row);
			}

			/// <summary>
			/// Searches on MenuID alone with a Select filter, because the key also needs Company.
			/// Single quotes are doubled, so ab'c becomes the literal 'ab''c'. A null menuID
			/// searches for "", which matches rows whose MenuID was never set. When several
			/// companies share the MenuID, the first row Select returns is used; null comes back
			/// when nothing matches.
			/// </summary>
			public MenuRow FindByMenuID(string menuID)
			{
				var rows = this.Select("MenuID = '" + (menuID ?? string.Empty).Replace("'", "''") + "'");
				return rows.Length == 0 ? null : (MenuRow)rows[0];
			}

		}

		public partial class MenuRow : TypedRow
		{
			internal MenuRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string Company
			{
				get { return this.Get<string>("Company"); }
				set { this.Set("Company", value); }
			}

			public string MenuID
			{
				get { return this.Get<string>("MenuID"); }
				set { this.Set("MenuID", value); }
			}

			public string MenuDesc
			{
				get { return this.Get<string>("MenuDesc"); }
				set { this.Set("MenuDesc", value); }
			}

			public string ParentMenuID
			{
				get { return this.Get<string>("ParentMenuID"); }
				set { this.Set("ParentMenuID", value); }
			}

			public int Sequence
			{
				get { return this.Get<int>("Sequence"); }
				set { this.Set("Sequence", value); }
			}

			public string OptionType
			{
				get { return this.Get<string>("OptionType"); }
				set { this.Set("OptionType", value); }
			}

			public string OptionSubType
			{
				get { return this.Get<string>("OptionSubType"); }
				set { this.Set("OptionSubType", value); }
			}

			public string MenuType
			{
				get { return this.Get<string>("MenuType"); }
				set { this.Set("MenuType", value); }
			}

			public string Arguments
			{
				get { return this.Get<string>("Arguments"); }
				set { this.Set("Arguments", value); }
			}
		}
	}
}
