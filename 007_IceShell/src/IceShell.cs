using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using Ice.BO;
using Ice.Contracts;
using IceShell.Apps.Layout;
using System.Linq;
using IceShell.Apps;
using Ice.Lib.Framework;

namespace IceShell
{
    /// <summary>
    /// Immutable pair. The constructor takes the column first and the caption second, so swapped
    /// arguments swap what is displayed.
    /// </summary>
    public class BAQColumnData
    {
        private readonly string _caption;
        private readonly string _column;

        public BAQColumnData(string column, string caption)
        {
            _column = column;
            _caption = caption;
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
        }

        public string Column
        {
            get
            {
                return _column;
            }
        }
    }

    /// <summary>
    /// Since parent, will implement databinding to CompanyID, 
    /// it will also implement IsCurrent property, to indicate an active company.
    /// </summary>
    public class CompanyData : NotifyPropertyChangedBase
    {
        private string _companyID;
        private string _companyName;
        private bool _isSelected;
        private bool _isCurrent;
        //AZURE SUPPORT - TOKEN
        private string _appserverUrl;
        private string _currPlant;

        /// <summary>
        /// currPlant defaults to null when not given.
        /// </summary>
        public CompanyData(string appserverUrl, string companyID, string companyName, bool isSelected = false, 
                           string currPlant = null)
        {
            _appserverUrl = appserverUrl;
            _companyID = companyID;
            _companyName = companyName;
            _isSelected = isSelected;
            _currPlant = currPlant;
        }

        public string CompanyID
        {
            get { return _companyID; }
        }

        public string Name
        {
            get
            {
                return _companyName;
            }
        }

        public string AppserverUrl
        {
            get { return _appserverUrl; }
        }

        /// <summary>The "Selected" property is used to help support client databinding to a CompanyDataList collection,
        /// but otherwise has no other meaning in Model code.
        /// </summary>
        public bool Selected
        {
            get { return _isSelected; }
            set
            {
                RaiseAndSetIfChanged(ref _isSelected, value, "Selected");
            }
        }

