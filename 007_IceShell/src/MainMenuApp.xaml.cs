using Ice.Lib.UI.App;
using IceShell.Apps;
using IceShell.Apps.Controls;
using IceShell.Apps.Home;
using IceShell.Apps.MainMenu;
using IceShell.Apps.MainMenu.Dialogs;
using IceShell.Resources;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


namespace IceShell
{
    /// <summary>
    /// Main Menu Shell App, which can be seen in one of several different ways.
    /// 
    /// A Tree-, Zoom-, or Tile- view
    /// </summary>
    public partial class MainMenuApp : BaseApp
    {
        public const string KEY = "menu";
        private const string _ZOOMVIEW = "ZoomView";
        private const string _TREEVIEW = "TreeView";
        private const string _TILEVIEW = "TileView";

        #region Construction

        public MainMenuApp()
        {
            menuDataManager = SessionMgr.MenuDataManager;
            menuLauncher = SessionMgr.MenuLauncher;
            DataContext = this;
            InitializeComponent();
            zoomNav.ViewID = _ZOOMVIEW;
            treeNav.ViewID = _TREEVIEW;
            zoomContents.ParentApp = treeContents.ParentApp = this;

            // determine if this app is being displayed in the Web Home Page Mode.
            // We do this to switch off the border we put against the left edge of the view.
            if (SessionMgr.WebHomePageMode)
            {
                splitter.Background = Brushes.LightGray;
                TreeViewPanel.Margin = new Thickness(10, 0, 0, 0);
                ZoomViewPanel.Margin = new Thickness(10, 0, 0, 0);
            }
        }

        #endregion

        #region Fields

        System.Windows.Controls.Grid currentMenuViewPanel;
        MenuDataManager menuDataManager;

        string currentMenuItemSelected;

        BaseMenuNavigator activeNavigatorView;

        IconTile currentActiveMenuTile;         // the tile that is being right-clicked
        Ice.Lib.UI.App.IceShellLaunch menuLauncher;

        #endregion

        #region Properties

        public override string Title { get { return Strings.App_Common_Menu; } }

        public override string Key { get { return KEY; } }

        /// <summary>
        /// Setting a new tile clears Activated on the old one first, so at most one tile shows as
        /// activated.
        /// </summary>
        public IconTile CurrentActiveMenuTile
        {
            get { return currentActiveMenuTile; }
            set
            {
                if (currentActiveMenuTile == value)
                    return;

                if (currentActiveMenuTile != null)
                    currentActiveMenuTile.Activated = false;

                if (value != null)
                    value.Activated = true;

                currentActiveMenuTile = value;
            }
        }

        #endregion

        #region Event Handlers

        void MainMenuContents_Loaded(object sender, RoutedEventArgs e)
        {
            // The menu scrolls horizontally only, and on load it starts at its right end.
            MenuScroller.ScrollToRightEnd();
        }

        private void viewButtonBar_ActiveButtonChanged(object sender, string activeButtonKey)
        {
            ActivateView(activeButtonKey);
        }
        #endregion

        #region Overrides/Base overrides

        protected override void OnLoaded()
        {
            _Init();
            // The layout is forced after the view is built so the panels are measured before the
            // current tile is reset.
            this.UpdateLayout();
            ShellApp.ResetCurrentTile();
        }

        public override void OnColorPaletteChanged()
        {
            viewButtonBar.NotifyColorChange();
            treeNav.TraverseAllNodeImages();
            base.OnColorPaletteChanged();
        }

        #endregion

        #region Set and Get Contents View

