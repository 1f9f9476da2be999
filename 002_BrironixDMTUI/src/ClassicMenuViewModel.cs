/*
 * Builds a map from each MenuMode description to the top-level MenuManager item with the same
 * description, then publishes the children of the chosen folder as the current menu list.
 * Property-change events let bound views refresh. ChangeModeCommand switches the mode, and
 * AddImportCommand passes an import item to the tabs view model. Management mode is selected
 * during construction.
 */
using Caliburn.Micro;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Brironix.DMT.UI
{
    public class ClassicMenuViewModel : INotifyPropertyChanged
    {
        MenuManager _menuManager;
        TabsViewModel _tabs;

        
        public IDictionary<string, FolderMenuItem> Modes { get; private set; }
        public string CurrentMode { get; private set; }
        public List<MenuItem> CurrentModeMenuItems { get; private set; }
        public ICommand AddImportCommand { get; private set; }
        public ICommand ChangeModeCommand { get; private set; }

        public ClassicMenuViewModel(MenuManager menuManager, TabsViewModel tabs)
        {
            _menuManager = menuManager;
            _tabs = tabs;

            // Load the menu modes
            this.Modes = new Dictionary<string, FolderMenuItem>();
            foreach (var mode in EnumHelper.GetAllValuesAndDescriptions<MenuMode>())
            {
                // Add throws if two MenuMode values share a description. A mode with no matching
                // top-level item is stored as null.
                this.Modes.Add(
                    mode.Description,
                    _menuManager.MenuItems.FirstOrDefault(x => x.Description == mode.Description));
            }

            // Bind commands
            this.AddImportCommand = new RelayCommand(x =>
            {
                // A parameter that is not an ImportMenuItem reaches AddImport as null.
                _tabs.AddImport(x as ImportMenuItem);
            });

            this.ChangeModeCommand = new RelayCommand(x =>
            {
                // The command parameter's text must equal a mode description, such as the key
                // built in the constructor.
                _setCurrentModeMenuItems(x.ToString());
            });

            _setCurrentModeMenuItems(EnumHelper.Description(MenuMode.Management));
        }

        private void _setCurrentModeMenuItems(string newMode)
        {
            // Unknown modes and modes without a folder are ignored, so CurrentMode and its items
            // stay unchanged.
            if (this.Modes.ContainsKey(newMode) && this.Modes[newMode] != null)
            {
                this.CurrentMode = newMode;
                OnPropertyChanged("CurrentMode");

                this.CurrentModeMenuItems = this.Modes[this.CurrentMode].Children;
                OnPropertyChanged("CurrentModeMenuItems");
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
