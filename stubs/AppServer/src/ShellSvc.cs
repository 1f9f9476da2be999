// Stand-in for the application server (not available here): the services the client shell
// calls — the user's settings and companies, the menu, menu tabs, favourites, shell layouts
// (personal and published), security codes, access tokens and the generic business object
// reader. Everything lives in memory per server state and comes from what the clients sent;
// the user's companies and sites come from the seed users. The menu of each company is a small
// fixed tree the stand-in starts with.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;

using Ice;
using Ice.BO;
using Ice.Common;
using Ice.Contracts;

namespace AppServer
{
	/// <summary>
	/// Implements ten service contracts on one object and keeps its tables, layouts, files and
	/// per-user strings in a ShellData that a ConditionalWeakTable attaches to each ServerState, so
	/// every ShellSvc built on the same state shares them. Each operation first calls Open, which
	/// receives the call and looks up its session, then works under a lock on that ShellData and
	/// ends with ReturnContext. Reads turn the client's where clause into a DataTable filter and
	/// sort by splitting it at its last " by ", then copy the matching stored rows into a new
	/// DataSet one page at a time. Writes of user file, menu tab and favourite rows first check
	/// that each sent row's UserID is the session user's, then Apply removes, adds or overwrites
	/// stored rows by primary key. Personal layouts are keyed by user, home page type and sub type,
	/// and published ones by trimmed, upper-cased layout ID with type and sub type; a layout passes
	/// from one kind to the other as XML of its home page, user options and favourites.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class ShellSvc : ServiceBase, FileStoreSvcContract, DynamicQuerySvcContract, UserFileSvcContract, MenuSvcContract, MenuTabSvcContract, FavoriteSvcContract, ShellLayoutSvcContract, SecuritySvcContract, TokenServiceSvcContract, BOReaderSvcContract
	{
		private static readonly ConditionalWeakTable<ServerState, ShellData> data = new ConditionalWeakTable<ServerState, ShellData>();

		public ShellSvc(ServerState state)
			: base(state)
		{
		}

		/// <summary>
		/// The shell data the server keeps for this state.
		/// </summary>
		public static ShellData GetData(ServerState state)
		{
			return data.GetValue(state, s => new ShellData());
		}

		private ShellData Data
		{
			get { return GetData(this.State); }
		}

		#region UserFile

		public UserFileDataSet GetByID(string userID)
		{
			var session = this.Open(nameof(GetByID));
			CheckUser(session, userID);

			var result = new UserFileDataSet();
			lock (this.Data)
			{
				this.EnsureUserFile(session.User);
				CopyRows(this.Data.UserFile.UserFile, result.UserFile, "UserID = " + Literal(session.User.UserID));
				CopyRows(this.Data.UserFile.UserComp, result.UserComp, "UserID = " + Literal(session.User.UserID));
				CopyRows(this.Data.UserFile.UserCompExt, result.UserCompExt, "UserID = " + Literal(session.User.UserID));
			}

			this.ReturnContext();
			return result;
		}

		public UserFileDataSet Update(UserFileDataSet ds)
		{
			var session = this.Open("UpdateUserFile");
			lock (this.Data)
			{
				this.EnsureUserFile(session.User);
				CheckRowsOfUser(session, ds.UserFile, "UserID");
				CheckRowsOfUser(session, ds.UserComp, "UserID");
				Apply(this.Data.UserFile.UserFile, ds.UserFile);
				Apply(this.Data.UserFile.UserComp, ds.UserComp);
			}

			this.ReturnContext();
			return ds.Reset<UserFileDataSet>();
		}

		public void SaveSettings(string userID, bool saveSettings, string curComp, bool viewFavoriteBar, bool viewTree, bool viewStatusBar, bool viewStatusPanelCompany, bool viewStatusPanelLanguage, bool viewStatusPanelPlant, bool viewStatusPanelServer, bool viewStatusPanelUserID, bool viewStatusPanelWorkstationID, bool viewStatusPanelSolutionID, int winX, int winY, int winWidth, int winHeight, int listViewMode, string curMenuID, string curPlant, string workstationID, int curFolderSeq, int maxGroupsFavorites, int maxGroupsSystemMenu, string themeID, bool disableTheming, string defaultFormType)
		{
			var session = this.Open(nameof(SaveSettings));
			CheckUser(session, userID);

			lock (this.Data)
			{
				var row = this.EnsureUserFile(session.User);
				row.SaveSettings = saveSettings;
				row.CurComp = curComp;
				row.ViewFavoriteBar = viewFavoriteBar;
				row.ViewTreeOnly = viewTree ? 2 : 0;
				row.ViewStatusBar = viewStatusBar;
				row.ViewStatusPanelCompany = viewStatusPanelCompany;
				row.ViewStatusPanelLanguage = viewStatusPanelLanguage;
				row.ViewStatusPanelPlant = viewStatusPanelPlant;
				row.ViewStatusPanelServer = viewStatusPanelServer;
				row.ViewStatusPanelUserID = viewStatusPanelUserID;
				row.ViewStatusPanelWorkstationID = viewStatusPanelWorkstationID;
				row.ViewStatusPanelSolutionID = viewStatusPanelSolutionID;
				row.WinX = winX;
				row.WinY = winY;
				row.WinWidth = winWidth;
				row.WinHeight = winHeight;
				row.ListViewMode = listViewMode;
				row.CurMenuID = curMenuID;
				row.CurPlant = curPlant;
				row.WorkstationID = workstationID;
				row.CurFolderSeq = curFolderSeq;
				row.MaxGroupsFavorites = maxGroupsFavorites;
				row.MaxGroupsSystemMenu = maxGroupsSystemMenu;
				row.ThemeID = themeID;
				row.DisableTheming = disableTheming;
				row.DefaultFormType = defaultFormType;
				row.AcceptChanges();
			}

			this.ReturnContext();
		}

		public bool IsPasswordExpired(string userID, out int graceCount)
		{
			var session = this.Open(nameof(IsPasswordExpired));
			CheckUser(session, userID);
			graceCount = 0;
			this.ReturnContext();

			// The seed users' passwords do not expire.
			return false;
		}

		public string GetUserString(string key)
		{
			var session = this.Open(nameof(GetUserString));
			string value;
			lock (this.Data)
			{
				this.Data.UserStrings.TryGetValue(session.User.UserID.ToUpperInvariant() + "\u001f" + key, out value);
			}

			this.ReturnContext();
			return value ?? string.Empty;
		}

		public void SetUserString(string key, string value)
		{
			var session = this.Open(nameof(SetUserString));
			lock (this.Data)
			{
				this.Data.UserStrings[session.User.UserID.ToUpperInvariant() + "\u001f" + key] = value ?? string.Empty;
			}

			this.ReturnContext();
		}

		public void ChangePassword(string userID, string oldPassword, string newPassword)
		{
			var session = this.Open(nameof(ChangePassword));
			CheckUser(session, userID);
			if (!string.Equals(session.User.Password, oldPassword ?? string.Empty, StringComparison.Ordinal))
			{
				throw Fault(new UnauthorizedAccessException("The old password is not right."));
			}

			if (string.IsNullOrEmpty(newPassword))
			{
				throw Fault(new BLException("The new password is empty."));
			}

			session.User.Password = newPassword;
			this.ReturnContext();
		}

		/// <summary>
		/// The user's row, made from the seed user the first time it is asked for.
		/// </summary>
		private UserFileDataSet.UserFileRow EnsureUserFile(ServerUser user)
		{
			var table = this.Data.UserFile.UserFile;
			var row = table.FindByUserID(user.UserID);
			if (row != null)
			{
				return row;
			}

			row = table.NewUserFileRow();
			row.UserID = user.UserID;
			row.LangNameID = user.LanguageID;
			row.CurComp = user.Companies.Select(c => c.CompanyID).FirstOrDefault();
			row.SaveSettings = true;
			row.CanChangeSaveSettings = true;
			row.CanMaintainFavPrograms = true;
			row.ViewStatusBar = true;
			table.AddUserFileRow(row);

			foreach (var company in user.Companies)
			{
				var comp = this.Data.UserFile.UserComp.NewUserCompRow();
				comp.UserID = user.UserID;
				comp.Company = company.CompanyID;
				comp.CompanyName = company.Name;
				comp.CurPlant = company.PlantID;
				this.Data.UserFile.UserComp.AddUserCompRow(comp);
			}

			this.Data.UserFile.AcceptChanges();
			return row;
		}

		#endregion

		#region Menu and menu tabs

		public MenuDataSet GetRows(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			var session = this.Open("GetMenuRows");

			var result = new MenuDataSet();
			lock (this.Data)
			{
				var company = session.Company?.CompanyID ?? string.Empty;
				this.EnsureMenu(company);
				var rows = Select(this.Data.Menu.Menu, Combine("Company = " + Literal(company), whereClause));
				morePages = Page(rows, pageSize, absolutePage, result.Menu);
			}

			this.ReturnContext();
			return result;
		}

		MenuTabDataSet MenuTabSvcContract.GetRows(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			var session = this.Open("GetMenuTabRows");

			var result = new MenuTabDataSet();
			lock (this.Data)
			{
				var rows = Select(this.Data.MenuTab.MenuTab, Combine("UserID = " + Literal(session.User.UserID), whereClause));
				morePages = Page(rows, pageSize, absolutePage, result.MenuTab);
			}

			this.ReturnContext();
			return result;
		}

		public MenuTabDataSet Update(MenuTabDataSet ds)
		{
			var session = this.Open("UpdateMenuTab");
			lock (this.Data)
			{
				CheckRowsOfUser(session, ds.MenuTab, "UserID");
				Apply(this.Data.MenuTab.MenuTab, ds.MenuTab);
			}

			this.ReturnContext();
			return ds.Reset<MenuTabDataSet>();
		}

		/// <summary>
		/// The menu the stand-in starts each company with: the main menu, a system folder and two programs.
		/// </summary>
		private void EnsureMenu(string company)
		{
			var menu = this.Data.Menu.Menu;
			if (menu.Select("Company = " + Literal(company)).Length > 0)
			{
				return;
			}

			var seed = new[]
			{
				new[] { "MAINMENU", "Main Menu", "", "S", "" },
				new[] { "SYSMNU", "System Management", "MAINMENU", "S", "" },
				new[] { "SUMN1130", "Theme Maintenance", "SYSMNU", "A", "" },
				new[] { "UDMN0001", "User Codes", "SYSMNU", "A", "" },
			};

			int sequence = 0;
			foreach (var item in seed)
			{
				var row = menu.NewMenuRow();
				row.Company = company;
				row.MenuID = item[0];
				row.MenuDesc = item[1];
				row.ParentMenuID = item[2];
				row.OptionType = item[3];
				row.Arguments = item[4];
				row.Sequence = ++sequence;
				menu.AddMenuRow(row);
			}

			menu.AcceptChanges();
		}

		#endregion

		#region Favorites

		public FavoriteDataSet GetRows(string whereClauseFavFolder, string whereClauseFavItems, int pageSize, int absolutePage, out bool morePages)
		{
			var session = this.Open("GetFavoriteRows");

			var result = new FavoriteDataSet();
			result.EnforceConstraints = false;
			lock (this.Data)
			{
				var folders = Select(this.Data.Favorites.FavFolder, Combine("UserID = " + Literal(session.User.UserID), whereClauseFavFolder));
				morePages = Page(folders, pageSize, absolutePage, result.FavFolder);
				foreach (FavoriteDataSet.FavFolderRow folder in result.FavFolder)
				{
					var items = Select(this.Data.Favorites.FavItems, Combine("UserID = " + Literal(folder.UserID) + " AND FolderSeq = " + folder.FolderSeq, whereClauseFavItems));
					foreach (var item in items)
					{
						result.FavItems.ImportRow(item);
					}
				}
			}

			result.EnforceConstraints = true;
			this.ReturnContext();
			return result;
		}

		public FavoriteDataSet GetNewFavFolder(FavoriteDataSet ds, string userID)
		{
			var session = this.Open(nameof(GetNewFavFolder));
			CheckUser(session, userID);

			int next;
			lock (this.Data)
			{
				next = this.Data.Favorites.FavFolder.Where(r => Same(r.UserID, userID)).Select(r => r.FolderSeq)
					.Concat(ds.FavFolder.Where(r => r.RowState != DataRowState.Deleted && Same(r.UserID, userID)).Select(r => r.FolderSeq))
					.DefaultIfEmpty(0).Max() + 1;
			}

			var row = ds.FavFolder.NewFavFolderRow();
			row.UserID = session.User.UserID;
			row.FolderSeq = next;
			row.YPos = ds.FavFolder.Count;
			row.SysRowID = Guid.NewGuid();
			row.RowMod = "A";
			ds.FavFolder.AddFavFolderRow(row);

			this.ReturnContext();
			return ds;
		}

		public FavoriteDataSet GetNewFavItems(FavoriteDataSet ds, string userID, int folderSeq)
		{
			var session = this.Open(nameof(GetNewFavItems));
			CheckUser(session, userID);

			int next;
			lock (this.Data)
			{
				next = this.Data.Favorites.FavItems.Where(r => Same(r.UserID, userID) && r.FolderSeq == folderSeq).Select(r => r.ItemSeq)
					.Concat(ds.FavItems.Where(r => r.RowState != DataRowState.Deleted && Same(r.UserID, userID) && r.FolderSeq == folderSeq).Select(r => r.ItemSeq))
					.DefaultIfEmpty(0).Max() + 1;
			}

			var row = ds.FavItems.NewFavItemsRow();
			row.UserID = session.User.UserID;
			row.FolderSeq = folderSeq;
			row.ItemSeq = next;
			row.YPos = ds.FavItems.Count;
			row.SysRowID = Guid.NewGuid();
			row.RowMod = "A";
			ds.FavItems.AddFavItemsRow(row);

			this.ReturnContext();
			return ds;
		}

		public FavoriteDataSet Update(FavoriteDataSet ds)
		{
			var session = this.Open("UpdateFavorite");
			lock (this.Data)
			{
				CheckRowsOfUser(session, ds.FavFolder, "UserID");
				CheckRowsOfUser(session, ds.FavItems, "UserID");
				ApplyFavorites(ds.FavFolder, ds.FavItems);
			}

			this.ReturnContext();
			return ds.Reset<FavoriteDataSet>();
		}

		public void UpdateExt(UpdExtFavoriteDataSet ds, bool continueProcessingOnError, bool rollbackParentOnChildError, out bool errorsOccurred)
		{
			var session = this.Open(nameof(UpdateExt));
			lock (this.Data)
			{
				CheckRowsOfUser(session, ds.FavFolder, "UserID");
				CheckRowsOfUser(session, ds.FavItems, "UserID");
				ApplyFavorites(ds.FavFolder, ds.FavItems);
			}

			errorsOccurred = false;
			this.ReturnContext();
		}

		/// <summary>
		/// Items first when deleting (a folder goes with its items), folders first otherwise.
		/// </summary>
		private void ApplyFavorites(DataTable folders, DataTable items)
		{
			var stored = this.Data.Favorites;
			stored.EnforceConstraints = false;
			Apply(stored.FavItems, items, deletesOnly: true);
			Apply(stored.FavFolder, folders);
			Apply(stored.FavItems, items);
			foreach (var orphan in stored.FavItems.Where(i => stored.FavFolder.FindByUserIDFolderSeq(i.UserID, i.FolderSeq) == null).ToList())
			{
				stored.FavItems.Rows.Remove(orphan);
			}

			stored.AcceptChanges();
			stored.EnforceConstraints = true;
		}

		#endregion

		#region Shell layouts

		public ShellLayoutDataSet GetDefaultLayout(string homePageType, string homePageSubType)
		{
			this.Open(nameof(GetDefaultLayout));
			ShellLayoutDataSet result;
			lock (this.Data)
			{
				var published = this.Data.Published.Values.FirstOrDefault(p => p.IsHomeDefault && p.Type == homePageType && p.SubType == homePageSubType);
				result = ToLayoutDataSet(published?.LayoutID ?? string.Empty, published?.Layout);
			}

			this.ReturnContext();
			return result;
		}

		public bool IsLayoutPublished(string layoutID, string homePageType, string homePageSubType)
		{
			this.Open(nameof(IsLayoutPublished));
			bool published;
			lock (this.Data)
			{
				published = this.Data.Published.ContainsKey(PublishedKey(layoutID, homePageType, homePageSubType));
			}

			this.ReturnContext();
			return published;
		}

		public void PublishLayout(string personalLayoutID, string publishLayoutID, string securityCode, string homePageType, string homePageSubType)
		{
			var session = this.Open(nameof(PublishLayout));
			if (string.IsNullOrWhiteSpace(publishLayoutID))
			{
				throw Fault(new BLException("A layout ID is required."));
			}

			lock (this.Data)
			{
				var personal = this.Personal(session, homePageType, homePageSubType, personalLayoutID);
				this.Data.Published[PublishedKey(publishLayoutID, homePageType, homePageSubType)] = new PublishedLayout
				{
					LayoutID = publishLayoutID,
					Type = homePageType,
					SubType = homePageSubType,
					SecCode = securityCode ?? string.Empty,
					Layout = personal.Copy(this.FavoritesXml(session)),
				};
			}

			this.ReturnContext();
		}

		public void UnpublishLayout(string layoutID, string homePageType, string homePageSubType)
		{
			this.Open(nameof(UnpublishLayout));
			lock (this.Data)
			{
				if (!this.Data.Published.Remove(PublishedKey(layoutID, homePageType, homePageSubType)))
				{
					throw Fault(new RecordNotFoundException("Layout " + layoutID + " is not published."));
				}
			}

			this.ReturnContext();
		}

		public ShellLayoutDataSet SelectPublishedLayoutForUser(string layoutID, string homePageType, string homePageSubType, bool replaceFavorites)
		{
			var session = this.Open(nameof(SelectPublishedLayoutForUser));
			ShellLayoutDataSet result;
			lock (this.Data)
			{
				var published = this.GetPublished(layoutID, homePageType, homePageSubType);
				var personal = this.Personal(session, homePageType, homePageSubType, null);
				personal.Replace(published.Layout);
				personal.ReadOnly = true;
				if (replaceFavorites)
				{
					this.ReplaceFavorites(session, published.Layout.FavoritesXml);
				}

				result = ToLayoutDataSet(layoutID, published.Layout);
			}

			this.ReturnContext();
			return result;
		}

		public ShellLayoutListDataSet GetPublishedShellLayouts(string homePageType, string homePageSubType, bool onlyAccessible)
		{
			this.Open(nameof(GetPublishedShellLayouts));
			var result = new ShellLayoutListDataSet();
			lock (this.Data)
			{
				foreach (var published in this.Data.Published.Values.Where(p => p.Type == homePageType && p.SubType == homePageSubType).OrderBy(p => p.LayoutID))
				{
					var row = result.ShellLayoutList.NewShellLayoutListRow();
					row.LayoutID = published.LayoutID;
					row.SecCode = published.SecCode;
					row.IsHomeDefault = published.IsHomeDefault;
					result.ShellLayoutList.AddShellLayoutListRow(row);
				}
			}

			result.AcceptChanges();
			this.ReturnContext();
			return result;
		}

		public void SaveShellLayoutAsPersonal(string homePageType, string homePageSubType, string personalLayoutID)
		{
			var session = this.Open(nameof(SaveShellLayoutAsPersonal));
			lock (this.Data)
			{
				this.Personal(session, homePageType, homePageSubType, personalLayoutID).ReadOnly = false;
			}

			this.ReturnContext();
		}

		public bool IsCurrentPersonalLayoutReadonly(string homePageType, string homePageSubType, string personalLayoutID)
		{
			var session = this.Open(nameof(IsCurrentPersonalLayoutReadonly));
			bool readOnly;
			lock (this.Data)
			{
				readOnly = this.Personal(session, homePageType, homePageSubType, personalLayoutID).ReadOnly;
			}

			this.ReturnContext();
			return readOnly;
		}

		public ShellLayoutDataSet ImportShellLayout(string data, string homePageType, string homePageSubType, string personalLayoutID, bool replaceFavorites)
		{
			var session = this.Open(nameof(ImportShellLayout));
			var imported = new ShellLayoutDataSet();
			try
			{
				imported.ReadXml(new StringReader(data ?? string.Empty));
			}
			catch (Exception ex) when (ex is System.Xml.XmlException || ex is ArgumentException)
			{
				throw Fault(new BLException("The layout could not be read: " + ex.Message));
			}

			if (imported.ShellLayout.Count == 0)
			{
				throw Fault(new BLException("The file holds no layout."));
			}

			lock (this.Data)
			{
				var row = imported.ShellLayout[0];
				var personal = this.Personal(session, homePageType, homePageSubType, personalLayoutID);
				personal.Replace(new LayoutContent(row.ShellHomePage, row.ShellUserOptions, row.FavoriteItems));
				personal.ReadOnly = false;
				if (replaceFavorites)
				{
					this.ReplaceFavorites(session, row.FavoriteItems);
				}
			}

			this.ReturnContext();
			return imported;
		}

		public string ExportShellLayout(string homePageType, string homePageSubType, string personalLayoutID)
		{
			var session = this.Open(nameof(ExportShellLayout));
			string xml;
			lock (this.Data)
			{
				var personal = this.Personal(session, homePageType, homePageSubType, personalLayoutID);
				xml = ToLayoutDataSet(personalLayoutID, personal.Copy(this.FavoritesXml(session))).GetXml();
			}

			this.ReturnContext();
			return xml;
		}

		public ShellLayoutDataSet ResetToDefaultLayout(string homePageType, string homePageSubType, string personalLayoutID)
		{
			var session = this.Open(nameof(ResetToDefaultLayout));
			ShellLayoutDataSet result;
			lock (this.Data)
			{
				var published = this.Data.Published.Values.FirstOrDefault(p => p.IsHomeDefault && p.Type == homePageType && p.SubType == homePageSubType);
				var personal = this.Personal(session, homePageType, homePageSubType, personalLayoutID);
				personal.Replace(published?.Layout ?? new LayoutContent(null, null, null));
				personal.ReadOnly = false;
				result = ToLayoutDataSet(published?.LayoutID ?? string.Empty, published?.Layout);
			}

			this.ReturnContext();
			return result;
		}

		public byte[] GetCurrentCompanySiteLogo()
		{
			this.Open(nameof(GetCurrentCompanySiteLogo));
			this.ReturnContext();

			// No company or site logo was ever sent to the stand-in: there is none (null).
			return null;
		}

		public void UpdateSecurityCodeForPublishedLayout(string layoutID, string securityCode, string homePageType, string homePageSubType)
		{
			this.Open(nameof(UpdateSecurityCodeForPublishedLayout));
			lock (this.Data)
			{
				this.GetPublished(layoutID, homePageType, homePageSubType).SecCode = securityCode ?? string.Empty;
			}

			this.ReturnContext();
		}

		public void SetAsSystemDefaultLayout(string layoutID, string homePageType, string homePageSubType)
		{
			this.Open(nameof(SetAsSystemDefaultLayout));
			lock (this.Data)
			{
				var chosen = this.GetPublished(layoutID, homePageType, homePageSubType);
				foreach (var published in this.Data.Published.Values.Where(p => p.Type == homePageType && p.SubType == homePageSubType))
				{
					published.IsHomeDefault = ReferenceEquals(published, chosen);
				}
			}

			this.ReturnContext();
		}

		public HomePageDataSet GetHomePageForUser(string homePageType, string homePageSubType, string personalLayoutID, ref string noAccessWarning)
		{
			var session = this.Open(nameof(GetHomePageForUser));
			HomePageDataSet result;
			lock (this.Data)
			{
				result = this.Personal(session, homePageType, homePageSubType, personalLayoutID).HomePage.Reset<HomePageDataSet>();
			}

			this.ReturnContext();
			return result;
		}

		public void UpdateHomePageForUser(string homePageType, string homePageSubType, string personalLayoutID, HomePageDataSet ds)
		{
			var session = this.Open(nameof(UpdateHomePageForUser));
			lock (this.Data)
			{
				var personal = this.Personal(session, homePageType, homePageSubType, personalLayoutID);
				personal.HomePage.Clear();
				Apply(personal.HomePage.HomeTileGroup, ds.HomeTileGroup);
				Apply(personal.HomePage.HomeTile, ds.HomeTile);
				personal.HomePage.AcceptChanges();
			}

			this.ReturnContext();
		}

		public UserOptionsDataSet GetUserOptionsForUser(string homePageType, string homePageSubType, string personalLayoutID)
		{
			var session = this.Open(nameof(GetUserOptionsForUser));
			UserOptionsDataSet result;
			lock (this.Data)
			{
				result = this.Personal(session, homePageType, homePageSubType, personalLayoutID).UserOptions.Reset<UserOptionsDataSet>();
			}

			this.ReturnContext();
			return result;
		}

		public void UpdateUserOptionsForUser(string homePageType, string homePageSubType, string personalLayoutID, UserOptionsDataSet ds)
		{
			var session = this.Open(nameof(UpdateUserOptionsForUser));
			lock (this.Data)
			{
				var personal = this.Personal(session, homePageType, homePageSubType, personalLayoutID);
				Apply(personal.UserOptions.UserOptions, ds.UserOptions);
				personal.UserOptions.AcceptChanges();
			}

			this.ReturnContext();
		}

		/// <summary>
		/// The user's personal layout of that home page type and sub type (one per user and type).
		/// </summary>
		private PersonalLayout Personal(ServerSession session, string homePageType, string homePageSubType, string personalLayoutID)
		{
			var key = string.Join("\u001f", session.User.UserID.ToUpperInvariant(), homePageType, homePageSubType);
			PersonalLayout personal;
			if (!this.Data.Personal.TryGetValue(key, out personal))
			{
				personal = new PersonalLayout();
				this.Data.Personal[key] = personal;
			}

			return personal;
		}

		private PublishedLayout GetPublished(string layoutID, string homePageType, string homePageSubType)
		{
			PublishedLayout published;
			if (!this.Data.Published.TryGetValue(PublishedKey(layoutID, homePageType, homePageSubType), out published))
			{
				throw Fault(new RecordNotFoundException("Layout " + layoutID + " is not published."));
			}

			return published;
		}

		private static string PublishedKey(string layoutID, string homePageType, string homePageSubType)
		{
			return string.Join("\u001f", (layoutID ?? string.Empty).Trim().ToUpperInvariant(), homePageType, homePageSubType);
		}

		private string FavoritesXml(ServerSession session)
		{
			var favorites = new FavoriteDataSet { EnforceConstraints = false };
			CopyRows(this.Data.Favorites.FavFolder, favorites.FavFolder, "UserID = " + Literal(session.User.UserID));
			CopyRows(this.Data.Favorites.FavItems, favorites.FavItems, "UserID = " + Literal(session.User.UserID));
			return favorites.GetXml();
		}

		/// <summary>
		/// The user's favourites become those of the layout.
		/// </summary>
		private void ReplaceFavorites(ServerSession session, string favoritesXml)
		{
			var stored = this.Data.Favorites;
			stored.EnforceConstraints = false;
			foreach (var row in stored.FavItems.Where(r => Same(r.UserID, session.User.UserID)).ToList())
			{
				stored.FavItems.Rows.Remove(row);
			}

			foreach (var row in stored.FavFolder.Where(r => Same(r.UserID, session.User.UserID)).ToList())
			{
				stored.FavFolder.Rows.Remove(row);
			}

			var layout = new FavoriteDataSet { EnforceConstraints = false };
			if (!string.IsNullOrEmpty(favoritesXml))
			{
				layout.ReadXml(new StringReader(favoritesXml));
			}

			foreach (var folder in layout.FavFolder)
			{
				folder.UserID = session.User.UserID;
				stored.FavFolder.ImportRow(folder);
			}

			foreach (var item in layout.FavItems)
			{
				item.UserID = session.User.UserID;
				stored.FavItems.ImportRow(item);
			}

			stored.AcceptChanges();
			stored.EnforceConstraints = true;
		}

		private static ShellLayoutDataSet ToLayoutDataSet(string layoutID, LayoutContent layout)
		{
			var result = new ShellLayoutDataSet();
			if (layout != null)
			{
				var row = result.ShellLayout.NewShellLayoutRow();
				row.LayoutID = layoutID;
				row.ShellHomePage = layout.HomePageXml;
				row.ShellUserOptions = layout.UserOptionsXml;
				row.FavoriteItems = layout.FavoritesXml;
				result.ShellLayout.AddShellLayoutRow(row);
				result.AcceptChanges();
			}

			return result;
		}

		#endregion

		#region Security, tokens, reader

		public SecurityListDataSet GetListEx(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			this.Open(nameof(GetListEx));
			var result = new SecurityListDataSet();
			lock (this.Data)
			{
				morePages = Page(Select(this.Data.Security.SecurityList, whereClause), pageSize, absolutePage, result.SecurityList);
			}

			this.ReturnContext();
			return result;
		}

		public TokenServiceDataSet GetAccessToken(Guid clientID, string clientSecret, string scope)
		{
			this.Open(nameof(GetAccessToken));

			// A new random token for each call; it is said to last an hour.
			var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

			var result = new TokenServiceDataSet();
			var row = result.TokenService.NewTokenServiceRow();
			row.AccessToken = token;
			row.ExpiresIn = 3600;
			result.TokenService.AddTokenServiceRow(row);
			result.AcceptChanges();

			this.ReturnContext();
			return result;
		}

		/// <summary>
		/// The sites of the user's companies (Ice:BO:Plant) and the external companies
		/// (Ice:BO:ExtCompany, none were ever sent to the stand-in).
		/// </summary>
		public DataSet GetList(string serviceNamespace, string whereClause, string columnList)
		{
			var session = this.Open(nameof(GetList));

			DataTable table;
			switch (serviceNamespace)
			{
				case "Ice:BO:Plant":
					table = new DataTable("Plant");
					table.Columns.Add("Company");
					table.Columns.Add("Plant");
					table.Columns.Add("Name");
					foreach (var company in session.User.Companies)
					{
						table.Rows.Add(company.CompanyID, company.PlantID, company.PlantName);
					}

					break;

				case "Ice:BO:ExtCompany":
					table = new DataTable("ExtCompany");
					foreach (var name in new[] { "Company", "ExtCompanyID", "AppServerURL", "ExtCompanyName", "ExtSystemID" })
					{
						table.Columns.Add(name);
					}

					break;

				case "Ice:BO:LangName":
					table = new DataTable("LangName");
					table.Columns.Add("LangNameID");
					table.Columns.Add("Description");
					foreach (var language in this.State.Users.Values.Select(u => u.LanguageID).Where(l => !string.IsNullOrEmpty(l)).Distinct(StringComparer.OrdinalIgnoreCase))
					{
						table.Rows.Add(language, language);
					}

					break;

				case "Ice:BO:Solution":
				case "Ice:BO:Workstation":
					// No solutions or workstations were ever sent to the stand-in.
					table = new DataTable(serviceNamespace.Substring("Ice:BO:".Length));
					table.Columns.Add(table.TableName + "ID");
					table.Columns.Add("Description");
					break;

				default:
					throw Fault(new RecordNotFoundException("Unknown business object " + serviceNamespace + "."));
			}

			var result = new DataSet("List");
			var list = table.Clone();
			foreach (var row in Select(table, whereClause))
			{
				list.ImportRow(row);
			}

			if (!string.IsNullOrWhiteSpace(columnList))
			{
				var wanted = new HashSet<string>(columnList.Split(',').Select(c => c.Trim()), StringComparer.OrdinalIgnoreCase);
				foreach (var column in list.Columns.Cast<DataColumn>().Where(c => !wanted.Contains(c.ColumnName)).ToList())
				{
					list.Columns.Remove(column);
				}
			}

			result.Tables.Add(list);
			result.AcceptChanges();
			this.ReturnContext();
			return result;
		}

		#endregion

		#region File store and queries

		public Guid Create(byte[] content, string fileName, string company, string tenantID, string description)
		{
			this.Open(nameof(Create));
			var id = Guid.NewGuid();
			lock (this.Data)
			{
				this.Data.Files[id] = content ?? new byte[0];
			}

			this.ReturnContext();
			return id;
		}

		public byte[] ReadBytes(Guid fileID)
		{
			this.Open(nameof(ReadBytes));
			byte[] content;
			lock (this.Data)
			{
				if (!this.Data.Files.TryGetValue(fileID, out content))
				{
					throw Fault(new RecordNotFoundException("File " + fileID + " not found."));
				}
			}

			this.ReturnContext();
			return content;
		}

		/// <summary>
		/// The queries the stand-in has: UD01, the user-defined table the DMT imports into.
		/// </summary>
		private static readonly string[][] UD01Fields =
		{
			new[] { "UD01_Company", "Company" }, new[] { "UD01_Key1", "Key 1" }, new[] { "UD01_Key2", "Key 2" }, new[] { "UD01_Key3", "Key 3" },
			new[] { "UD01_Key4", "Key 4" }, new[] { "UD01_Key5", "Key 5" }, new[] { "UD01_Character01", "Character 01" }, new[] { "UD01_Number01", "Number 01" },
			new[] { "UD01_Date01", "Date 01" }, new[] { "UD01_CheckBox01", "Check Box 01" },
		};

		DataSet DynamicQuerySvcContract.GetList(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			this.Open("GetQueryList");
			var table = new DataTable("DynamicQueryDesignerList");
			table.Columns.Add("QueryID");
			table.Columns.Add("Description");
			table.Columns.Add("IsDashboard", typeof(bool));
			table.Rows.Add("UD01", "User Defined 01", true);

			var result = new DataSet("DynamicQueryDesignerList");
			var list = table.Clone();
			result.Tables.Add(list);
			morePages = Page(Select(table, whereClause), pageSize, absolutePage, list);
			this.ReturnContext();
			return result;
		}

		DataSet DynamicQuerySvcContract.GetByID(string queryID)
		{
			this.Open("GetQuery");
			if (!string.Equals(queryID, "UD01", StringComparison.OrdinalIgnoreCase))
			{
				throw Fault(new RecordNotFoundException(string.Format("BAQ {0} not found.", queryID)));
			}

			var table = new DataTable("QueryField");
			table.Columns.Add("FieldName");
			table.Columns.Add("FieldLabel");
			foreach (var field in UD01Fields)
			{
				table.Rows.Add(field[0], field[1]);
			}

			var result = new DataSet("Query");
			result.Tables.Add(table);
			result.AcceptChanges();
			this.ReturnContext();
			return result;
		}

		#endregion

		#region Row helpers

		/// <summary>
		/// Receives the call and returns the open session it names.
		/// </summary>
		private ServerSession Open(string operation)
		{
			return this.GetSession(this.Receive(operation));
		}

		private static void CheckUser(ServerSession session, string userID)
		{
			if (!Same(session.User.UserID, userID))
			{
				throw Fault(new UnauthorizedAccessException(string.Format("User {0} may not read or change the data of user {1}.", session.User.UserID, userID)));
			}
		}

		private static void CheckRowsOfUser(ServerSession session, DataTable table, string column)
		{
			foreach (DataRow row in table.Rows)
			{
				var version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
				CheckUser(session, Convert.ToString(row[column, version]));
			}
		}

		private static bool Same(string a, string b)
		{
			return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A string literal of a DataTable filter.
		/// </summary>
		private static string Literal(string value)
		{
			return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
		}

		private static string Combine(string filter, string whereClause)
		{
			var where = SplitWhere(whereClause).Item1;
			return string.IsNullOrWhiteSpace(where) ? filter : filter + " AND (" + where + ")";
		}

		/// <summary>
		/// A where clause of the client ("UserId = 'x' by yPos") as a filter and a sort.
		/// </summary>
		private static Tuple<string, string> SplitWhere(string whereClause)
		{
			var text = (whereClause ?? string.Empty).Trim();
			int by = text.LastIndexOf(" by ", StringComparison.OrdinalIgnoreCase);
			if (text.StartsWith("by ", StringComparison.OrdinalIgnoreCase))
			{
				return Tuple.Create(string.Empty, text.Substring(3).Trim());
			}

			return by < 0 ? Tuple.Create(text, string.Empty) : Tuple.Create(text.Substring(0, by).Trim(), text.Substring(by + 4).Trim());
		}

		private static DataRow[] Select(DataTable table, string whereClause)
		{
			var parts = SplitWhere(whereClause);
			var sort = parts.Item2;
			try
			{
				return table.Select(parts.Item1, sort);
			}
			catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException || ex is IndexOutOfRangeException)
			{
				throw Fault(new BLException("Invalid where clause: " + whereClause));
			}
		}

		/// <summary>
		/// Copies one page of rows (all when pageSize is 0) and tells whether more follow.
		/// </summary>
		private static bool Page(DataRow[] rows, int pageSize, int absolutePage, DataTable target)
		{
			var page = pageSize > 0 ? rows.Skip(Math.Max(absolutePage - 1, 0) * pageSize).Take(pageSize) : rows;
			foreach (var row in page)
			{
				target.ImportRow(row);
			}

			target.AcceptChanges();
			return pageSize > 0 && Math.Max(absolutePage, 1) * pageSize < rows.Length;
		}

		private static void CopyRows(DataTable source, DataTable target, string filter)
		{
			foreach (var row in source.Select(filter))
			{
				target.ImportRow(row);
			}

			target.AcceptChanges();
		}

		/// <summary>
		/// Applies the rows sent to the stored table: deleted rows (or RowMod "D"/"[Delete]") are
		/// removed, added and changed rows (or RowMod "A"/"U") written over the stored row of the
		/// same key; unchanged rows are left alone.
		/// </summary>
		private static void Apply(DataTable stored, DataTable sent, bool deletesOnly = false)
		{
			foreach (DataRow row in sent.Rows.Cast<DataRow>().ToList())
			{
				bool deleted = row.RowState == DataRowState.Deleted;
				string rowMod = deleted || !sent.Columns.Contains("RowMod") ? string.Empty : Convert.ToString(row["RowMod"]);
				var version = deleted ? DataRowVersion.Original : DataRowVersion.Current;
				var key = stored.PrimaryKey.Select(c => row[c.ColumnName, version]).ToArray();
				var existing = key.Length == 0 ? null : stored.Rows.Find(key);

				if (deleted || rowMod == "D" || rowMod == "[Delete]")
				{
					if (existing != null)
					{
						stored.Rows.Remove(existing);
					}

					continue;
				}

				if (deletesOnly || (row.RowState == DataRowState.Unchanged && rowMod != "A" && rowMod != "U"))
				{
					continue;
				}

				var target = existing ?? stored.NewRow();
				foreach (DataColumn column in stored.Columns)
				{
					if (sent.Columns.Contains(column.ColumnName))
					{
						target[column.ColumnName] = row[column.ColumnName];
					}
				}

				if (stored.Columns.Contains("RowMod"))
				{
					target["RowMod"] = string.Empty;
				}

				if (existing == null)
				{
					stored.Rows.Add(target);
				}
			}

			stored.AcceptChanges();
		}

		#endregion
	}