        /// <summary>
        /// Switching to the view already shown does nothing. Otherwise the outgoing navigator's
        /// menu and contents view are carried into the new one, so both views open at the same
        /// place.
        /// </summary>
        private void ActivateView(string viewID)
        {
            if (activeNavigatorView != null && activeNavigatorView.ViewID == viewID) 
                return;

            string info = null;
            if (activeNavigatorView != null)
            {
                activeNavigatorView.IsActive = false;
                SessionMgr.LastMenuVisited = currentMenuItemSelected = activeNavigatorView.CurrentMenuID;
                info = activeNavigatorView.GetContentsView().CurrentView;
            }
            else
            {
                // On the first activation there is no previous navigator, so the contents view
                // saved in the session is used.
                info = SessionMgr.ContentsView;
            }

            System.Windows.Controls.Grid newView = null;
            switch (viewID)
            {
                case _ZOOMVIEW:
                    activeNavigatorView = zoomNav;
                    newView = ZoomViewPanel;
                    break;

                case _TREEVIEW:
                    activeNavigatorView = treeNav;
                    newView = TreeViewPanel;
                    break;

                // The tile view has no panel yet, so newView stays null and nothing is shown or
                // initialised, but activeNavigatorView keeps its old value.
                case _TILEVIEW:
                    break;
            }

            if (newView != null)
            {
                // The navigator must be active and initialised before its panel is made visible,
                // so it never appears empty.
                activeNavigatorView.IsActive = true;
                activeNavigatorView.Init(this, SessionMgr, menuDataManager, currentMenuItemSelected, info);
                _showCurrentView(newView);
            }
        }

        private void _showCurrentView(System.Windows.Controls.Grid newView)
        {
            if (currentMenuViewPanel != null)
                currentMenuViewPanel.Visibility = Visibility.Hidden;

            newView.Visibility = Visibility.Visible;
            currentMenuViewPanel = newView;
        }

        #endregion

        #region Navigator View Initialization, etc.

        private void _Init()
        {
            viewButtonBar.AddButton("ZoomView-24.png", _ZOOMVIEW, "Zoom view", "");
            viewButtonBar.AddSeperator();
            viewButtonBar.AddButton("TreeView-24.png", _TREEVIEW, "Tree view", "");
            viewButtonBar.ActiveButton = SessionMgr.LastView;
            viewButtonBar.ActiveButtonChanged += new EventHandler<string>(viewButtonBar_ActiveButtonChanged);

            // "MAINMENU" and an empty value both mean the top of the menu, passed on as null.
            currentMenuItemSelected = (SessionMgr.LastMenuVisited == "MAINMENU" || SessionMgr.LastMenuVisited == "") ?
                null : SessionMgr.LastMenuVisited;
            // The button bar handler is attached before this call, but ActiveButton was set
            // earlier, so the first view is activated only here.
            ActivateView(SessionMgr.LastView);
        }
        #endregion

        #region AppBar Events and UI

        public override void AppBarButtonClicked(string key)
        {
            switch (key)
            {
                case "AddToFav":
                    AddToFavorites();
                    break;
                case "AddToHome":
                    AddToHome();
                    break;
                case "ConfigMenu":
                    ConfigureMenu();
                    break;
            }
        }

        private void AddToFavorites()
        {
            // bring up the AddtoFav dialog.
            if (CurrentActiveMenuTile != null)
            {
                ShellApp.CloseBars();

                string menuID = CurrentActiveMenuTile.Tag as string;
                addToFavesDialog.Open(ShellApp.CurrentHomeApp, menuID);
                CurrentActiveMenuTile.Focus();

                this.Cursor = Cursors.Arrow;
            }
        }

        private void AddToHome()
        {
            // bring up the New Tile dialog.
            if (CurrentActiveMenuTile != null)
            {
                ShellApp.CloseBars();

                string menuID = CurrentActiveMenuTile.Tag as string;
                // The menu item is looked up in the active view, so this relies on a navigator
                // having been activated.
                Menu menuItem = activeNavigatorView.GetContentsView().GetMenuForMenuID(menuID);

                newTileDialog.OpenForNewFormTile(ShellApp.CurrentHomeApp, menuItem);
                // The tile is cleared here but not after adding a favourite, where it keeps focus
                // instead.
                CurrentActiveMenuTile = null;

                this.Cursor = Cursors.Arrow;
            }
        }

