// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

using Ice.BO;

namespace Ice.Lib.UI
{
	public partial class SessionData : DataSet
	{
		public SessionData()
		{
			this.DataSetName = "SessionData";
			this.Tables.Add(new CompanyDataTable());
			this.Tables.Add(new PlantDataTable());
			// Both tables are added before the relation, which links a company to its sites by
			// server URL and company ID. The false argument means no constraint is created, so a
			// site row may exist without a matching company row.
			this.Relations.Add(new DataRelation("CompanyPlant", new[] { this.Company.Columns["AppServerURL"], this.Company.Columns["CompanyID"] }, new[] { this.Plant.Columns["AppServerURL"], this.Plant.Columns["CompanyID"] }, false));
		}

		public CompanyDataTable Company
		{
			get { return (CompanyDataTable)this.Tables["Company"]; }
		}

		public PlantDataTable Plant
		{
			get { return (PlantDataTable)this.Tables["Plant"]; }
		}

		public partial class CompanyDataTable : TypedTable<CompanyRow>
		{
			public CompanyDataTable()
				: base("Company")
			{
				this.Column<string>("AppServerURL");
				this.Column<string>("CompanyID");
				this.Column<string>("Name");
				this.Column<string>("CurPlant");
				this.Key("AppServerURL", "CompanyID");
			}

			public CompanyRow NewCompanyRow()
			{
				return (CompanyRow)this.NewRow();
			}

			public void AddCompanyRow(CompanyRow row)
			{
				this.Rows.Add(row);
			}

			/// <summary>
			/// The values are passed in the same order as the key was declared: server URL first,
			/// then company ID.
			/// </summary>
			public CompanyRow FindByAppServerURLCompanyID(string appServerURL, string companyID)
			{
				return this.FindByKey(appServerURL, companyID);
			}

			/// <summary>
			/// Fills all four columns before adding, so the row enters the table complete; the row
			/// returned is the one now in the table.
			/// </summary>
			public CompanyRow AddCompanyRow(string appServerURL, string companyID, string name, string curPlant)
			{
				var row = this.NewCompanyRow();
				row.AppServerURL = appServerURL;
				row.CompanyID = companyID;
				row.Name = name;
				row.CurPlant = curPlant;
				this.Rows.Add(row);
				return row;
			}

		}

		public partial class CompanyRow : TypedRow
		{
			internal CompanyRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string AppServerURL
			{
				get { return this.Get<string>("AppServerURL"); }
				set { this.Set("AppServerURL", value); }
			}

			public string CompanyID
			{
				get { return this.Get<string>("CompanyID"); }
				set { this.Set("CompanyID", value); }
			}

			public string Name
			{
				get { return this.Get<string>("Name"); }
				set { this.Set("Name", value); }
			}

			public string CurPlant
			{
				get { return this.Get<string>("CurPlant"); }
				set { this.Set("CurPlant", value); }
			}

			/// <summary>
			/// Follows the CompanyPlant relation by name through the row's own data set, so it
			/// works only while the row belongs to a SessionData. A company with no sites gives an
			/// empty array.
			/// </summary>
			public PlantRow[] GetPlantRows()
			{
				return Array.ConvertAll(this.GetChildRows(this.Table.DataSet.Relations["CompanyPlant"]), r => (PlantRow)r);
			}
		}

		public partial class PlantDataTable : TypedTable<PlantRow>
		{
			public PlantDataTable()
				: base("Plant")
			{
				this.Column<string>("AppServerURL");
				this.Column<string>("CompanyID");
				this.Column<string>("PlantID");
				this.Column<string>("Name");
				this.Key("AppServerURL", "CompanyID", "PlantID");
			}

			public PlantRow NewPlantRow()
			{
				return (PlantRow)this.NewRow();
			}

			public void AddPlantRow(PlantRow row)
			{
				this.Rows.Add(row);
			}

			/// <summary>
			/// Follows the same pattern as AddCompanyRow. A site row is tied to its company only by
			/// matching server URL and company ID values.
			/// </summary>
			public PlantRow AddPlantRow(string appServerURL, string companyID, string plantID, string name)
			{
				var row = this.NewPlantRow();
				row.AppServerURL = appServerURL;
				row.CompanyID = companyID;
				row.PlantID = plantID;
				row.Name = name;
				this.Rows.Add(row);
				return row;
			}

		}

		public partial class PlantRow : TypedRow
		{
			internal PlantRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string AppServerURL
			{
				get { return this.Get<string>("AppServerURL"); }
				set { this.Set("AppServerURL", value); }
			}

			public string CompanyID
			{
				get { return this.Get<string>("CompanyID"); }
				set { this.Set("CompanyID", value); }
			}

			public string PlantID
			{
				get { return this.Get<string>("PlantID"); }
				set { this.Set("PlantID", value); }
			}

			public string Name
			{
				get { return this.Get<string>("Name"); }
				set { this.Set("Name", value); }
			}

			/// <summary>
			/// Returns the parent found through CompanyPlant. Because the relation was created
			/// without constraints, this is null when no company row matches the site's server and
			/// company.
			/// </summary>
			public CompanyRow CompanyRow
			{
				get { return (CompanyRow)this.GetParentRow(this.Table.DataSet.Relations["CompanyPlant"]); }
			}
		}
	}
}