	/// <summary>
	/// What the shell services keep.
	/// </summary>
	public class ShellData
	{
		public UserFileDataSet UserFile { get; } = new UserFileDataSet();

		public MenuDataSet Menu { get; } = new MenuDataSet();

		public MenuTabDataSet MenuTab { get; } = new MenuTabDataSet();

		public FavoriteDataSet Favorites { get; } = new FavoriteDataSet();

		public SecurityListDataSet Security { get; } = new SecurityListDataSet();

		public Dictionary<string, PersonalLayout> Personal { get; } = new Dictionary<string, PersonalLayout>();

		public Dictionary<string, PublishedLayout> Published { get; } = new Dictionary<string, PublishedLayout>();

		public Dictionary<Guid, byte[]> Files { get; } = new Dictionary<Guid, byte[]>();

		public Dictionary<string, string> UserStrings { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// A layout as XML of its home page, user options and favourites.
	/// </summary>
	public class LayoutContent
	{
		public LayoutContent(string homePageXml, string userOptionsXml, string favoritesXml)
		{
			this.HomePageXml = homePageXml ?? string.Empty;
			this.UserOptionsXml = userOptionsXml ?? string.Empty;
			this.FavoritesXml = favoritesXml ?? string.Empty;
		}

		public string HomePageXml { get; }

		public string UserOptionsXml { get; }

		public string FavoritesXml { get; }
	}

	/// <summary>
	/// A user's own layout; read-only while it is a published layout the user picked.
	/// </summary>
	public class PersonalLayout
	{
		public HomePageDataSet HomePage { get; } = new HomePageDataSet();

		public UserOptionsDataSet UserOptions { get; } = new UserOptionsDataSet();

		public bool ReadOnly { get; set; }

		public LayoutContent Copy(string favoritesXml)
		{
			return new LayoutContent(this.HomePage.GetXml(), this.UserOptions.GetXml(), favoritesXml);
		}

		public void Replace(LayoutContent layout)
		{
			Read(this.HomePage, layout.HomePageXml);
			Read(this.UserOptions, layout.UserOptionsXml);
		}

		private static void Read(DataSet target, string xml)
		{
			target.Clear();
			if (!string.IsNullOrEmpty(xml))
			{
				target.ReadXml(new StringReader(xml));
			}

			target.AcceptChanges();
		}
	}

	public class PublishedLayout
	{
		public string LayoutID { get; set; }

		public string Type { get; set; }

		public string SubType { get; set; }

		public string SecCode { get; set; }

		public bool IsHomeDefault { get; set; }

		public LayoutContent Layout { get; set; }
	}

	internal static class DataSetCopy
	{
		/// <summary>
		/// A copy of the DataSet with its rows as they are now (no pending changes).
		/// </summary>
		public static T Reset<T>(this T source)
			where T : DataSet, new()
		{
			var copy = new T { EnforceConstraints = false };
			copy.Merge(source, false);
			foreach (DataTable table in copy.Tables)
			{
				if (table.Columns.Contains("RowMod"))
				{
					foreach (DataRow row in table.Rows)
					{
						if (row.RowState != DataRowState.Deleted)
						{
							row["RowMod"] = string.Empty;
						}
					}
				}
			}

			copy.AcceptChanges();
			copy.EnforceConstraints = source.EnforceConstraints;
			return copy;
		}
	}
}
