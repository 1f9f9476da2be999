// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class UserFileDataSet : DataSet
	{
		/// <summary>
		/// The relation can only be built after UserFile and UserComp are added, because it reads
		/// their columns through the table properties. UserCompExt is added but not joined to any
		/// table.
		/// </summary>
		public UserFileDataSet()
		{
			this.DataSetName = "UserFileDataSet";
			this.Tables.Add(new UserFileDataTable());
			this.Tables.Add(new UserCompDataTable());
			this.Tables.Add(new UserCompExtDataTable());
			// The final false creates no constraints. UserComp rows need no matching UserFile row,
			// and a change to a parent's UserID is not carried to its UserComp rows. The relation
			// only serves the GetUserCompRows and UserFileRow navigation.
			this.Relations.Add(new DataRelation("UserFileUserComp", new[] { this.UserFile.Columns["UserID"] }, new[] { this.UserComp.Columns["UserID"] }, false));
		}

		public UserFileDataTable UserFile
		{
			get { return (UserFileDataTable)this.Tables["UserFile"]; }
		}

		public UserCompDataTable UserComp
		{
			get { return (UserCompDataTable)this.Tables["UserComp"]; }
		}

		public UserCompExtDataTable UserCompExt
		{
			get { return (UserCompExtDataTable)this.Tables["UserCompExt"]; }
		}

		public partial class UserFileDataTable : TypedTable<UserFileRow>
		{
			/// <summary>
			/// Every column comes from Column&lt;T&gt;, so a new row reads "" for strings, false
			/// for flags, 0 for numbers and DateTime.MinValue for PasswordExpires.
			/// </summary>
			public UserFileDataTable()
				: base("UserFile")
			{
				this.Column<string>("UserID");
				this.Column<string>("Name");
				this.Column<bool>("AllowMultipleSessions");
				this.Column<bool>("CanChangeSaveSettings");
				this.Column<bool>("CanMaintainFavPrograms");
				this.Column<bool>("CanPublishLayout");
				this.Column<string>("CurComp");
				this.Column<int>("CurFolderSeq");
				this.Column<string>("CurMenuID");
				this.Column<string>("DefaultFormType");
				this.Column<bool>("DisableTheming");
				this.Column<bool>("DispTips");
				this.Column<string>("LangNameID");
				this.Column<int>("ListViewMode");
				this.Column<int>("MaxGroupsFavorites");
				this.Column<int>("MaxGroupsSystemMenu");
				this.Column<bool>("RequireSso");
				this.Column<bool>("SaveSettings");
				this.Column<bool>("SecurityMgr");
				this.Column<string>("ThemeID");
				this.Column<bool>("UseInternalWebBrowser");
				this.Column<bool>("ViewFavoriteBar");
				this.Column<bool>("ViewStatusBar");
				this.Column<bool>("ViewStatusPanelCompany");
				this.Column<bool>("ViewStatusPanelLanguage");
				this.Column<bool>("ViewStatusPanelPlant");
				this.Column<bool>("ViewStatusPanelServer");
				this.Column<bool>("ViewStatusPanelSolutionID");
				this.Column<bool>("ViewStatusPanelUserID");
				this.Column<bool>("ViewStatusPanelWorkstationID");
				this.Column<int>("ViewTreeOnly");
				this.Column<int>("WinHeight");
				this.Column<int>("WinWidth");
				this.Column<int>("WinX");
				this.Column<int>("WinY");
				this.Column<string>("CurPlant");
				this.Column<string>("WorkstationID");
				// A never-set or DBNull PasswordExpires reads as DateTime.MinValue, so that value
				// also stands for no date.
				this.Column<DateTime>("PasswordExpires");
				// UserID as the key is unique and non-null. Two rows added without a UserID both
				// hold "" and the second add fails.
				this.Key("UserID");
			}

			public UserFileRow NewUserFileRow()
			{
				// The row is detached with all defaults; it needs its UserID set before
				// AddUserFileRow so it stays unique under the key.
				return (UserFileRow)this.NewRow();
			}

			public void AddUserFileRow(UserFileRow row)
			{
				this.Rows.Add(row);
			}

			/// <summary>
			/// Rows.Find on the UserID key, returning null when no row matches. String matching
			/// follows the table's CaseSensitive setting, which is false by default, so "abc" finds
			/// "ABC".
			/// </summary>
			public UserFileRow FindByUserID(string userID)
			{
				return this.FindByKey(userID);
			}

		}

		public partial class UserFileRow : TypedRow
		{
			internal UserFileRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string UserID
			{
				get { return this.Get<string>("UserID"); }
				set { this.Set("UserID", value); }
			}

			public string Name
			{
				get { return this.Get<string>("Name"); }
				set { this.Set("Name", value); }
			}

			public bool AllowMultipleSessions
			{
				get { return this.Get<bool>("AllowMultipleSessions"); }
				set { this.Set("AllowMultipleSessions", value); }
			}

			public bool CanChangeSaveSettings
			{
				get { return this.Get<bool>("CanChangeSaveSettings"); }
				set { this.Set("CanChangeSaveSettings", value); }
			}

			public bool CanMaintainFavPrograms
			{
				get { return this.Get<bool>("CanMaintainFavPrograms"); }
				set { this.Set("CanMaintainFavPrograms", value); }
			}

			public bool CanPublishLayout
			{
				get { return this.Get<bool>("CanPublishLayout"); }
				set { this.Set("CanPublishLayout", value); }
			}

			public string CurComp
			{
				get { return this.Get<string>("CurComp"); }
				set { this.Set("CurComp", value); }
			}

			public int CurFolderSeq
			{
				get { return this.Get<int>("CurFolderSeq"); }
				set { this.Set("CurFolderSeq", value); }
			}

			public string CurMenuID
			{
				get { return this.Get<string>("CurMenuID"); }
				set { this.Set("CurMenuID", value); }
			}

			public string DefaultFormType
			{
				get { return this.Get<string>("DefaultFormType"); }
				set { this.Set("DefaultFormType", value); }
			}

			public bool DisableTheming
			{
				get { return this.Get<bool>("DisableTheming"); }
				set { this.Set("DisableTheming", value); }
			}

			public bool DispTips
			{
				get { return this.Get<bool>("DispTips"); }
				set { this.Set("DispTips", value); }
			}

			public string LangNameID
			{
				get { return this.Get<string>("LangNameID"); }
				set { this.Set("LangNameID", value); }
			}

			public int ListViewMode
			{
				get { return this.Get<int>("ListViewMode"); }
				set { this.Set("ListViewMode", value); }
			}

			public int MaxGroupsFavorites
			{
				get { return this.Get<int>("MaxGroupsFavorites"); }
				set { this.Set("MaxGroupsFavorites", value); }
			}

			public int MaxGroupsSystemMenu
			{
				get { return this.Get<int>("MaxGroupsSystemMenu"); }
				set { this.Set("MaxGroupsSystemMenu", value); }
			}

			public bool RequireSso
			{
				get { return this.Get<bool>("RequireSso"); }
				set { this.Set("RequireSso", value); }
			}

			public bool SaveSettings
			{
				get { return this.Get<bool>("SaveSettings"); }
				set { this.Set("SaveSettings", value); }
			}

			public bool SecurityMgr
			{
				get { return this.Get<bool>("SecurityMgr"); }
				set { this.Set("SecurityMgr", value); }
			}

			public string ThemeID
			{
				get { return this.Get<string>("ThemeID"); }
				set { this.Set("ThemeID", value); }
			}

			public bool UseInternalWebBrowser
			{
				get { return this.Get<bool>("UseInternalWebBrowser"); }
				set { this.Set("UseInternalWebBrowser", value); }
			}

			public bool ViewFavoriteBar
			{
				get { return this.Get<bool>("ViewFavoriteBar"); }
				set { this.Set("ViewFavoriteBar", value); }
			}

			public bool ViewStatusBar
			{
				get { return this.Get<bool>("ViewStatusBar"); }
				set { this.Set("ViewStatusBar", value); }
			}

			public bool ViewStatusPanelCompany
			{
				get { return this.Get<bool>("ViewStatusPanelCompany"); }
				set { this.Set("ViewStatusPanelCompany", value); }
			}

			public bool ViewStatusPanelLanguage
			{
				get { return this.Get<bool>("ViewStatusPanelLanguage"); }
				set { this.Set("ViewStatusPanelLanguage", value); }
			}

			public bool ViewStatusPanelPlant
			{
				get { return this.Get<bool>("ViewStatusPanelPlant"); }
				set { this.Set("ViewStatusPanelPlant", value); }
			}

			public bool ViewStatusPanelServer
			{
				get { return this.Get<bool>("ViewStatusPanelServer"); }
				set { this.Set("ViewStatusPanelServer", value); }
			}

			public bool ViewStatusPanelSolutionID
			{
				get { return this.Get<bool>("ViewStatusPanelSolutionID"); }
				set { this.Set("ViewStatusPanelSolutionID", value); }
			}

			public bool ViewStatusPanelUserID
			{
				get { return this.Get<bool>("ViewStatusPanelUserID"); }
				set { this.Set("ViewStatusPanelUserID", value); }
			}

			public bool ViewStatusPanelWorkstationID
			{
				get { return this.Get<bool>("ViewStatusPanelWorkstationID"); }
				set { this.Set("ViewStatusPanelWorkstationID", value); }
			}

			public int ViewTreeOnly
			{
				get { return this.Get<int>("ViewTreeOnly"); }
				set { this.Set("ViewTreeOnly", value); }
			}

			public int WinHeight
			{
				get { return this.Get<int>("WinHeight"); }
				set { this.Set("WinHeight", value); }
			}

			public int WinWidth
			{
				get { return this.Get<int>("WinWidth"); }
				set { this.Set("WinWidth", value); }
			}

			public int WinX
			{
				get { return this.Get<int>("WinX"); }
				set { this.Set("WinX", value); }
			}

			public int WinY
			{
				get { return this.Get<int>("WinY"); }
				set { this.Set("WinY", value); }
			}

			public string CurPlant
			{
				get { return this.Get<string>("CurPlant"); }
				set { this.Set("CurPlant", value); }
			}

			public string WorkstationID
			{
				get { return this.Get<string>("WorkstationID"); }
				set { this.Set("WorkstationID", value); }
			}

			public DateTime PasswordExpires
			{
				get { return this.Get<DateTime>("PasswordExpires"); }
				set { this.Set("PasswordExpires", value); }
			}

			/// <summary>
			/// Gets the relation through the row's DataSet, so the row's table must belong to a
			/// DataSet that holds a UserFileUserComp relation. It returns the UserComp rows whose
			/// UserID equals this row's, or an empty array when there are none. GetChildRows
			/// returns plain DataRow[], hence the element-by-element cast.
			/// </summary>
			public UserCompRow[] GetUserCompRows()
			{
				return Array.ConvertAll(this.GetChildRows(this.Table.DataSet.Relations["UserFileUserComp"]), r => (UserCompRow)r);
			}
		}

		public partial class UserCompDataTable : TypedTable<UserCompRow>
		{
			public UserCompDataTable()
				: base("UserComp")
			{
				this.Column<string>("UserID");
				this.Column<string>("Company");
				this.Column<string>("CompanyName");
				this.Column<string>("CurPlant");
				this.Column<string>("SolutionID");
				// The key (UserID, Company) allows one row per company for each user.
				this.Key("UserID", "Company");
			}

			public UserCompRow NewUserCompRow()
			{
				return (UserCompRow)this.NewRow();
			}

			/// <summary>
			/// The row's UserID is what links it to its UserFile row through the relation; a
			/// (UserID, Company) pair already present fails on the key.
			/// </summary>
			public void AddUserCompRow(UserCompRow row)
			{
				this.Rows.Add(row);
			}

		}

		public partial class UserCompRow : TypedRow
		{
			internal UserCompRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string UserID
			{
				get { return this.Get<string>("UserID"); }
				set { this.Set("UserID", value); }
			}

			public string Company
			{
				get { return this.Get<string>("Company"); }
				set { this.Set("Company", value); }
			}

			public string CompanyName
			{
				get { return this.Get<string>("CompanyName"); }
				set { this.Set("CompanyName", value); }
			}

			public string CurPlant
			{
				get { return this.Get<string>("CurPlant"); }
				set { this.Set("CurPlant", value); }
			}

			public string SolutionID
			{
				get { return this.Get<string>("SolutionID"); }
				set { this.Set("SolutionID", value); }
			}

			/// <summary>
			/// Returns null when no UserFile row has this UserID, a case the constraint-free
			/// relation allows.
			/// </summary>
			public UserFileRow UserFileRow
			{
				get { return (UserFileRow)this.GetParentRow(this.Table.DataSet.Relations["UserFileUserComp"]); }
			}
		}

		public partial class UserCompExtDataTable : TypedTable<UserCompExtRow>
		{
			/// <summary>
			/// Unlike UserComp, this table takes part in no relation, so its rows are reached only
			/// through its own key.
			/// </summary>
			public UserCompExtDataTable()
				: base("UserCompExt")
			{
				this.Column<string>("UserID");
				this.Column<string>("Company");
				this.Column<string>("ExtCompID");
				this.Column<string>("CurPlant");
				// The three-column key allows one row per (UserID, Company, ExtCompID)
				// combination.
				this.Key("UserID", "Company", "ExtCompID");
			}

			/// <summary>
			/// Passes the three values in key order to Rows.Find and returns null when no row holds
			/// all three.
			/// </summary>
			public UserCompExtRow FindByUserIDCompanyExtCompID(string userID, string company, string extCompID)
			{
				return this.FindByKey(userID, company, extCompID);
			}

		}

		public partial class UserCompExtRow : TypedRow
		{
			internal UserCompExtRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string UserID
			{
				get { return this.Get<string>("UserID"); }
				set { this.Set("UserID", value); }
			}

			public string Company
			{
				get { return this.Get<string>("Company"); }
				set { this.Set("Company", value); }
			}

			public string ExtCompID
			{
				get { return this.Get<string>("ExtCompID"); }
				set { this.Set("ExtCompID", value); }
			}

			public string CurPlant
			{
				get { return this.Get<string>("CurPlant"); }
				set { this.Set("CurPlant", value); }
			}
		}
	}
}
