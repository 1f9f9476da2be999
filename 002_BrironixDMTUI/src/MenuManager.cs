/*
 * Builds the application's menu tree from import types found by reflection in loaded assemblies.
 * The constructor creates fixed top-level mode folders and the management subfolders; CreateMenus
 * then loads the main library and each matching extension DLL, turning every import attribute into
 * nested folders plus an entry that is also kept in AllImports, while licence and menu-ID
 * attributes are gathered into lists. Depending on the session, those imports are then either
 * copied into phase and area folders for migration mode or filtered by licence and user access.
 * The historic menu and favorites are added later by separate calls, and favorites must be
 * populated before they are toggled, since populating stores the properties document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using Brironix.DMT.Lib;
using Brironix.DMT.Lib.Extensions;


namespace Brironix.DMT.UI
{
    public class MenuManager
    {
        /// <summary>
        /// Positions for the top-level mode folders, which have the sort flag off and so appear in
        /// this ascending order; the same numbers are reused for the first management subfolders.
        /// </summary>
        const int MANAGEMENT_MODE_MENU_POSITION = 10;
        const int MIGRATION_MODE_MENU_POSITION = 20;
        const int HISTORIC_MODE_MENU_POSITION = 30;
        const int EXTENSIONS_MENU_POSITION = 40;
        const int PLAYBOOKS_MENU_POSITION = 50;
        const int PLAYLISTS_MENU_POSITION = 60;
        const int Favorite_MENU_POSITION = 70;

        /// <summary>
        /// Top-level folders are kept as fields so imports, favorites and the historic menu can be
        /// attached to them after construction.
        /// </summary>
        FolderMenuItem _managementModeMenuItem = null;
        FolderMenuItem _migrationModeMenuItem = null;
        FolderMenuItem _historicModeMenuItem = null;
        FolderMenuItem _extensionsModeMenuItem = null;
        FolderMenuItem _PlayBooksMenuItem = null;
        FolderMenuItem _PlayListsMenuItem = null;
        FolderMenuItem _FavoriteMenuItem = null;

        DMTSession _dmtSession = null;
        DMTAppPropertiesDocument _properties = null;

        Arguments _arguments = null;

        /// <summary>
        /// Top-level mode folders; the security pass walks these to prune empty subfolders.
        /// </summary>
        public ISet<FolderMenuItem> MenuItems { get; private set; }
        /// <summary>
        /// Every import entry created from an assembly, in load order; migration menus and
        /// favorites copy from it, and the security pass removes entries from it.
        /// </summary>
        public IList<ImportMenuItem> AllImports { get; private set; }


        /// <summary>
        /// Order matters: loading the assemblies fills AllImports and the attribute lists that the
        /// migration or security step then reads. Load failures don't stop the run; their messages
        /// are gathered and returned, with an empty string meaning none.
        /// </summary>
        public string CreateMenus(string brironixClientDirectory)
        {
            StringBuilder errors = new StringBuilder();

            _addStandardMenuItems(brironixClientDirectory, errors);
            _addExtensionMenuItems(brironixClientDirectory, errors);

            // With the SecurityMgr flag set, imports are copied into migration folders and no
            // licence or access filtering runs; otherwise filtering runs and the migration folder
            // stays empty.
            if (_dmtSession.SecurityMgr == true)
            {
                _addMigrationMenuItems( errors);
            }

            else
            {
                _applyMenuSecurity(errors);
            }

            return errors.ToString();
        }

        /// <summary>
        /// Licence attributes from every processed type, later matched to imports by menu text and
        /// licence type.
        /// </summary>
        List<DMTLicenceAttribute> _disabledExtension = new List<DMTLicenceAttribute>();
        /// <summary>
        /// Import attributes that carry a non-empty menu ID; these are passed to the user access
        /// check.
        /// </summary>
        List<DMTImportAttribute> _brironixMenuMap = new List<DMTImportAttribute>();
        /// <summary>
        /// Group names from RemoveGroupMenus, split on commas without trimming.
        /// </summary>
        List<string> _hiddenGroupMenus = new List<string>();

        /// <summary>
        /// Runs after CreateMenus: historic imports are added only when the session has historical
        /// mode, and the security pass then runs again over all imports, including those already
        /// filtered.
        /// </summary>
        public string AddHistoricalMenu()
        {
            StringBuilder errors = new StringBuilder();

            _addHistoricMenuItems(errors);

            if (_dmtSession.SecurityMgr == false)
            {
                _applyMenuSecurity(errors);
            }
            _historicModeMenuItem.ReloadChildren();
            return errors.ToString();
        }

        /// <summary>
        /// Session and arguments are stored first, because SetHistoricalToolTip, reached during
        /// setup, reads the session.
        /// </summary>
        public MenuManager(DMTSession dmtSession, Arguments arguments)
        {
            _dmtSession = dmtSession;
            _arguments = arguments;
            MenuItems = new HashSet<FolderMenuItem>();
            AllImports = new List<ImportMenuItem>();
            _setupTopLevelMenuItems();
            _setupManagementModeTopLevelMenuItems();
        }

        void _setupTopLevelMenuItems()
        {
            _managementModeMenuItem = new FolderMenuItem(EnumHelper.Description(MenuMode.Management), MANAGEMENT_MODE_MENU_POSITION, null, false);
            MenuItems.Add(_managementModeMenuItem);
            _migrationModeMenuItem = new FolderMenuItem(EnumHelper.Description(MenuMode.Migration), MIGRATION_MODE_MENU_POSITION, null, false);
            MenuItems.Add(_migrationModeMenuItem);
            _historicModeMenuItem = new FolderMenuItem(EnumHelper.Description(MenuMode.Historic), HISTORIC_MODE_MENU_POSITION, null, false);
            SetHistoricalToolTip();
            MenuItems.Add(_historicModeMenuItem);
            _extensionsModeMenuItem = new FolderMenuItem(EnumHelper.Description(MenuMode.Extension), EXTENSIONS_MENU_POSITION, null, false);
            MenuItems.Add(_extensionsModeMenuItem);
            _PlayBooksMenuItem = new FolderMenuItem(EnumHelper.Description(MenuMode.PlayBooks), PLAYBOOKS_MENU_POSITION, null, false);
            MenuItems.Add(_PlayBooksMenuItem);
            _PlayListsMenuItem = new FolderMenuItem(EnumHelper.Description(MenuMode.PlayLists), PLAYLISTS_MENU_POSITION, null, false);
            MenuItems.Add(_PlayListsMenuItem);
            _FavoriteMenuItem=new FolderMenuItem(EnumHelper.Description(MenuMode.Favorites), Favorite_MENU_POSITION, null, false);
            _FavoriteMenuItem.ToolTip = "Right-click an Import to add / remove it from Favorites";
            MenuItems.Add(_FavoriteMenuItem);
        }
        private void SetHistoricalToolTip()
        {
            // Without historical mode the historic folder still appears, but its tooltip becomes a
            // licensing hint.
            if (_dmtSession.HistoricalMode == false)
            {
                _historicModeMenuItem.ToolTip = "Used to import Historical data – contact Brironix for a license";
            }
        }

        /// <summary>
        /// Fixed management folders at positions 10 to 110 in steps of 10, with the sort flag off,
        /// so they keep this order. An import whose first group name matches one of these
        /// descriptions is placed inside that folder instead of a new one.
        /// </summary>
        void _setupManagementModeTopLevelMenuItems()
        {
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Inventory", MANAGEMENT_MODE_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Engineering", MIGRATION_MODE_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Suppliers", HISTORIC_MODE_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Customers", EXTENSIONS_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("UD Tables", PLAYBOOKS_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Sales", PLAYLISTS_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Purchasing", Favorite_MENU_POSITION, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Service", 80, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Production", 90, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("Financials", 100, _managementModeMenuItem, false));
            _managementModeMenuItem.Children.Add(new FolderMenuItem("System", 110, _managementModeMenuItem, false));
        }

        /// <summary>
        /// The main library is expected in the client directory; any load or reflection failure
        /// becomes a single error message.
        /// </summary>
        void _addStandardMenuItems(string assemblyDirectoryPath, StringBuilder errors)
        {
            try
            {
                _processImportAssembly(Path.Combine(assemblyDirectoryPath, "Brironix.DMT.Lib.dll"), _managementModeMenuItem);
            }
            catch (Exception ex)
            {
                errors.Append("Error loading import library:" + Environment.NewLine + Environment.NewLine + ex.Message);
            }
        }

        void _addExtensionMenuItems(string assemblyDirectoryPath, StringBuilder errors)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(assemblyDirectoryPath);

            // Each extension DLL is loaded on its own, so one failing file doesn't block the rest;
            // the heading is written once, checked against all error text gathered so far.
            foreach (FileInfo fileInfo in directoryInfo.GetFiles("Brironix.DMT.Extension.*.dll"))
            {
                try
                {
                    _processImportAssembly(fileInfo.FullName, _extensionsModeMenuItem);
                }
                catch (Exception ex)
                {
                    if (!errors.ToString().Contains("Errors loading Extensions:"))
                    {
                        errors.Append("Errors loading Extensions:" + Environment.NewLine + Environment.NewLine);
                    }
                    errors.Append(fileInfo.Name + ": " + ex.Message + Environment.NewLine + Environment.NewLine);
                }
            }
        }
        #region FAVORITE
        /// <summary>
        /// Needs AllImports filled by CreateMenus. Each saved name is matched to the first import
        /// with that description, and names with no match are skipped. Matches are copied under the
        /// favorites folder with the sort flag on, and the document is kept for later saves by
        /// AddRemoveFavorite.
        /// </summary>
        public void PopulateFavoriteImportsMenu(DMTAppPropertiesDocument properties)
        {
            _properties = properties;
            foreach (RecentImportInfo item in properties.RecentDMTImportCollection)
            {
                ImportMenuItem import = this.AllImports.FirstOrDefault(x => x.Description == item.ImportName);
                if (import != null)
                {
                    ImportMenuItem imp = new ImportMenuItem(import.Description, import.Position, import.Type, import.BrironixMenuID, import.Path, _FavoriteMenuItem, true);
                    _FavoriteMenuItem.Children.Add(imp);
                }
            }
        }
        /// <summary>
        /// Toggles the import in two places independently: the favorites folder, matched by
        /// description, and the saved recent-import list, matched by name, which is saved after
        /// either change. An added entry is the passed instance itself, so its ParentFolder still
        /// points to its original folder. Needs PopulateFavoriteImportsMenu to have set the
        /// properties document.
        /// </summary>
        public void AddRemoveFavorite(ImportMenuItem importMenuItem)
        {
            MenuItem fav = _FavoriteMenuItem.Children.FirstOrDefault(x => x.Description == importMenuItem.Description);
            if (fav == null)
            {
                _FavoriteMenuItem.Children.Add(importMenuItem);
            }
            else
            {
                _FavoriteMenuItem.Children.Remove(fav);
            }
            RecentImportInfo rm = _properties.RecentDMTImportCollection.FirstOrDefault(x => x.ImportName == importMenuItem.Description);
            if (rm == null)
            {
                rm = new RecentImportInfo();
                rm.ImportName = importMenuItem.Description;
                _properties.RecentDMTImportCollection.Add(rm);
                _properties.Save();
            }
            else
            {
                _properties.RecentDMTImportCollection.Remove(rm);
                _properties.Save();
            }
        }
        #endregion
        /// <summary>
        /// Takes an assembly already loaded elsewhere instead of a file path; errors get a heading
        /// once, then each message.
        /// </summary>
        void _addHistoricMenuItems(StringBuilder errors)
        {
            if (_dmtSession.HistoricalMode)
            {
                try
                {
                    _processLoadedImportAssembly(HistoricalData.ExtensionAssembly, _historicModeMenuItem);
                }
                catch (Exception ex)
                {
                    if (!errors.ToString().Contains("Errors loading Historic imports:"))
                    {
                        errors.Append("Errors loading Historic imports:" + Environment.NewLine + Environment.NewLine);
                    }
                    errors.Append(ex.Message + Environment.NewLine + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Fixed order for known migration areas, 1 to 9; any other name throws, and the caller
        /// turns that into an error note and position 0.
        /// </summary>
        int _getMigrationModeAreaLevelPosition(string area)
        {
            switch (area)
            {
                case "Core System":
                    return 1;
                case "Financial Structure":
                    return 2;
                case "Assets":
                    return 3;
                case "Customer":
                    return 4;
                case "Supplier":
                    return 5;
                case "Engineering":
                    return 6;
                case "Inventory/QA":
                    return 7;
                case "Projects":
                    return 8;
                case "Service":
                    return 9;
                default:
                    throw new Exception("No migration mode area for '" + area + "' exists.");
            }
        }

        /// <summary>
        /// Builds migration mode as phase folders, then area folders, then copies of each import
        /// that carries a migration attribute, placed at that attribute's position. For example,
        /// phase 2 with area "Customer" gives folder "Phase 2" at position 2, holding "Customer" at
        /// position 4. Imports without the attribute are skipped.
        /// </summary>
        void _addMigrationMenuItems( StringBuilder errors)
        {
            foreach (ImportMenuItem import in AllImports)
            {
                object migrationModeImportAttribute = import.Type.GetCustomAttributes(false).FirstOrDefault(x => x is DMTMigrationImportAttribute);

                if (migrationModeImportAttribute != null)
                {
                    DMTMigrationImportAttribute att = (DMTMigrationImportAttribute)migrationModeImportAttribute;

                    FolderMenuItem phaseParentMenuItem = _migrationModeMenuItem;

                    string phaseMenuName = "Phase " + att.Phase;
                    // Phase and area folders are looked up by description, so imports that share
                    // them end up in one folder.
                    FolderMenuItem phaseFolderMenuItem = (FolderMenuItem)phaseParentMenuItem.Children.FirstOrDefault(x => x.Description == phaseMenuName);

                    if (phaseFolderMenuItem == null)
                    {
                        phaseFolderMenuItem = new FolderMenuItem(phaseMenuName, att.Phase, phaseParentMenuItem, false);
                        phaseParentMenuItem.Children.Add(phaseFolderMenuItem);
                    }


                    FolderMenuItem areaFolderMenuItem = (FolderMenuItem)phaseFolderMenuItem.Children.FirstOrDefault(x => x.Description == att.Area);

                    if (areaFolderMenuItem == null)
                    {
                        try
                        {
                            areaFolderMenuItem = new FolderMenuItem(att.Area, _getMigrationModeAreaLevelPosition(att.Area), phaseParentMenuItem, false);
                        }
                        catch (Exception ex)
                        {
                            // Only the first failing area's message is kept: after it, the error
                            // text contains the heading, so later failures are not appended.
                            if (!errors.ToString().Contains("Errors loading Migration Mode imports:"))
                            {
                                errors.Append("Errors loading Migration Mode imports: " + ex.Message);
                            }
                            areaFolderMenuItem = new FolderMenuItem(att.Area, 0, phaseParentMenuItem, false);
                        }

                        phaseFolderMenuItem.Children.Add(areaFolderMenuItem);
                    }

                    // The copy has the sort flag off, so it sorts by position, and it shares the
                    // type, menu ID and path of the original import.
                    ImportMenuItem menuItem = new ImportMenuItem(import.Description, att.Position, import.Type, import.BrironixMenuID, import.Path, areaFolderMenuItem, false);

                    areaFolderMenuItem.Children.Add(menuItem);
                }
                SortMenu(_migrationModeMenuItem);
            }
        }



        void _processImportAssembly(string assemblyPath, FolderMenuItem modeMenuItem)
        {
            // Assembly.LoadFile loads from the exact path; load or GetTypes failures propagate to
            // the caller's catch.
            Assembly asm = Assembly.LoadFile(assemblyPath);
            _processLoadedImportAssembly(asm, modeMenuItem);
        }

        void _processLoadedImportAssembly(Assembly asm, FolderMenuItem modeMenuItem)
        {
            if (asm != null)
            {
                //retrieve the type alphabetically so folders will be sorted appropriately
                SortedList<string, Type> sortedTypes = new SortedList<string, Type>();

                foreach (Type type in asm.GetTypes())
                {
                    // Types whose trimmed name has two characters or fewer are skipped; among
                    // types sharing a name only the first one seen is kept, since the list is
                    // keyed by name.
                    if (type.Name.Trim().Length > 2 && !sortedTypes.ContainsKey(type.Name))
                    {
                        sortedTypes.Add(type.Name, type);
                    }
                }

                foreach (KeyValuePair<string, Type> kvp in sortedTypes)
                {
                    // One type may carry several attributes; each licence attribute is recorded,
                    // and each import attribute yields folders and one entry.
                    foreach (object attribute in kvp.Value.GetCustomAttributes(false))
                    {
                        if (attribute is DMTLicenceAttribute)
                        {
                            DMTLicenceAttribute licenceAttr = (DMTLicenceAttribute)attribute;
                            _disabledExtension.Add(licenceAttr);
                        }

                        if (attribute is DMTImportAttribute)
                        {
                            DMTImportAttribute att = (DMTImportAttribute)attribute;

                            if (string.IsNullOrEmpty(att.BrironixMenuID) == false)
                            {
                                _brironixMenuMap.Add(att);
                            }

                            // Roll up any group menus that are being hidden
                            if (string.IsNullOrEmpty(att.RemoveGroupMenus) == false)
                            {
                                // A value without a comma is added whole; with commas, each piece
                                // is added as is, empty pieces included.
                                if (att.RemoveGroupMenus.Contains(","))
                                {
                                    var hiddenMenu = att.RemoveGroupMenus.Split(',');
                                    foreach (var menu in hiddenMenu)
                                    {
                                        _hiddenGroupMenus.Add(menu);
                                    }
                                }
                                else
                                {
                                    _hiddenGroupMenus.Add(att.RemoveGroupMenus);
                                }
                            }

                            // Folders must exist first, because the entry is added to the deepest
                            // folder returned.
                            FolderMenuItem parentMenuItem = _createFolderStructure(modeMenuItem, att);
                            _createMenuItem(modeMenuItem, kvp, att, parentMenuItem);
                        }
                    }
                }

                // Only folders under this mode are sorted, each recursively; the mode folder's own
                // direct children keep their insertion order.
                foreach (MenuItem mi in modeMenuItem.Children)
                {
                    if (mi is FolderMenuItem)
                    {
                        SortMenu(mi as FolderMenuItem);
                    }
                }
            }
        }


        /// <summary>
        /// Sorts the list through MenuItem.CompareTo: folders and imports built from assembly
        /// attributes sort by text, while the fixed and migration ones sort by position. Recurses
        /// into every subfolder.
        /// </summary>
        void SortMenu(FolderMenuItem menu)
        {
            menu.Children.Sort();
            foreach (MenuItem item in menu.Children)
            {
                if (item is FolderMenuItem) SortMenu(item as FolderMenuItem);
            }
        }


        /// <summary>
        /// Walks the '|'-separated GroupMenu path down from the mode folder, reusing a folder child
        /// with the same description or creating one with the sort flag on, and returns the deepest
        /// folder. GroupPositions lists comma-separated positions for the levels after the first;
        /// the first level always gets 0. Example: "Sales|Orders|Lines" with "5,7" creates Sales at
        /// 0, Orders at 5 and Lines at 7.
        /// </summary>
        FolderMenuItem _createFolderStructure(FolderMenuItem modeMenuItem, DMTImportAttribute att)
        {
            string[] groupPositions = new string[] { };

            if (att.GroupPositions != null)
            {
                groupPositions = att.GroupPositions.Split(',');
            }

            string[] groupMenus = att.GroupMenu.Split('|');

            FolderMenuItem parent = modeMenuItem;

            for (int i = 0; i < groupMenus.Count(); i++)
            {
                string menuDescription = groupMenus[i];

                MenuItem menuItem = parent.Children.FirstOrDefault(x => x.Description == menuDescription && x is FolderMenuItem);

                if (menuItem != null)
                {
                    parent = (FolderMenuItem)menuItem;
                }
                else
                {
                    int position = 0;

                    // The bounds check keeps index i-1 inside the array; a missing or unparsable
                    // value leaves position 0, since TryParse sets 0 on failure.
                    if (groupPositions.Count() >= i && i > 0)
                    {
                        int.TryParse(groupPositions[i - 1], out position);
                    }

                    FolderMenuItem childMenuItem = new FolderMenuItem(menuDescription, position, parent, true);

                    parent.Children.Add(childMenuItem);

                    parent = childMenuItem;
                }
            }
            return parent;
        }


        void _createMenuItem(FolderMenuItem modeMenuItem, KeyValuePair<string, Type> kvp, DMTImportAttribute att, FolderMenuItem parentMenuItem)
        {
            // Path is the mode's text plus the group path with '|' turned into '/'; for example, a
            // mode named X with "Sales|Orders" gives "X/Sales/Orders". The entry goes into its
            // folder and into AllImports.
            string assembly = modeMenuItem.Description + "/" + att.GroupMenu.Replace('|', '/');
            ImportMenuItem menuItem = new ImportMenuItem(att.Menu, att.Position, kvp.Value, att.BrironixMenuID, assembly, parentMenuItem, true);
            parentMenuItem.Children.Add(menuItem);
            AllImports.Add(menuItem);
        }

        /// <summary>
        /// Removes imports the licence or user access disallows, then prunes folders left empty.
        /// The access lookup sits outside the try, so its failures reach the caller.
        /// </summary>
        void _applyMenuSecurity(StringBuilder errors)
        {
            // Menus the user has no rights to, from the collected BrironixMenuID attributes.
            List<string> disabledExtension = BrironixUserMenuAccess.GetDisabledMenus(_brironixMenuMap, _dmtSession);

            try
            {
                List<string> overrideDisabled = new List<string>();

                if (_dmtSession.EnableImportOverrides != null)
                {
                    // When several overrides match the session's licence type, the later one
                    // replaces the earlier list.
                    for (int i = 0; i < _dmtSession.EnableImportOverrides.Count; i++)
                    {
                        if (_dmtSession.EnableImportOverrides[i].LicenseType.Equals(_dmtSession.DMTLicenseType, StringComparison.OrdinalIgnoreCase))
                        {
                            overrideDisabled = new List<string>(_dmtSession.EnableImportOverrides[i].Imports);
                        }
                    }
                }

                // Iterates from the end because entries are removed from AllImports inside the
                // loop.
                for (int i = AllImports.Count - 1; i >= 0; i--)
                {
                    ImportMenuItem importMenuItem = AllImports[i];

                    List<DMTLicenceAttribute> currentExtension = _disabledExtension.Where(
                            (DMTLicenceAttribute attr) =>
                            attr.Menu == importMenuItem.Description &&
                            attr.DisableIfLicense == _dmtSession.DMTLicenseType &&
                            !overrideDisabled.Contains(importMenuItem.Description))
                        .ToList();
                    // Because && binds tighter than ||, an import is removed if any non-overridden
                    // licence rule for its text targets the current licence type, or if the access
                    // list names it; overrides don't apply to the access list.
                    if (currentExtension != null
                        && currentExtension.Any() || disabledExtension.Contains(importMenuItem.Description))
                    {
                        // Removal goes through the entry's ParentFolder, which is the folder it
                        // was created in.
                        importMenuItem.ParentFolder.Children.Remove(importMenuItem);
                        AllImports.Remove(importMenuItem);
                    }
                }

                // Top-level folders are never removed; an empty one stays visible with an
                // explanatory tooltip.
                foreach (FolderMenuItem folderMenuItem in MenuItems)
                {
                    _removeUnusedSubFolders(folderMenuItem);
                    if (folderMenuItem.Children.Count == 0)
                    {
                        folderMenuItem.ToolTip = "Contact Brironix for more information";
                    }
                }
            }

            catch (Exception ex)
            {
                errors.Append("Error applying menu security:" + Environment.NewLine + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Post-order recursion: children are pruned first, so a folder holding only empty folders
        /// becomes empty and is removed too. Removals are collected and applied after the loop,
        /// since a list can't be changed while it is being enumerated.
        /// </summary>
        void _removeUnusedSubFolders(FolderMenuItem fmi)
        {
            List<FolderMenuItem> subFoldersToRemove = new List<FolderMenuItem>();
            foreach (MenuItem mi in fmi.Children)
            {
                FolderMenuItem childFolder = mi as FolderMenuItem;
                if (childFolder != null)
                {
                    _removeUnusedSubFolders(childFolder);
                    if (childFolder.Children.Count == 0)
                    {
                        subFoldersToRemove.Add(childFolder);
                    }
                }
            }
            fmi.Children.RemoveAll(x => subFoldersToRemove.Contains(x));
        }
    }
}
