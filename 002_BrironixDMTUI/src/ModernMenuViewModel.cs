/*
 * Backs the import menu view by exposing the MenuManager's folder menu, filtering its imports as
 * the user types, and turning menu clicks into calls on the tabs and main view models. Setting
 * SearchString drives the search: it toggles InSearchMode, rebuilds FilteredMenuItems by substring
 * and, for all-capital input, by word initials, then raises change notifications.
 */
using Brironix.DMT.Lib;
using Brironix.DMT.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Brironix.DMT.UI
{
    public class ModernMenuViewModel : INotifyPropertyChanged
    {
        private MenuManager _menuManager;
        private string _searchString;

        private TabsViewModel _tabs;
        private MainViewModel _main;

        public ISet<FolderMenuItem> MenuItems
        {
            get
            {
                return _menuManager.MenuItems;
            }
        }

        /// <summary>
        /// Starts as the manager's AllImports list itself; only Search replaces it with a new list.
        /// </summary>
        public IList<ImportMenuItem> FilteredMenuItems
        {
            get;
            private set;
        }

        public bool InSearchMode { get; private set; } = false;

        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                if (_searchString != value)
                {
                    _searchString = value;
                    
                    OnPropertyChanged("SearchString");

                    // With fewer than two characters, the setter leaves search mode and returns
                    // before filtering, so FilteredMenuItems keeps its previous contents and no
                    // change is raised for it.
                    if (String.IsNullOrEmpty(value) || value.Length < 2)
                    {
                        InSearchMode = false;
                        OnPropertyChanged("InSearchMode");
                        return;
                    }
                    InSearchMode = true;
                    OnPropertyChanged("InSearchMode");

                    // Search must run first because it assigns a fresh list, so
                    // SearchByAbbreviation appends to that copy rather than to the list held by
                    // the MenuManager.
                    Search();

                    if (!string.IsNullOrWhiteSpace(SearchString) && IsUpperCase(SearchString))
                    {
                        SearchByAbbreviation();
                    }
                    
                    OnPropertyChanged("FilteredMenuItems");
                }
            }
        }

        /// <summary>
        /// Compares each character of SearchString, case-sensitively, with the first letter of the
        /// description's words in order. For example, "IC" matches "Import Customers": 'I' and 'C'
        /// both match, and counter reaches 2, which equals the search length. A description with
        /// fewer words than the search has characters never reaches the count.
        /// </summary>
        public void SearchByAbbreviation()
        {
            IList<ImportMenuItem> menuItems = _menuManager.AllImports;
            List<ImportMenuItem> menuItemsFound = new List<ImportMenuItem>();

            foreach(ImportMenuItem menuItem in menuItems)
            {
                int counter = 0;
                string[] words = menuItem.Description.Split(' ');

                for (int i = 0; i < SearchString.Length && i < words.Length; i ++)
                {
                    if (SearchString[i] != words[i][0])
                    {
                        break;
                    }
                    counter ++;
                }

                if (counter == SearchString.Length)
                {
                    // The match is replaced by the first import, after ordering, whose description
                    // equals it ignoring case.
                    var distinctMenuItem = _menuManager.AllImports.Where(x => x.Description.Equals(menuItem.Description, StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.Description).ToList();
                    if (distinctMenuItem.Count > 0)
                    {
                        menuItemsFound.Add(distinctMenuItem[0]);
                    }  
                }
            }

            foreach (ImportMenuItem menuItem in menuItemsFound)
            {
                FilteredMenuItems.Add(menuItem);
            }
        }

        public void Search()
        {
            if (!String.IsNullOrEmpty(SearchString))
            {
                // Uses a case-insensitive substring match sorted by description; "cust" keeps both
                // "Customers" and "Import Customer Data".
                FilteredMenuItems = _menuManager.AllImports.Where(x => x.Description.Contains(SearchString, StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.Description).ToList();
            }
        }

        public void ClearSearch()
        {
            SearchString = String.Empty;
        }

        public ICommand AddImportCommand
        {
            get; private set;
        }

        public ICommand MenuFolderCommand
        {
            get; private set;
        }

        public ModernMenuViewModel(MenuManager menuManager, TabsViewModel tabs, MainViewModel main)
        {
            _menuManager = menuManager;
            FilteredMenuItems = _menuManager.AllImports;

            _tabs = tabs;
            _main = main;

            // The command parameter is cast with as, so an argument of another type reaches the
            // handler as null.
            AddImportCommand = new RelayCommand(x => _tabs.AddImport(x as ImportMenuItem));

            MenuFolderCommand = new RelayCommand(x => MenuFolderClick(x as FolderMenuItem));
        }

        public void MenuFolderClick(FolderMenuItem menuFolder)
        {
            // Only the PlayBooks and PlayLists folders act; a click on any other folder does
            // nothing.
            if (menuFolder.Description == EnumHelper.Description(MenuMode.PlayBooks))
            {
                _main.ShowPlayBooks();
            }
            else if (menuFolder.Description == EnumHelper.Description(MenuMode.PlayLists))
            {
                _main.ShowPlayLists();
            }
        }

        public void AddRemoveFavorite(ImportMenuItem importMenuItem)
        {
            _menuManager.AddRemoveFavorite(importMenuItem);
            OnPropertyChanged("MenuItems");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        
        private bool IsUpperCase(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                throw new Exception("SearchString is Empty");

            // Every character must be an uppercase letter; a space or digit makes the result
            // false, so "I C" is not treated as an abbreviation.
            for (int i = 0; i < s.Length; i++)
            {
                if (!Char.IsUpper(s[i]))
                    return false;
            }
            return true;
        }
    }
}
