// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class UserOptionsDataSet : DataSet
	{
		/// <summary>
		/// The set holds only the one table added here, and the UserOptions property finds it by
		/// name.
		/// </summary>
		public UserOptionsDataSet()
		{
			this.DataSetName = "UserOptionsDataSet";
			this.Tables.Add(new UserOptionsDataTable());
		}

		public UserOptionsDataTable UserOptions
		{
			// The lookup must match the "UserOptions" name the table gives its base constructor.
			// DataTableCollection returns null for an unknown name, and the cast passes that null
			// through.
			get { return (UserOptionsDataTable)this.Tables["UserOptions"]; }
		}

		public partial class UserOptionsDataTable : TypedTable<UserOptionsRow>
		{
			public UserOptionsDataTable()
				: base("UserOptions")
			{
				// Columns are added in this order, which fixes their ordinals. CompanyID must
				// exist before Key names it at the end.
				this.Column<string>("CompanyID");
				this.Columns.Add("AppLogoFile", typeof(string));
				this.Column<Guid>("AppLogoRowID");
				this.Column<byte[]>("AppLogoBlob");
				this.Column<string>("ThemeName");
				this.Column<string>("ThemeColors");
				this.Column<string>("ThemeFontFamily");
				this.Column<string>("ThemeFontWeight");
				this.Columns.Add("ThemeFontSize", typeof(decimal));
				this.Column<string>("EddTheme");
				this.Column<string>("RowMod");
				this.Key("CompanyID");
			}

			public UserOptionsRow NewUserOptionsRow()
			{
				// NewRow returns a detached row, and the cast holds only if the base table builds
				// UserOptionsRow instances. The row joins the table only through
				// AddUserOptionsRow.
				return (UserOptionsRow)this.NewRow();
			}

			public void AddUserOptionsRow(UserOptionsRow row)
			{
				this.Rows.Add(row);
			}

			public void RemoveUserOptionsRow(UserOptionsRow row)
			{
				// DataRowCollection.Remove drops the row outright instead of marking it Deleted as
				// DataRow.Delete would.
				this.Rows.Remove(row);
			}

		}

		public partial class UserOptionsRow : TypedRow
		{
			/// <summary>
			/// The constructor is internal, so code outside the assembly gets its rows from
			/// NewUserOptionsRow.
			/// </summary>
			internal UserOptionsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string CompanyID
			{
				// Each accessor names its column as a string. A name that matches no column in the
				// table constructor fails only at run time.
				get { return this.Get<string>("CompanyID"); }
				set { this.Set("CompanyID", value); }
			}

			public bool IsAppLogoFileNull()
			{
				return this.IsNull("AppLogoFile");
			}

			public string AppLogoFile
			{
				get { return this.Get<string>("AppLogoFile"); }
				set { this.Set("AppLogoFile", value); }
			}

			public Guid AppLogoRowID
			{
				get { return this.Get<Guid>("AppLogoRowID"); }
				set { this.Set("AppLogoRowID", value); }
			}

			public byte[] AppLogoBlob
			{
				get { return this.Get<byte[]>("AppLogoBlob"); }
				set { this.Set("AppLogoBlob", value); }
			}

			public string ThemeName
			{
				get { return this.Get<string>("ThemeName"); }
				set { this.Set("ThemeName", value); }
			}

			public string ThemeColors
			{
				get { return this.Get<string>("ThemeColors"); }
				set { this.Set("ThemeColors", value); }
			}

			public string ThemeFontFamily
			{
				get { return this.Get<string>("ThemeFontFamily"); }
				set { this.Set("ThemeFontFamily", value); }
			}

			public string ThemeFontWeight
			{
				get { return this.Get<string>("ThemeFontWeight"); }
				set { this.Set("ThemeFontWeight", value); }
			}

			public decimal ThemeFontSize
			{
				get { return this.Get<decimal>("ThemeFontSize"); }
				set { this.Set("ThemeFontSize", value); }
			}

			public string EddTheme
			{
				get { return this.Get<string>("EddTheme"); }
				set { this.Set("EddTheme", value); }
			}

			public string RowMod
			{
				get { return this.Get<string>("RowMod"); }
				set { this.Set("RowMod", value); }
			}
		}
	}
}
