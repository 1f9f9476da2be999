/*
 * Builds the model behind the main window. The constructor creates the menu manager and its menus,
 * adds the historical menu when allowed, and fills favorites. It then shows all collected menu
 * errors in one message box and creates the tabs and both menu styles around the same menu manager
 * and tabs. When the command line names an import and a source, that import is opened and run at
 * once. The Show methods open further windows or dialogs through the inherited window manager,
 * passing along the shared session, properties, arguments and tabs.
 */
using System;
using System.Linq;
using System.Windows;
using Brironix.DMT.Lib;
using Caliburn.Micro;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// The main window: the import menu (modern or classic), the import tabs, and the dialogs
    /// opened from the main menu (preferences, tracing, licence information, change company,
    /// split file, playlists and playbooks).
    /// </summary>
    public class MainViewModel : ViewModelBase, IHaveDisplayName
    {
        private readonly Arguments _arguments;
        private readonly DMTAppPropertiesDocument _properties;
        private readonly DMTSession _dmtSession;

        public MainViewModel(Arguments arguments, DMTAppPropertiesDocument properties, DMTWindowManager windowManager, DMTSession dmtSession, bool classicStyle)
            : base(windowManager)
        {
            this._arguments = arguments;
            this._properties = properties;
            this._dmtSession = dmtSession;
            this.ClassicStyle = classicStyle;

            this.MenuManager = new MenuManager(dmtSession, arguments);
            // CreateMenus returns error text, and the steps below append to it, so every menu
            // problem appears in a single message box; a null or empty result means nothing is
            // shown.
            string errors = this.MenuManager.CreateMenus(dmtSession.BrironixClientDirectory);

            // The historical menu joins only when its library loaded and needs no update.
            if (dmtSession.HistoricalMode)
            {
                if (HistoricalReflection.AssemblyLoaded && !HistoricalReflection.UpdateIsNeeded(dmtSession))
                {
                    errors += this.MenuManager.AddHistoricalMenu();
                }
                else if (HistoricalReflection.AssemblyLoadFailed)
                {
                    errors += "Error loading Historical imports " + HistoricalReflection.AssemblyLoadFailure.Message;
                }
            }

            this.MenuManager.PopulateFavoriteImportsMenu(properties);

            if (!string.IsNullOrEmpty(errors))
            {
                MessageBox.Show(errors, "DMT Menu", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // Both menu models share this MenuManager and Tabs, so an import picked in either menu
            // style opens in the same tab set; the modern menu also gets this model to call back
            // into it.
            this.Tabs = new TabsViewModel(properties, dmtSession, windowManager, arguments);
            this.ModernMenu = new ModernMenuViewModel(this.MenuManager, this.Tabs, this);
            this.ClassicMenu = new ClassicMenuViewModel(this.MenuManager, this.Tabs);

            // A run started with -Import and -Source (scripted) opens that import's tab and runs it.
            if (arguments["Import"] != null && arguments["Source"] != null)
            {
                // Runs last because it needs Tabs to exist before it can add a tab.
                this._runScriptedImport();
            }
        }

        private void _runScriptedImport()
        {
            // The first import whose description matches, ignoring case, is used, so "-Import
            // customer" finds "Customer"; an item with no Type is handled like a missing one.
            ImportMenuItem importMenuItem = this.MenuManager.AllImports.FirstOrDefault(x => x.Description.Equals(this._arguments["Import"], StringComparison.OrdinalIgnoreCase));
            if (importMenuItem == null || importMenuItem.Type == null)
            {
                MessageBox.Show("Import not found " + this._arguments["Import"] + ", possible security or license restriction.", "DMT Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The same switches as a run without UI: -Add, -Update, -Delete, -NoCompleteLog, -NoErrorLog, -NoErrorInput.
            this.Tabs.AddImport(importMenuItem, this._arguments["Source"], this._arguments["Add"] != null, this._arguments["Update"] != null, this._arguments["Delete"] != null, this._arguments["NoCompleteLog"] == null, this._arguments["NoErrorLog"] == null, this._arguments["NoErrorInput"] == null);

            // Processing uses whichever tab is selected after AddImport; when it is not an import
            // or cannot start, the tab just stays open unprocessed.
            var import = this.Tabs.SelectedTab as ImportViewModel;
            if (import != null && import.CanProcessPause)
            {
                import.Process(true);
            }
        }

        public string DisplayName
        {
            // The title is always built from the session, as in "Product Version - Company name
            // (Company)"; the empty setter ignores assigned values.
            get { return string.Format("{0} {1} - {2} ({3})", this._dmtSession.ProductName, this._dmtSession.DMTVersion, this._dmtSession.SessionCompanyName, this._dmtSession.SessionCompany); }
            set { }
        }

        public MenuManager MenuManager { get; private set; }

        public TabsViewModel Tabs { get; private set; }

        public ModernMenuViewModel ModernMenu { get; private set; }

        public ClassicMenuViewModel ClassicMenu { get; private set; }

        public bool ClassicStyle { get; private set; }

        public void ShowPlayLists()
        {
            // A null path opens the playlists window without a chosen playlist.
            this.ShowPlayLists(null);
        }

        public void ShowPlayLists(string playListPath)
        {
            this._windowManager.ShowWindow(new PlayListsViewModel(this._windowManager, this.MenuManager.AllImports, this._properties, this._arguments, this.Tabs, playListPath));
        }

        public void ShowPlayBooks()
        {
            this._windowManager.ShowWindow(new PlayBookViewModel(this._windowManager, this._dmtSession, this._properties, this._arguments, this.MenuManager, this, this.Tabs));
        }

        public void ShowPreferences()
        {
            this._windowManager.ShowDialog(new PreferencesViewModel(this._windowManager, this._properties));
        }

        public void ShowTracingOptions()
        {
            this._windowManager.ShowDialog(new TracingOptionsViewModel(this._windowManager));
        }

        public void ShowLicenseInfo()
        {
            this._windowManager.ShowDialog(new LicenseInfoViewModel(this._windowManager, this._dmtSession));
        }

        public void ShowChangeCompany()
        {
            this._windowManager.ShowDialog(new ChangeCompanyViewModel(this._windowManager, this._dmtSession));
            // Raised after the dialog returns so the bound title re-reads the session and shows
            // the company now chosen.
            this.OnPropertyChanged("DisplayName");
        }

        public void ShowSplitImportFile()
        {
            this._windowManager.ShowDialog(new SplitImportFileViewModel(this._windowManager));
        }

        public void Exit()
        {
            // Closes the window showing this model through the base class.
            this._close();
        }
    }
}