        /// <summary>
        /// Not set by the constructor, so it starts false. CompanyID, Name, AppserverUrl and
        /// CurPlant are fixed at construction; only Selected and IsCurrent notify.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return _isCurrent;
            }
            set
            {
                RaiseAndSetIfChanged(ref _isCurrent, value, "IsCurrent");
            }
        }

        public string CurPlant
        {
            get { return _currPlant; }
        }
        //AZURE SUPPORT - END TOKEN

    }

    /// <summary>
    /// Bound hierarchically, so that Plant is a child company in CompanyWithPlantSelect control in client
    /// When binding to a CompanyPlantData object, there is some limited ways to bind if the Plant is null, which is typically the case when a user sees the first
    /// item, "Current Company and Plant"
    /// </summary>
    public class CompanyPlantData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public CompanyPlantData(CompanyData company, PlantData plant)
        {
            Company = company; Plant = plant;
        }

        public CompanyData Company { get; set; }
        public PlantData Plant { get; set; }


        public string CompanyWithPlantName
        {
            get
            {
                // Both null is the placeholder entry for the current company and plant. These
                // values are computed on every read, and setting Company or Plant raises no
                // PropertyChanged.
                if (Company == null && Plant == null)
                { return Resources.Strings.App_CurrentCompanyAndPlant; }
                else if (Plant == null)
                { return Company.Name; }
                else
                { return Company.Name + " - " + Plant.Name; }
            }
        }

        public string CompanyWithPlantID
        {
            get
            {
                if (Company == null && Plant == null)
                { return ""; }
                else if (Plant == null)
                { return Company.CompanyID; }
                else
                { return Company.CompanyID + "-" + Plant.Plant; }
            }
        }

        public bool IsCurrent
        {
            get
            {
                // Comparisons ignore case, so "c1" matches a current company of "C1". With no
                // plant, any plant of the current company counts as current.
                if (Company == null && Plant == null)
                { return false; }
                else if (Plant == null)
                { return Company.CompanyID.Equals(BaseApp.SessionMgr.CurrentCompanyID, StringComparison.InvariantCultureIgnoreCase); }
                else
                { return (Company.CompanyID.Equals(BaseApp.SessionMgr.CurrentCompanyID, StringComparison.InvariantCultureIgnoreCase) &&
                         Plant.Plant.Equals(BaseApp.SessionMgr.CurrentPlantID, StringComparison.InvariantCultureIgnoreCase)); }
            }
        }
    }

    /// <summary>
    /// Thin wrapper around FavoriteDataSet.FavFolderRow to abstract Favorites Treeview binding and
    /// formatting
    /// </summary>
    public class FavoriteFolder
    {
        FavoriteDataSet.FavFolderRow _favFolderRow;
        MenuDataSet _menuData;
        readonly FavoritesDataManager favoritesManager;

        public FavoriteFolder(FavoriteDataSet.FavFolderRow favFolderRow, FavoritesDataManager favoritesManager, MenuDataSet menuData)
        {
            this._favFolderRow = favFolderRow;
            this.favoritesManager = favoritesManager;
            this._menuData = menuData;
        }

        public string Description
        {
            get
            {
                return _favFolderRow.Description;
            }
        }

        public int FolderSeq
        {
            get
            {
                return _favFolderRow.FolderSeq;
            }
        }

        public List<Menu> FavoriteMenuItems
        {
            get
            {
                var menuItems = new List<Menu>();

                foreach (FavoriteDataSet.FavItemsRow favItmRow in favoritesManager.GetFavItemsForFolderSeq(this.FolderSeq))
                {
                    // Only "MfgSysProgram" items whose ItemName matches a menu ID are listed;
                    // other items are skipped. A new list is built on every read.
                    if (favItmRow.ItemType == "MfgSysProgram")
                    {
                        string desc = favItmRow.Description;
                        var menuRow = MenuDSUtility.FindMenuID(_menuData, favItmRow.ItemName);
                        if (menuRow != null)
                        {
                            // Passing the favorite row makes the favorite's description the
                            // displayed title.
                            menuItems.Add(new Menu(menuRow, _menuData, favItmRow));
                        }
                    }
                }

                return menuItems;
            }

        }
    }

    /// <summary>
    /// Thin wrapper around MenuDataSet.MenuRow so that MenuRow can be used for databinding source
    /// We can add additional business logic to this class if needed,
    /// (ex. loop hole for right click to show property screen, interpret filter on navigation, etc.)
    /// </summary>
    public class Menu :System.IComparable

    {
        MenuDataSet.MenuRow _menuRow;
        FavoriteDataSet.FavItemsRow _favItemRow;
		List<Menu> childMenus;
        MenuDataSet MainMenuDS;
		string _image16;		
        string _overrideTitle;	// Used by FavoriteMenuCtl / MenuCtl to override display name of a MenuItem

		/// <summary>
		/// Empty until a caller sets it; the constructor never fills it in.
		/// </summary>
		string _path = ""; // path in menu (if any)
		public string Path { get { return _path; } set { _path = value; } }

		public Menu(MenuDataSet.MenuRow menuRow, MenuDataSet menuDS, FavoriteDataSet.FavItemsRow favRow = null)
        {
            _menuRow = menuRow;
			MainMenuDS = menuDS;
            _favItemRow = favRow;
            if( favRow != null)
            {
                this._overrideTitle = favRow.Description;
            }
        }

        /// <summary>
        /// Gets the underlying MenuRow
        /// </summary>
        public MenuDataSet.MenuRow MenuRow
        {
            get
            {
                return _menuRow;
            }
        }

        public FavoriteDataSet.FavItemsRow FavItemRow
        {
            get
            {
                return _favItemRow;
            }
            set { _favItemRow = value; }
        }

        public string MenuDesc
        {
            get
            {
                // A favorite's description wins whenever it is non-null, even when it is empty.
                if (_overrideTitle != null)
                {
                    return _overrideTitle;
                }
                else
                {
				    return _menuRow.MenuDesc;
                }
            }
        }


        public string MenuID
        {
            get
            {
                return _menuRow.MenuID;
            }
        }

        public string MenuType
        {
            get
            {
                return _menuRow.MenuType;
            }
        }

        public string Image
        {
            get
            {
                if (IsFolder)
                {
                    return "Folder-32.png"; 
                }
                else
                {
                    return Menu.GetMenuImage32ResourceName(this.GetMenuFormType());
                }
            }
        }
        public string Image16
        {
            get
            {
                // Cached on first read because the menu row never changes. Image below is
                // recomputed on each read.
                if (_image16 == null)
                {
                    if (IsFolder)
                    {
                        _image16 = "Folder-16.png"; 
                    }
                    else
                    {
                        _image16 = Menu.GetMenuImage16ResourceName(this.GetMenuFormType());
                    }
                }
                return _image16;
            }
        }


		/// <summary>
		/// Follow the primary key in the MenuInfoDS and get all the menus for this parent ID
		/// Need to do this subselect because of all the menu re-arranging done in the main window
		/// to present the favorite tree correctly.
		/// </summary>
		public System.Collections.Generic.IList<Menu> Children
        {
            get
            {
                // Built once on first read and then reused, so rows added to the menu set later
                // never show up. With no menu set the list stays empty. Children get no favorite
                // row, so they show their own MenuDesc.
                if (childMenus == null)
                {
                    childMenus = new List<Menu>();
					if (MainMenuDS != null)
					{
						// DataTable.Select filter syntax needs single quotes doubled: the ID
						// O'Neil becomes 'O''Neil'. A null MenuID matches rows whose ParentMenuID
						// is empty. Rows come back ordered by Sequence.
						foreach (MenuDataSet.MenuRow row in MainMenuDS.Menu.Select("ParentMenuID = '" + (_menuRow.MenuID ?? "").Replace("'", "''") + "'", "Sequence"))
                        {
                            childMenus.Add(new Menu(row, MainMenuDS));
                        }
                    }
                }
                return childMenus;
            }
        }

        public bool IsFolder
        {
            get
            {
                // A menu with no row is never a folder. Only OptionType "S" marks a folder.
                if (_menuRow == null)
                {
                    return false;
                }
                else
                {
                    return _menuRow.OptionType == "S";
                }
            }
        }
        public static string GetMenuImage32ResourceName(LormevexFormType formType)
        {
			switch (formType)
			{
				case LormevexFormType.General:
					return "Form-General-32.png";
				case LormevexFormType.Maintenance:
					return "Form-Maintenance-32.png";
				case LormevexFormType.Process:
					return "Form-Process-32.png";
				case LormevexFormType.Report:
					return "Form-Report-32.png";
				case LormevexFormType.Tracker:
					return "Form-Tracker-32.png";
                    case LormevexFormType.Url:
                    return "Metro-Ie-32.png";
            }
            // Unlisted form types get an empty name here, while the 16-pixel lookup falls back to
            // the Maintenance icon.
            return "";
        }

        public LormevexFormType GetMenuFormType()
        {
            LormevexFormType formType = LormevexFormType.General;

            // Folders ("S") and "B" rows are fixed as General and Report whatever their
            // OptionSubType. Unknown subtypes fall back to General.
            if (_menuRow.OptionType == "S")
            {
                return formType;
            }
            else if (_menuRow.OptionType == "B")
            {
                return LormevexFormType.Report;
            }

            switch (_menuRow.OptionSubType)
            {
                case "F":
                    return LormevexFormType.General;
                case "T":
                    return LormevexFormType.Tracker;
                case "M":
                    return LormevexFormType.Maintenance;
                case "P":
                    return LormevexFormType.Process;
                case "R":
                    return LormevexFormType.Report;
                case "U":
                    return LormevexFormType.Url;
				case "C":
					return LormevexFormType.General;
			}
            return formType;
        }

        internal static string GetMenuImage16ResourceName(LormevexFormType formType)
        {
			switch (formType)
			{
				case LormevexFormType.General:
					return "Form-General-16.png";
				case LormevexFormType.Process:
					return "Form-Process-16.png";
				case LormevexFormType.Report:
					return "Form-Report-16.png";
				case LormevexFormType.Tracker:
					return "Form-Tracker-16.png";
				case LormevexFormType.Url:
					return "Metro-Ie-16.png";
				case LormevexFormType.Maintenance:
				default:
					return "Form-Maintenance-16.png";
			}
				
        }

        #region IComparable Members

        public int CompareTo(Object obj)
        {
            var mnu = obj as Menu;
            if (mnu == null)
            {
                throw new System.ArgumentException("Object is not Menu");
            }
            // Orders by the displayed title using culture-sensitive comparison. Null or non-Menu
            // arguments throw.
            return MenuDesc.CompareTo(mnu.MenuDesc);
        }

        #endregion

    }

    /// <summary>
    /// Class represents a plant data structure from the Plant table
    /// Used to keep a persistent list of plant info from the Application Company Plant Selection List variable
    /// </summary>
    public class PlantData : NotifyPropertyChangedBase
    {
        private bool isSelected;

        /// <summary>
        /// Only Selected raises change notification; the other properties are plain auto-properties
        /// that bound views will not watch.
        /// </summary>
        public PlantData(string AppserverUrl, string CompanyID, string PlantID, string PlantName, bool isSelected = false)
        {
            this.AppserverUrl = AppserverUrl;
            this.Company = CompanyID;
            this.Plant = PlantID;
            this.Name = PlantName;
            this.isSelected = isSelected;
        }

        public string Plant
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Company
        {
            get;
            set;
        }

        public string AppserverUrl
        {
            get;
            set;
        }

        /// <summary>The "Selected" property is used to help support client databinding to a CompanyDataList collection,
        /// but otherwise has no other meaning in Model code.
        /// </summary>
        public bool Selected
        {
            get { return isSelected; }
            set
            {
                this.RaiseAndSetIfChanged(ref isSelected, value, "Selected");
            }
        }
    }

}