        private void ConfigureMenu()
        {
            ShellApp.CloseBars();
            // This is null unless the tree view is active.
            menuConfigDialog.Open(activeNavigatorView as Apps.MainMenu.TreeView.TreeNavigator);

            this.Cursor = Cursors.Arrow;
        }

        private void drawContextItems(FrameworkElement elem)
        {
            // there are apps where we can do stuff with this item being right-clicked on,
            // so if we're not in webhomepage mode, then we can put these menu function buttons
            // that were in this drop-down menu into the AppBar,
            // because they really apply to the whole app, not any particular menu item.
            if (SessionMgr.WebHomePageMode)
            {
                // keep old behavior in Web HomePage mode
                var cmItems = ShellAppBarContextButtonBuilder.BuildMainMenuAppContextItems();
                this.ShowContextMenu(elem, cmItems);
            }
            else
            {
                // outside of Web  HomePage Mode, we show AppBarButtons
                var appBarContextButtons = ShellAppBarContextButtonBuilder.BuildMainMenuAppContextItems(this);
                ShellApp.AppBar.SetContextButtons(appBarContextButtons);
                ShellApp.OpenAppBar();
            }
        }

        public override void Hold(object sender, System.Windows.Input.InputEventArgs e)
        {
            if (!e.Handled)
                HandleRightClick(e.Source as FrameworkElement);
        }

        private void MainMenuContents_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            HandleRightClick(e.Source as FrameworkElement);
        }

        private void HandleRightClick(FrameworkElement elem)
        {
            // When the app bar is already open, a right-click or hold only closes it.
            if (ShellApp.AppBar.IsOpen)
            {
                ShellApp.CloseBars();
                return;
            }

            // A right-click on the background clears any tile that was marked as active.
            CurrentActiveMenuTile = null;
            drawContextItems(elem);
        }


        // we use this event to clear the CurrentActiveMenuTile,
        // and to switch off the AppBars. 
        // It would be better if we provided an actual event from the AppBar
        // for when ANY button in the AppBar gets pressed, but MenuButton is derived
        // from Button... so that event would apply to any button. We would think the largest
        // pieces of this event handler would not want to applied to buttons inside the
        // AppBar itself; but it turns out that since the AppBar is inside this scrolling parent
        // container, rather than a child of the page (like DashboardHomePageApp or XAppBarApp),
        // we actually need to CLOSE the AppBar if a button is pressed in it, because it won't
        // close itself, and these are events which are not forwarded from the AppBar, because
        // it's not a container.
        private void MainMenuContents_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentActiveMenuTile = null;
            ShellApp.CloseBars();
            // Marked handled so parent containers do not act on the same click again.
            e.Handled = true;
        }

        public override void AppInactivated()
        {
            SaveLastState();
        }

        public override void SaveLastState()
        {
            // This assumes a navigator is active; it throws if the app is deactivated or closed
            // before _Init has run.
            SessionMgr.LastView = activeNavigatorView.ViewID;
            SessionMgr.ContentsView = activeNavigatorView.GetContentsView().CurrentView;
            SessionMgr.LastMenuVisited = activeNavigatorView.CurrentMenuID;
        }

        public override void AppActivated()
        {
            // Menu has been suspended. If the current menu was changed, set the new selection.
            if (activeNavigatorView != null && SessionMgr.LastMenuVisited != activeNavigatorView.CurrentMenuID)
            {
                currentMenuItemSelected = SessionMgr.LastMenuVisited;
                activeNavigatorView.SelectMenu(SessionMgr.LastMenuVisited, true);
            }
        }

        public override void AppClosing()
        {
            // State is saved before the navigators are disposed, since saving reads from the
            // active one.
            SaveLastState();
            treeNav?.Dispose();
            zoomNav?.Dispose();
        }

        #endregion
    }
}
