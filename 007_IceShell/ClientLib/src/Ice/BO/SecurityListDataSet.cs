// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class SecurityListDataSet : DataSet
	{
		public SecurityListDataSet()
		{
			this.DataSetName = "SecurityListDataSet";
			this.Tables.Add(new SecurityListDataTable());
		}

		public SecurityListDataTable SecurityList
		{
			get { return (SecurityListDataTable)this.Tables["SecurityList"]; }
		}

		public partial class SecurityListDataTable : TypedTable<SecurityListRow>
		{
			/// <summary>
			/// SecCode is the primary key, so each code appears at most once and cannot be null. A
			/// lookup goes through Rows.Find with the code, and Description reads "" until it is
			/// set.
			/// </summary>
			public SecurityListDataTable()
				: base("SecurityList")
			{
				this.Column<string>("SecCode");
				this.Column<string>("Description");
				this.Key("SecCode");
			}

		}

		public partial class SecurityListRow : TypedRow
		{
			internal SecurityListRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string SecCode
			{
				get { return this.Get<string>("SecCode"); }
				set { this.Set("SecCode", value); }
			}

			public string Description
			{
				get { return this.Get<string>("Description"); }
				set { this.Set("Description", value); }
			}
		}
	}
}
