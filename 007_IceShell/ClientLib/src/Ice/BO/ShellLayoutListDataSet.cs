// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class ShellLayoutListDataSet : DataSet
	{
		public ShellLayoutListDataSet()
		{
			this.DataSetName = "ShellLayoutListDataSet";
			this.Tables.Add(new ShellLayoutListDataTable());
		}

		public ShellLayoutListDataTable ShellLayoutList
		{
			get { return (ShellLayoutListDataTable)this.Tables["ShellLayoutList"]; }
		}

		public partial class ShellLayoutListDataTable : TypedTable<ShellLayoutListRow>
		{
			/// <summary>
			/// No primary key is set, so rows with the same LayoutID are accepted and lookups must
			/// filter or loop instead of calling Rows.Find. A new row reads "" for the three
			/// strings and false for SystemFlag and IsHomeDefault.
			/// </summary>
			public ShellLayoutListDataTable()
				: base("ShellLayoutList")
			{
				this.Column<string>("LayoutID");
				this.Column<string>("TenantID");
				this.Column<bool>("SystemFlag");
				this.Column<string>("SecCode");
				this.Column<bool>("IsHomeDefault");
			}

			/// <summary>
			/// The row is detached, with the column defaults, until it is passed to
			/// AddShellLayoutListRow.
			/// </summary>
			public ShellLayoutListRow NewShellLayoutListRow()
			{
				return (ShellLayoutListRow)this.NewRow();
			}

			/// <summary>
			/// With no key there is no uniqueness check; the add fails only for a row that already
			/// belongs to a table.
			/// </summary>
			public void AddShellLayoutListRow(ShellLayoutListRow row)
			{
				this.Rows.Add(row);
			}

		}

		public partial class ShellLayoutListRow : TypedRow
		{
			internal ShellLayoutListRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string LayoutID
			{
				get { return this.Get<string>("LayoutID"); }
				set { this.Set("LayoutID", value); }
			}

			public string TenantID
			{
				get { return this.Get<string>("TenantID"); }
				set { this.Set("TenantID", value); }
			}

			public bool SystemFlag
			{
				get { return this.Get<bool>("SystemFlag"); }
				set { this.Set("SystemFlag", value); }
			}

			public string SecCode
			{
				get { return this.Get<string>("SecCode"); }
				set { this.Set("SecCode", value); }
			}

			public bool IsHomeDefault
			{
				get { return this.Get<bool>("IsHomeDefault"); }
				set { this.Set("IsHomeDefault", value); }
			}
		}
	}
}
