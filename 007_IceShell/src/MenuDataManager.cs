/*
 * Builds and caches the company, plant, menu and favorites data that the main menu binds to, all
 * read from the SessionManager passed to the constructor. Each collection is built lazily on first
 * read and kept until its backing field is cleared: setting MenuData drops the menu caches, and
 * UpdateFavorites drops the favorite folder caches. The favorites methods look up or create rows
 * through the layout's FavoritesDataManager, change them, and then call UpdateFavorites to save
 * them. Lookups by ID compare without regard to case and use SingleOrDefault, so two matching
 * entries make them throw.
 */
using Brironix.ServiceModel;
using Ice.BO;
using Ice.BO.WrapperHelpers;
using Ice.Lib.ExtendedProps;
using static Ice.Lib.UI.SessionData;
using IceShell.Apps.Controls;
using IceShell.Apps.Layout;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace IceShell
{
	/// <summary>
	/// Main Menu has to work with Menu Data
	/// </summary>
	public class MenuDataManager
	{
		SessionManager _sessionManager;
		ObservableCollection<CompanyData> _companiesCollection;
		ObservableCollection<PlantData> _plantsCollection;
		ObservableCollection<CompanyPlantData> _companiesAndPlantsCollection;
		CompanyDataTable _companiesTable;
		PlantDataTable _plantsTable;
		ObservableCollection<Menu> _menusList;
		CollectionViewSource _menusView;
		CollectionViewSource _menuItemsOnly;
		Ice.BO.MenuDataSet _menuData;

		#region Methods for Favorites

		List<FavoriteFolder> _favoriteFolders;
		Dictionary<int, FavoriteFolder> _indexedFolders;

		FavoritesDataManager FavoritesManager { get { return _sessionManager.LayoutManager.FavoritesManager; } }

		#endregion Methods for Favorites 
		
		public MenuDataManager(SessionManager sessionManager)
		{
			_sessionManager = sessionManager;
		}


		#region Parent Properties


		/// <summary>
		/// Each company's display name is "CompanyID, Name", for example "A1, Main Works".
		/// CompaniesAndPlants uses the bare Name for the same companies.
		/// </summary>
		public ObservableCollection<CompanyData> Companies
		{
			get
			{
				if (_companiesCollection == null)
				{
					_companiesCollection = new ObservableCollection<CompanyData>();
					foreach (System.Data.DataRow dataRow in CompanyListTbl.Rows)
					{
						_companiesCollection.Add(new CompanyData(dataRow["AppServerURL"].ToString(), dataRow["CompanyID"].ToString(),
							dataRow["CompanyID"].ToString() + ", " + dataRow["Name"].ToString(), false, dataRow["CurPlant"].ToString()));
					}
				}
				return _companiesCollection;
			}
		}

		public ObservableCollection<CompanyPlantData> CompaniesAndPlants
		{
			get
			{
				if (_companiesAndPlantsCollection == null)
				{
					// The first entry pairs no company with no plant. After it comes one entry per
					// plant of each company, or a single company-only entry when the company has
					// no plants.
					_companiesAndPlantsCollection = new ObservableCollection<CompanyPlantData>();
					_companiesAndPlantsCollection.Add(new CompanyPlantData(null, null));

					foreach (System.Data.DataRow dataRow in CompanyListTbl.Rows)
					{
						CompanyData company = new CompanyData(dataRow["AppServerURL"].ToString(), 
							dataRow["CompanyID"].ToString(),
							dataRow["Name"].ToString(),
							false, 
							dataRow["CurPlant"].ToString());

						// GetPlantsForCompany reuses one shared collection, so its plants are
						// copied into CompanyPlantData here before the next company's call clears
						// it.
						ObservableCollection<PlantData> plants = GetPlantsForCompany(dataRow["CompanyID"].ToString());

						if (plants.Count > 0)
						{
							foreach (PlantData plant in plants)
							{
								_companiesAndPlantsCollection.Add(new CompanyPlantData(company, plant));
							}
						}
						else
						{
							_companiesAndPlantsCollection.Add(new CompanyPlantData(company, null));
						}

					}
				}
				return _companiesAndPlantsCollection;
			}
		}

		public ObservableCollection<Menu> MenusList
		{
			get
			{
				if (_menusList == null)
				{
					ObservableCollection<Menu> newMenusList = new ObservableCollection<Menu>();
					var root = GetRootMenu();
					if (root != null)
					{
						recurseBuildMenusList(root, newMenusList);
					}
					// The list is sorted using Menu's own comparison. Callers receive this sorted
					// copy, not the list that was built during the walk.
					_menusList = new ObservableCollection<Menu>(newMenusList.OrderBy(menu => menu));
				}
				return _menusList;
			}
		}

		/// <summary>
		/// Both views read the same cached MenusList. Once MenuData is replaced, a view that was
		/// already bound still points at the old list.
		/// </summary>
		public CollectionViewSource MenuItems
		{
			get
			{
				if (_menusView == null)
				{
					_menusView = new CollectionViewSource();
					_menusView.Source = MenusList;
				}
				return _menusView;
			}
		}

		public CollectionViewSource MenuItemsOnly
		{
			get
			{
				if (_menuItemsOnly == null)
				{
					_menuItemsOnly = new CollectionViewSource();
					_menuItemsOnly.Source = MenusList;
					_menuItemsOnly.Filter += new FilterEventHandler(showMenuItemsOnly);
					// The filter is attached after Source is set, so the view is refreshed once to
					// apply it to the items already present.
					_menuItemsOnly.View.Refresh();                    
                }
				return _menuItemsOnly;
			}
		}

		private CompanyDataTable CompanyListTbl
		{
			get
			{
				if (_companiesTable == null)
				{
					_companiesTable = _sessionManager.SessionData.Company;
				}

				return _companiesTable;
			}
		}

		private PlantDataTable PlantListTbl
		{
			get
			{
				if (_plantsTable == null)
				{
					_plantsTable = _sessionManager.SessionData.Plant;
				}

				return _plantsTable;
			}
		}

		/// <summary>
		/// Items that are not a Menu keep the default Accepted value. Menus are shown only when
		/// they are not folders.
		/// </summary>
		private void showMenuItemsOnly(object sender, FilterEventArgs e)
		{
			var item = e.Item as Menu;
			if (item != null)
				e.Accepted = (item.IsFolder == false);
		}
		#endregion Parent Properties

		#region Menus Data related

		/// <summary>
		/// Walks the tree depth first and gives each child a slash-joined Path. For example, a
		/// child "Sales" under an empty-path parent gets "Sales", and its child "Orders" gets
		/// "Sales/Orders". A menu whose Path is empty is not listed and adds no prefix to its
		/// children.
		/// </summary>
		void recurseBuildMenusList(Menu parent, ObservableCollection<Menu> list)
		{
			//Do not add root to the cache as it is not required for the search. Feel free to add to the search if you want the parent
			if (parent.Path != string.Empty)
			{
				list.Add(parent);
			}
			string path = parent.Path == string.Empty ? string.Empty : parent.Path + "/";

			foreach (var child in parent.Children)
			{
				child.Path = path + child.MenuDesc;
				recurseBuildMenusList(child, list);
			}
		}

		#endregion Menus Data

		#region Company/Plant related

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted DataTable filter literal, for
		/// example "A'B" becomes "A''B". Null stays null.
		/// </summary>
		static string EscapeFilterValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Keeps one shared collection for the company that was asked for last. The rows are
		/// returned without a new query only when the cached first plant's Company matches. An
		/// empty cache, including one for a company that has no plants, is rebuilt every time.
		/// </summary>
		internal ObservableCollection<PlantData> GetPlantsForCompany(string companyID)
		{
			if (_plantsCollection == null)
			{
				_plantsCollection = new ObservableCollection<PlantData>();
			}
			else if (_plantsCollection.Count > 0)
			{
				if (_plantsCollection[0].Company.Equals(companyID, StringComparison.InvariantCultureIgnoreCase))
				{
					return _plantsCollection;
				}
			}

			// The same instance is cleared and refilled, so anyone still holding it from an
			// earlier call sees the new company's plants.
			_plantsCollection.Clear();

			if(string.IsNullOrEmpty(companyID))
			{
				return _plantsCollection;
			}

			// The filter stays set on the table's shared DefaultView after this method returns.
			PlantListTbl.DefaultView.RowFilter = "CompanyID='" + EscapeFilterValue(companyID) + "'";
			foreach (System.Data.DataRowView dataRow in PlantListTbl.DefaultView)
			{
				_plantsCollection.Add(new PlantData(dataRow["AppServerURL"].ToString(), dataRow["CompanyID"].ToString(),
						dataRow["PlantID"].ToString(), dataRow["Name"].ToString(), false));
			}
			return _plantsCollection;
		}

		internal string GetCompanyName(string companyID)
		{
			return Companies.Where(r => r.CompanyID.Equals(companyID, StringComparison.InvariantCultureIgnoreCase))
				.Select(r => r.Name).SingleOrDefault();
		}

		internal string GetPlantName(string plantID, string companyID)
		{
			return GetPlantsForCompany(companyID).Where(plantData => plantData.Plant.Equals(plantID, StringComparison.InvariantCultureIgnoreCase) 
																	&& plantData.Company.Equals(companyID, StringComparison.InvariantCultureIgnoreCase))
				.Select(plantData => plantData.Name).SingleOrDefault();
		}

		internal void SetCurrentCompany(string companyID)
		{
			var currCompany = Companies.Where(r => r.IsCurrent).SingleOrDefault();
			if (currCompany != null) currCompany.IsCurrent = false;

			currCompany = Companies.Where(r => r.CompanyID.Equals(companyID, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
			if (currCompany != null) currCompany.IsCurrent = true;
		}

		internal CompanyPlantData GetCompanyPlantData(string companyID, string plantID)
		{
			// The key is the company ID, followed by "-" and the plant ID when a plant is given.
			// For example, "A1" with "P2" gives "A1-P2", "A1" with no plant gives "A1", and a null
			// company with no plant gives "". The key is matched against each entry's
			// CompanyWithPlantID.
			string keyValue = (companyID ?? "") + (string.IsNullOrEmpty(plantID) ? string.Empty : "-" + plantID);
						

			return CompaniesAndPlants.Where(r => r.CompanyWithPlantID.Equals(keyValue, StringComparison.InvariantCultureIgnoreCase))
				.SingleOrDefault();
		}

		#endregion Company/Plant related

		#region Menu Data and methods

		public Ice.BO.MenuDataSet MenuData
		{
			get
			{
				if (_menuData == null)
				{
					_menuData = _sessionManager.SessionCache.CurrentSessionMenus;
				}
				return _menuData;
			}
			// Replacing the menu data clears every cache derived from it, so MenusList, MenuItems
			// and MenuItemsOnly are rebuilt on their next read.
			set
			{
				_menuData = value;
				_menusList = null;
				_menusView = null;
				_menuItemsOnly = null;
			}
		}

		public List<Menu> GetMenuFoldersForParent(string parentMenuID)
		{
			string theParentMenuID = parentMenuID;
			if (theParentMenuID == null)
			{
				// Only null falls back to the session's start menu; an empty string is used as
				// given.
				theParentMenuID = _sessionManager.StartMenuID;
			}

			List<Menu> menuList = new List<Menu>();
			// Returns child rows whose OptionType is 's', in Sequence order, and wraps each one in
			// a new Menu. No match gives an empty list.
			var menuRows = MenuData.Menu.Select("ParentMenuID = '" + EscapeFilterValue(theParentMenuID) + "'  and OptionType = 's'", "Sequence");
			foreach (MenuDataSet.MenuRow menuRow in menuRows)
			{
				menuList.Add(new Menu(menuRow, MenuData));
			}
			return menuList;
		}

		public Menu GetByMenuID(string menuID)
		{
			var menuRow = MenuData.Menu.Select("MenuID = '" + EscapeFilterValue(menuID) + "'");
			if (menuRow.Length > 0)
			{
				return new Menu((MenuDataSet.MenuRow)menuRow[0], MenuData);
			}
			return null;

		}

		public Menu GetRootMenu()
		{
			var menuRow = MenuData.Menu.Select("MenuID = '" + EscapeFilterValue(_sessionManager.StartMenuID) + "'");
			if (menuRow.Length == 0)
			{
				return null;
			}
			return new Menu((MenuDataSet.MenuRow)menuRow[0], MenuData);
		}


		#endregion Menu Data and methods

		#region Favorites Data and methods

		Ice.BO.FavoriteDataSet.FavFolderRow GetNewFavoriteFolder()
		{
			return _sessionManager.LayoutManager.FavoritesManager.GetNewFavoriteFolder();
		}

		/// <summary>
		/// Rebuilds the ordered list and the index by FolderSeq together. If two rows share a
		/// FolderSeq, Dictionary.Add throws.
		/// </summary>
		void buildFavoriteFolders()
		{
			_favoriteFolders = new List<FavoriteFolder>();
			_indexedFolders = new Dictionary<int, FavoriteFolder>();
			foreach (Ice.BO.FavoriteDataSet.FavFolderRow favFolderRow in FavoritesManager.GetAllFavFolderRowsOrderedByYPos(false))
			{
				FavoriteFolder folder = new FavoriteFolder(favFolderRow, _sessionManager.LayoutManager.FavoritesManager, MenuData);
				_favoriteFolders.Add(folder);
				_indexedFolders.Add(folder.FolderSeq, folder);
			}
		}

		public List<FavoriteFolder> GetFavoriteFolders()
		{
			if (_favoriteFolders == null)
			{
				buildFavoriteFolders();
			}
			return _favoriteFolders;
		}

		/// <summary>
		/// Builds the folder cache if it is missing, then returns null for an unknown FolderSeq
		/// instead of throwing.
		/// </summary>
		public FavoriteFolder GetFavoriteFolder(int folderSeq)
		{
			if (_favoriteFolders == null)
			{
				buildFavoriteFolders();
			}
			if (_indexedFolders.ContainsKey(folderSeq) == false)
			{
				return null;
			}
			return _indexedFolders[folderSeq];
		}

		/// <summary>
		/// Add
		/// </summary>
		public int AddFavoriteMenuItem(Menu menuRow, int folderSeq,
			string companyID = null, string appserver = null, string plant = null)
		{
			Ice.BO.FavoriteDataSet.FavItemsRow newRow = FavoritesManager.GetNewFavoriteItem(folderSeq);
			newRow.UserID = _sessionManager.UserID;
			// Descriptions longer than 40 characters are cut down, so a 55-character menu
			// description keeps only its first 40.
			newRow.Description = (menuRow.MenuDesc.Length > 40 ? menuRow.MenuDesc.Substring(0, 40) : menuRow.MenuDesc);
			newRow.FolderSeq = folderSeq;
			newRow.MenuName = (menuRow == null ? "" : menuRow.MenuID);
			newRow.ItemName = (menuRow == null ? "" : menuRow.MenuID);
			newRow.ItemType = "MfgSysProgram";
			// The new item is placed at the next free vertical position that FavoritesManager
			// reports.
			newRow.YPos = FavoritesManager.GetNextAvailableYPos();

				if (newRow.ItemType == "MfgSysProgram")
				{
					// When adding a shortcut company and plant need to come from the original fav row
					// Not from the session data table
					newRow.CompanyID = string.IsNullOrEmpty(companyID) ? string.Empty : companyID;
					newRow.PlantID = string.IsNullOrEmpty(plant) ? string.Empty : plant;
					// A given server other than the current one is kept. Otherwise the AppServerURL
					// is stored only when the current server differs from the initial one, so
					// shortcuts on the initial server stay server-neutral.
					if (!string.IsNullOrEmpty(appserver) && !appserver.Equals(_sessionManager.SessionCache.CurrentSession.AppServer, StringComparison.OrdinalIgnoreCase))
					{
						newRow.AppServerURL = appserver;
					}
					else if (!_sessionManager.SessionCache.CurrentSession.AppServer.Equals(_sessionManager.SessionCache.InitialSession.AppServer, StringComparison.OrdinalIgnoreCase))
					{
						newRow.AppServerURL = _sessionManager.SessionCache.CurrentSession.AppServer;
					}
					// The new row is linked back to the Menu it came from.
					menuRow.FavItemRow = newRow;
				}

			UpdateFavorites();
			// ItemSeq is read after UpdateFavorites has saved the row.
			return newRow.ItemSeq;
		}

		public int AddFavoriteFolder(string title)
		{
			Ice.BO.FavoriteDataSet.FavFolderRow favRow = GetNewFavoriteFolder();
			favRow.Description = title;
			// Folders take their position from the group-level counter, not the per-item one used
			// by AddFavoriteMenuItem.
			favRow.YPos = FavoritesManager.GetNextAvailableYPosGroup();
			UpdateFavorites();
			return favRow.FolderSeq;
		}

		public void ResetFavFolderLists()
		{
			_favoriteFolders = null;
			_indexedFolders = null;
		}

		public void ChangeFavoriteFolderTitle(int folderSeq, string title)
		{
			Ice.BO.FavoriteDataSet.FavFolderRow folderRow = FavoritesManager.GetFavFolderRowForUserAndFolderSeq(_sessionManager.UserID, folderSeq);
			folderRow.Description = title;
			UpdateFavorites();
		}

		public void RemoveFavoriteFolder(int folderSeq)
		{
			Ice.BO.FavoriteDataSet.FavFolderRow folderRow = FavoritesManager.GetFavFolderRowForUserAndFolderSeq(_sessionManager.UserID, folderSeq);
			if (folderRow != null)
			{
				folderRow.Delete();
				UpdateFavorites();
			}
		}

		public void RemoveFavoriteItem(int folderSeq, int itemSeq)
		{
			Ice.BO.FavoriteDataSet.FavItemsRow itemRow = FavoritesManager.GetFavItemsRowForUserAndFolderSeqAndItemSeq(_sessionManager.UserID, folderSeq, itemSeq);
			if (itemRow != null)
			{
				itemRow.Delete();
				UpdateFavorites();
			}
		}

		public void ChangeFavoriteItemTitle(int folderSeq, int itemSeq, string title)
		{
			Ice.BO.FavoriteDataSet.FavItemsRow itemRow = FavoritesManager.GetFavItemsRowForUserAndFolderSeqAndItemSeq(_sessionManager.UserID, folderSeq, itemSeq);
			if (itemRow != null)
			{
				itemRow.Description = title;
				UpdateFavorites();
			}
		}

		public void ChangeFavoriteItemCompanySite(int folderSeq, int itemSeq, string companyId, string plantId)
		{
			Ice.BO.FavoriteDataSet.FavItemsRow itemRow = FavoritesManager.GetFavItemsRowForUserAndFolderSeqAndItemSeq(_sessionManager.UserID, folderSeq, itemSeq);
			if (itemRow != null)
			{
				itemRow.CompanyID = companyId;
				itemRow.PlantID = plantId;
				UpdateFavorites();
			}
		}

		/// <summary>
		/// A move is an add to the new folder and then a removal, so the item gets a new ItemSeq.
		/// Returns -1 if the source item or its menu is not found.
		/// </summary>
		public int MoveFavoriteItem(int oldFolderSeq, int oldItemSeq, int newFolderSeq)
		{
			Ice.BO.FavoriteDataSet.FavItemsRow itemRow = FavoritesManager.GetFavItemsRowForUserAndFolderSeqAndItemSeq(_sessionManager.UserID, oldFolderSeq, oldItemSeq);
			if (itemRow != null)
			{
				Menu menu = BaseApp.SessionMgr.MenuDataManager.GetByMenuID(itemRow.MenuName);
				if (menu == null)
				{
					return -1;
				}
				// The copy takes the old item's company, server and plant, but AddFavoriteMenuItem
				// gives it a fresh description from the menu. The add runs before the remove, so
				// nothing is deleted when the menu lookup fails.
				int newItemSeq = AddFavoriteMenuItem(menu, newFolderSeq, itemRow.CompanyID, itemRow.AppServerURL, itemRow.PlantID);
				RemoveFavoriteItem(oldFolderSeq, oldItemSeq);
				return newItemSeq;
			}
			return -1;
		}

		public void EditShortcut(int folderSeq, int itemSeq, string title, string companyID = null, string appserverUrl = null, string plant = null)
		{
			Ice.BO.FavoriteDataSet.FavItemsRow itemRow = FavoritesManager.GetFavItemsRowForUserAndFolderSeqAndItemSeq(_sessionManager.UserID, folderSeq, itemSeq);
			if (itemRow != null)
			{
				itemRow.Description = title;

				// Null company or plant values are saved as empty strings.
				itemRow.CompanyID = companyID ?? string.Empty;
				itemRow.PlantID = plant ?? string.Empty;
				// A server equal to the current one is compared with !=, so case matters here.
				// When the given server is null or matches the current one, the stored URL is
				// cleared, leaving the shortcut with no server of its own.
				if (appserverUrl != null && appserverUrl != _sessionManager.SessionCache.CurrentSession.AppServer)
				{
					itemRow.AppServerURL = appserverUrl;
				}
				else
				{
					itemRow.AppServerURL = string.Empty;
				}

				UpdateFavorites();
			}
		}

		/// <summary>
		/// Saves every pending favorites change, then drops the folder caches so the next read
		/// rebuilds them from the saved rows. On failure the exception is shown in a dialog instead
		/// of being thrown, and the caches are left as they were.
		/// </summary>
		public void UpdateFavorites()
		{
			try
			{
				BaseApp.SessionMgr.LayoutManager.FavoritesManager.UpdateFavorites();
				ResetFavFolderLists();
			}
			catch (Exception ex)
			{
				Ice.Lib.ExceptionBox.Show(ex);
			}
		}
		#endregion Favorites Data and methods
	}
}
