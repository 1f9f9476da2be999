using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.Tracing;
using IceShell.Apps;
using IceShell.Apps.Controls;
using IceShell.Apps.DataDiscovery;
using IceShell.Apps.Help;
using IceShell.Apps.Home;
using IceShell.Apps.HomePageWeb;
using IceShell.Apps.Settings;
using IceShell.Resources;

namespace IceShell
{
    /// <summary>
    /// The shell's main WPF control, hosted in the menu form. It loads the shell's apps by key
    /// (menu, home pages, help, browser, search results, settings, data discovery, WinForm apps),
    /// shows one of them at a time in its content area, keeps the open apps in the current-apps
    /// bar (history and navigation), shows the app bar with the shell and context buttons, the
    /// search panel and the status line, and hands session work on to the SessionManager and
    /// form launching to the WinFormsManager. On load it logs the user on (unless launched with a
    /// session) and opens the home page.
    /// </summary>
    public class Shell : UserControl
    {
        /// <summary>
        /// Separates an app key from its additional key (e.g. "datadiscovery~url").
        /// </summary>
        internal const char KeySeparator = '~';

        private readonly Grid contentGrid = new Grid();
        private readonly Grid overlayGrid = new Grid();
        private readonly Spinner spinner = new Spinner();
        private readonly TextBlock loadingText = new TextBlock();
        private readonly Dictionary<string, string> loadingForms = new Dictionary<string, string>();
        private readonly List<Action> pendingWinApps = new List<Action>();
        private string newDiscoveryViewId;
        private bool homePageLoaded;
        private bool started;

        public Shell()
        {
            UIHelper.ShellApp = this;
            if (BaseApp.SessionMgr != null)
            {
                BaseApp.SessionMgr.ShellApp = this;
            }

            ViewModel = new ShellViewModel();
            DataContext = ViewModel;

            ShellGrid = new Grid();
            ShellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ShellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ShellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ShellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            ShellGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetColumn(contentGrid, 0);
            ShellGrid.Children.Add(contentGrid);

            SearchSplitter = new GridSplitter
            {
                Width = 5,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Visibility = Visibility.Collapsed
            };
            Grid.SetColumn(SearchSplitter, 1);
            ShellGrid.Children.Add(SearchSplitter);

            // The search panel starts closed; it opens from the navigation bar's search button.
            SearchPanel = new SearchPanel { Visibility = Visibility.Collapsed };
            Grid.SetColumn(SearchPanel, 2);
            ShellGrid.Children.Add(SearchPanel);

            // The bars and the loading spinner lie over the content area.
            Grid.SetColumn(overlayGrid, 0);
            ShellGrid.Children.Add(overlayGrid);

            // Closed, each bar shows only its arrow strip; a click on the arrow opens or closes it.
            CurrentBar = new ShellCurrentBar { VerticalAlignment = VerticalAlignment.Top };
            CurrentBar.ShellApp = this;
            CurrentBar.BottomScrollButton.MouseLeftButtonUp += (s, e) => ToggleCurrentBar();
            overlayGrid.Children.Add(CurrentBar);
            SearchPanel.ShellApp = this;

            AppBar = new ShellAppBar { VerticalAlignment = VerticalAlignment.Bottom };
            AppBar.Shell = this;
            AppBar.TopScrollButton.MouseLeftButtonUp += (s, e) => ToggleAppBar();
            overlayGrid.Children.Add(AppBar);
            ShowAppBarButtons(false);
            ShowCurrentBarTiles(false);

            var spinnerPanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            spinner.Width = 40;
            spinner.Height = 40;
            spinnerPanel.Children.Add(spinner);
            loadingText.Margin = new Thickness(0, 8, 0, 0);
            loadingText.HorizontalAlignment = HorizontalAlignment.Center;
            spinnerPanel.Children.Add(loadingText);
            SpinnerPanel = spinnerPanel;
            overlayGrid.Children.Add(spinnerPanel);
            overlayGrid.IsHitTestVisible = true;

            // The status line: server, user, language, workstation and solution, each shown when
            // the user's preferences ask for it.
            var statusLine = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 2, 8, 2) };
            var visibility = new BooleanToVisibilityConverter();
            foreach (string item in new[] { "AppServer", "User", "Language", "Workstation", "Solution" })
            {
                var text = new TextBlock { Margin = new Thickness(0, 0, 16, 0) };
                text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(item + "StatusText"));
                text.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("Show" + item + "InStatus") { Converter = visibility });
                statusLine.Children.Add(text);
            }

            Grid.SetRow(statusLine, 1);
            Grid.SetColumnSpan(statusLine, 3);
            ShellGrid.Children.Add(statusLine);

            Content = ShellGrid;
            Loaded += Shell_Loaded;
        }

        /// <summary>
        /// Raised after the theme colours were put into the resources.
        /// </summary>
        public event EventHandler ColorPaletteChanged;

        /// <summary>
        /// Raised when data discovery reports the id of a view it has just created.
        /// </summary>
        public event EventHandler DiscoveryViewIdChanged;

        public Grid ShellGrid { get; }

        public GridSplitter SearchSplitter { get; }

        public SearchPanel SearchPanel { get; }

        public ShellCurrentBar CurrentBar { get; }

        public ShellAppBar AppBar { get; }

        internal ShellViewModel ViewModel { get; }

        private FrameworkElement SpinnerPanel { get; }

        /// <summary>
        /// The app shown in the content area.
        /// </summary>
        public BaseApp CurrentShellApp { get; private set; }

        /// <summary>
        /// The classic tile home page, once loaded.
        /// </summary>
        public HomePageApp HomePage { get; private set; }

        /// <summary>
        /// The home page in use: the web home page in web mode, else the tile home page.
        /// </summary>
        public BaseApp CurrentHomeApp
        {
            get
            {
                if (BaseApp.SessionMgr != null && BaseApp.SessionMgr.WebHomePageMode && WebHomePageToggler.HomePageWebInstance != null)
                {
                    return WebHomePageToggler.HomePageWebInstance;
                }

                return HomePage;
            }
        }

        /// <summary>
        /// Closes the menu form; set by the form hosting the shell.
        /// </summary>
        public Action CloseMenuUI { get; set; }

        /// <summary>
        /// Id of the data discovery view created last; setting it tells the listeners.
        /// </summary>
        public string NewDiscoveryViewId
        {
            get { return newDiscoveryViewId; }
            set
            {
                newDiscoveryViewId = value;
                DiscoveryViewIdChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the app with the key (and additional key, e.g. a URL); an app already open under
        /// the same keys is shown again instead. data is handed to apps that take it (the search
        /// manager of the search results apps).
        /// </summary>
        public BaseApp Load(string key, string additionalKey = null, bool isSelected = true, object data = null)
        {
            string fullKey = string.IsNullOrEmpty(additionalKey) ? key : key + KeySeparator + additionalKey;
            ShellCurrentAppBarTile openTile = CurrentBar.GetTileByKey(fullKey);
            if (openTile == null && (key == HomePageApp.KEY || key == HomePageKineticApp.KEY))
            {
                // A home page is open once, whatever route it was asked for.
                openTile = CurrentBar.GetTileByKey(BaseApp.SessionMgr.WebHomePageMode ? HomePageKineticApp.KEY : key);
            }

            if (openTile != null)
            {
                if (isSelected)
                {
                    CurrentBar.SelectTile(openTile.AppInstance.Key);
                }

                return openTile.AppInstance;
            }

            BaseApp app = CreateApp(key, additionalKey, data);
            if (app == null)
            {
                return null;
            }

            AddApp(app, isSelected);
            return app;
        }

        /// <summary>
        /// Opens a WinForm app for a form launched by the WinFormsManager. A form already hosted
        /// (indexKey) is brought back; otherwise a new host starts the form. Until the home page
        /// has loaded, launches wait and are run by LaunchWinForms.
        /// </summary>
        public void LoadWinApp(string key, string indexKey, object winAppData, BaseApp callingApp, bool isSelected)
        {
            if (!homePageLoaded && CurrentHomeApp == null)
            {
                pendingWinApps.Add(() => LoadWinApp(key, indexKey, winAppData, callingApp, isSelected));
                return;
            }

            if (indexKey != null)
            {
                WinFormApp hosted = CurrentBar.GetTileByKey(key + KeySeparator + indexKey)?.AppInstance as WinFormApp;
                if (hosted != null)
                {
                    hosted.InRelaunch = false;
                    WinFormsManager.MenuIDBeingLaunched = null;
                    if (isSelected)
                    {
                        CurrentBar.SelectTile(hosted.Key);
                    }

                    WinFormsManager.ShowWinForm(hosted, true);
                    return;
                }
            }

            var data = (WinFormData)winAppData;
            var winApp = new WinFormApp(key, data, callingApp);
            if (data.MenuRow != null)
            {
                // A program launched from the menu joins the recently used list.
                BaseApp.SessionMgr.AddHistoryItem(data.MenuRow);
                loadingForms[data.MenuRow.MenuID] = data.MenuRow.MenuDesc;
                ShowLoading();
            }

            AddApp(winApp, isSelected);
            WinFormsManager.ShowWinForm(winApp);
        }

        /// <summary>
        /// Shows the app in the content area (a WinForm app shows its form instead).
        /// </summary>
        public void Show(BaseApp app)
        {
            if (app == null)
            {
                return;
            }

            if (app.IsWinApp)
            {
                WinFormsManager.ShowWinForm((WinFormApp)app, true);
                return;
            }

            if (CurrentShellApp == app)
            {
                app.Visibility = Visibility.Visible;
                return;
            }

            if (CurrentShellApp != null)
            {
                CurrentShellApp.Visibility = Visibility.Collapsed;
                CurrentShellApp.AppInactivated();
            }

            if (!contentGrid.Children.Contains(app))
            {
                contentGrid.Children.Add(app);
            }

            app.Visibility = Visibility.Visible;
            CurrentShellApp = app;
            app.SetupContextItems();
            app.AppActivated();
            SearchPanel.IsEnabled = true;
        }

        /// <summary>
        /// Takes a closed app out of the shell.
        /// </summary>
        public void Remove(BaseApp app)
        {
            if (app == null)
            {
                return;
            }

            app.AppClosing();
            contentGrid.Children.Remove(app);
            if (app == HomePage)
            {
                HomePage = null;
            }

            if (app == WebHomePageToggler.HomePageWebInstance)
            {
                WebHomePageToggler.HomePageWebInstance = null;
            }

            if (CurrentShellApp == app)
            {
                CurrentShellApp = null;
            }
        }

        /// <summary>
        /// Puts a loaded app into the current-apps bar; a selected app is also shown.
        /// </summary>
        public void AddToContentBar(BaseApp app, bool selected)
        {
            CurrentBar.Add(app, selected);
            if (selected && !app.IsWinApp)
            {
                Show(app);
            }
        }

        public void CloseBars()
        {
            AppBar.IsOpen = false;
            ShowAppBarButtons(false);
            CurrentBar.IsOpen = false;
            ShowCurrentBarTiles(false);
            CurrentShellApp?.UnfreezeApp();
        }

        public void OpenAppBar()
        {
            CurrentShellApp?.FreezeApp();
            AppBar.IsOpen = true;
            ShowAppBarButtons(true);
        }

        public void ToggleAppBar()
        {
            if (AppBar.IsOpen)
            {
                CloseBars();
            }
            else
            {
                OpenAppBar();
            }
        }

        public void ToggleCurrentBar()
        {
            if (CurrentBar.IsOpen)
            {
                CloseBars();
            }
            else
            {
                CurrentShellApp?.FreezeApp();
                CurrentBar.IsOpen = true;
                ShowCurrentBarTiles(true);
            }
        }

        /// <summary>
        /// Runs a shell button's action (search, change user, language, workstation, solution,
        /// developer mode, tracing); other keys go to the current app.
        /// </summary>
        public void AppBarButtonClicked(string key)
        {
            SessionManager sessionMgr = BaseApp.SessionMgr;
            switch (key)
            {
                case ShellNavigationBar.SearchButtonKey:
                    if (SearchPanel.IsOpen)
                    {
                        SearchPanel.IsOpen = false;
                    }
                    else
                    {
                        SearchPanel.Open(CurrentShellApp);
                    }

                    break;
                case ShellButtonKeys.User:
                    CloseBars();
                    sessionMgr.ChangeUser();
                    break;
                case ShellButtonKeys.Language:
                    CloseBars();
                    sessionMgr.ChangeLanguage();
                    break;
                case ShellButtonKeys.Workstation:
                    CloseBars();
                    sessionMgr.ChangeWorkstation();
                    break;
                case ShellButtonKeys.Solution:
                    CloseBars();
                    sessionMgr.ChangeSolution();
                    break;
                case ShellButtonKeys.Developer:
                    if (AppBar.CanToggleDeveloperMode())
                    {
                        sessionMgr.DeveloperMode = !sessionMgr.DeveloperMode;
                    }

                    break;
                case ShellButtonKeys.Tracing:
                    CloseBars();
                    TracingOptions.ShowTracingOptions(WinFormsManager.MainForm, sessionMgr.SessionCache.CurrentSession);
                    break;
                default:
                    CurrentShellApp?.AppBarButtonClicked(key);
                    break;
            }
        }

        /// <summary>
        /// Puts the shell's own buttons on the app bar: change user (when the user may),
        /// language, workstation, solution tracking, developer mode (when the session may
        /// customize) and tracing options.
        /// </summary>
        public void AddShellButtons()
        {
            SessionManager sessionMgr = BaseApp.SessionMgr;
            AppBar.ClearShellButtons();
            if (SessionManager.CanChangeUser(sessionMgr.UserRow))
            {
                AppBar.AddButton(ShellButton(ShellButtonKeys.User, WellKnownResourceNames.MetroUser32, Strings.AppBar_ChangeUser));
            }

            AppBar.AddButton(ShellButton(ShellButtonKeys.Language, WellKnownResourceNames.MetroLanguage32, Strings.AppBar_ChangeLanguage));
            AppBar.AddButton(ShellButton(ShellButtonKeys.Workstation, WellKnownResourceNames.MetroWorkstation32, Strings.AppBar_ChangeWorkstation));
            AppBar.AddButton(ShellButton(ShellButtonKeys.Solution, WellKnownResourceNames.MetroSolution32, Strings.AppBar_SolutionTracking));
            if (sessionMgr.SessionCache.CurrentSession.CanCustomize)
            {
                AppBar.AddButton(ShellButton(ShellButtonKeys.Developer,
                    sessionMgr.DeveloperMode ? WellKnownResourceNames.MetroCustomizeOff32 : WellKnownResourceNames.MetroCustomizeOn32,
                    Strings.AppBar_DeveloperMode));
            }

            AppBar.AddButton(ShellButton(ShellButtonKeys.Tracing, WellKnownResourceNames.MetroTracing32, Strings.AppBar_TracingOptions));
        }

        /// <summary>
        /// Gives the shell buttons their text again (after a language change).
        /// </summary>
        public void UpdateToolTips()
        {
            AppBar.UpdateButtonTooltip(new ImageButton { Key = ShellButtonKeys.User, TooltipString = Strings.AppBar_ChangeUser });
            AppBar.UpdateButtonTooltip(new ImageButton { Key = ShellButtonKeys.Language, TooltipString = Strings.AppBar_ChangeLanguage });
            AppBar.UpdateButtonTooltip(new ImageButton { Key = ShellButtonKeys.Workstation, TooltipString = Strings.AppBar_ChangeWorkstation });
            AppBar.UpdateButtonTooltip(new ImageButton { Key = ShellButtonKeys.Solution, TooltipString = Strings.AppBar_SolutionTracking });
            AppBar.UpdateButtonTooltip(new ImageButton { Key = ShellButtonKeys.Developer, TooltipString = Strings.AppBar_DeveloperMode });
            AppBar.UpdateButtonTooltip(new ImageButton { Key = ShellButtonKeys.Tracing, TooltipString = Strings.AppBar_TracingOptions });
        }

        /// <summary>
        /// Closes every app in the shell.
        /// </summary>
        public void CloseAllForms()
        {
            CloseBars();
            CurrentBar.CloseAll();
        }

        /// <summary>
        /// Puts the current theme's colours (by colour name) and font into the resources and tells
        /// the apps.
        /// </summary>
        public void ApplyPaletteColors()
        {
            ColorTheme theme = BaseApp.SessionMgr.LastColorPalette;
            ResourceDictionary resources = System.Windows.Application.Current != null ? System.Windows.Application.Current.Resources : Resources;
            foreach (ColorItem item in theme.GetColorList())
            {
                resources[item.ColorID] = item.TileBg;
                Resources[item.ColorID] = item.TileBg;
            }

            FontData font = theme.FontSettings;
            if (font != null)
            {
                if (font.CurrentFontFamily != null)
                {
                    FontFamily = font.CurrentFontFamily;
                }

                if (font.CurrentFontWeight.HasValue)
                {
                    FontWeight = font.CurrentFontWeight.Value;
                }

                if (font.CurrentFontSize > 0)
                {
                    FontSize = font.CurrentFontSize;
                }
            }

            ColorItem background = theme.GetItem("MainBackground");
            if (background != null)
            {
                Background = background.TileBg;
            }

            ColorPaletteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fills the status line from the current session, showing the parts the user chose.
        /// </summary>
        public void SetStatusPanelText()
        {
            SessionManager sessionMgr = BaseApp.SessionMgr;
            Session session = sessionMgr.SessionCache.CurrentSession;
            if (session == null)
            {
                return;
            }

            var determiner = sessionMgr.CreateStatusPanelItemVisibilityDeterminer();
            ViewModel.ShowAppServerInStatus = determiner.ShowServer;
            ViewModel.ShowLanguageInStatus = determiner.ShowLanguage;
            ViewModel.ShowSolutionInStatus = determiner.ShowSolution;
            ViewModel.ShowUserInStatus = determiner.ShowUserId;
            ViewModel.ShowWorkstationInStatus = determiner.ShowWorkstation;
            ViewModel.AppServer = session.AppServer;
            ViewModel.Language = session.LanguageID;
            ViewModel.SolutionId = session.SolutionID;
            ViewModel.UserId = session.UserID;
            ViewModel.WorkstationId = session.WorkstationID;
        }

        /// <summary>
        /// Clears the status line and fills it again (after a language change).
        /// </summary>
        public void ResetStatusPanelText()
        {
            ViewModel.AppServer = null;
            ViewModel.Language = null;
            ViewModel.SolutionId = null;
            ViewModel.UserId = null;
            ViewModel.WorkstationId = null;
            SetStatusPanelText();
        }

        public void ResetCurrentTile()
        {
            CurrentBar.ResetCurrent();
        }

        /// <summary>
        /// Hides the loading spinner (unless forms are still loading); fade lets it go gradually.
        /// </summary>
        public void HideSpinner(bool fade)
        {
            if (loadingForms.Count > 0)
            {
                return;
            }

            if (fade && UIHelper.ShowMenuAnimation)
            {
                var animation = new System.Windows.Media.Animation.DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(300)));
                animation.Completed += (s, e) =>
                {
                    SpinnerPanel.Visibility = Visibility.Collapsed;
                    SpinnerPanel.BeginAnimation(OpacityProperty, null);
                };
                SpinnerPanel.BeginAnimation(OpacityProperty, animation);
            }
            else
            {
                SpinnerPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs once the home page has loaded: the status line is filled and the spinner goes.
        /// </summary>
        public void AfterLoadHomePage()
        {
            SetStatusPanelText();
            HideSpinner(true);
        }

        /// <summary>
        /// Starts the forms whose launch waited for the home page.
        /// </summary>
        public void LaunchWinForms()
        {
            homePageLoaded = true;
            Action[] pending = pendingWinApps.ToArray();
            pendingWinApps.Clear();
            foreach (Action launch in pending)
            {
                launch();
            }
        }

        /// <summary>
        /// The form of the menu has opened (or failed to): it no longer counts as loading, and
        /// the menu item may be launched again.
        /// </summary>
        public void RemoveLoadingForm(string menuID)
        {
            if (menuID != null)
            {
                loadingForms.Remove(menuID);
                if (WinFormsManager.MenuIDBeingLaunched == menuID)
                {
                    WinFormsManager.MenuIDBeingLaunched = null;
                }
            }

            if (loadingForms.Count == 0)
            {
                HideSpinner(false);
            }
            else
            {
                ShowLoading();
            }
        }

        public void ShowHelp()
        {
            Load(HelpApp.KEY, null, true);
        }

        private void ShowLoading()
        {
            string desc = loadingForms.Values.LastOrDefault();
            loadingText.Text = string.IsNullOrEmpty(desc) ? Strings.StatusBar_Loading : Strings.StatusBar_Loading + " " + desc;
            SpinnerPanel.Visibility = Visibility.Visible;
        }

        private void ShowAppBarButtons(bool show)
        {
            AppBar.BaseButtons.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            AppBar.ContextButtons.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowCurrentBarTiles(bool show)
        {
            var tilesArea = CurrentBar.AppsScroller.Parent as UIElement;
            if (tilesArea != null)
            {
                tilesArea.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private static ImageButton ShellButton(string key, string image, string toolTip)
        {
            return new ImageButton(null, key, image, toolTip, "ShellBarsColor");
        }

        private void AddApp(BaseApp app, bool isSelected)
        {
            app.ShellApp = this;
            app.IsSelectedOnLoad = isSelected;
            // A WinForm app's form is its own window; its place in the content area stays hidden.
            app.Visibility = isSelected && !app.IsWinApp ? Visibility.Visible : Visibility.Collapsed;
            if (app is HomePageApp homePage)
            {
                HomePage = homePage;
            }
            else if (app is IWebHomePage)
            {
                WebHomePageToggler.HomePageWebInstance = app;
            }

            // The app joins the current-apps bar when it has loaded (BaseApp calls AddToContentBar).
            contentGrid.Children.Add(app);
            if (isSelected && !app.IsWinApp)
            {
                if (CurrentShellApp != null && CurrentShellApp != app)
                {
                    CurrentShellApp.Visibility = Visibility.Collapsed;
                }
            }
        }

        private BaseApp CreateApp(string key, string additionalKey, object data)
        {
            switch (key)
            {
                case HomePageApp.KEY:
                    if (BaseApp.SessionMgr.WebHomePageMode)
                    {
                        return new HomePageKineticApp(additionalKey);
                    }

                    return new HomePageApp();
                case HomePageKineticApp.KEY:
                    return new HomePageKineticApp(additionalKey);
                case HomePageWebApp.KEY:
                    return new HomePageWebApp();
                case MainMenuApp.KEY:
                    return new MainMenuApp();
                case HelpApp.KEY:
                    return new HelpApp();
                case SettingsApp.KEY:
                    return new SettingsApp();
                case BrowserApp.KEY:
                    return new BrowserApp(this, additionalKey);
                case EseHostBrowserKey:
                    return new BrowserApp(this, BaseApp.SessionMgr.HomePageUrl);
                case DataDiscoveryApp.KEY:
                    return new DataDiscoveryApp(additionalKey);
                case SearchResultsApp.KEY:
                    return new SearchResultsApp(data as SearchManager);
                case WinFormSearchResultsApp.KEY:
                    return new WinFormSearchResultsApp(data as SearchManager);
                case BrowserSearchResultsApp.KEY:
                    return new BrowserSearchResultsApp(data as SearchManager);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Key of the browser that shows the configured home page site.
        /// </summary>
        private const string EseHostBrowserKey = "esehostbrowser";

        /// <summary>
        /// First load: the user logs on unless the menu was started with a session, the theme is
        /// applied and the home page opens with the shell buttons.
        /// </summary>
        private void Shell_Loaded(object sender, RoutedEventArgs e)
        {
            if (started)
            {
                return;
            }

            started = true;
            SessionManager sessionMgr = BaseApp.SessionMgr;
            sessionMgr.ShellApp = this;
            UIHelper.ShellApp = this;

            if (sessionMgr.SessionCache.CurrentSession == null)
            {
                var logon = new LoginWindow(AppSettingsHandler.GetValue(AppSettingsSections.General, "AppServerURL"), sessionMgr.MenuLauncher.InitialLicenseType, string.Empty, false);
                bool? result = logon.Show(sessionMgr.AutoLogOnInformation.SessionTokenType != SessionTokenType.NoToken);
                Session newSession = result == true ? logon.NewSession : null;
                logon.Cleanup();
                if (newSession == null)
                {
                    CloseMenuUI?.Invoke();
                    return;
                }

                // The first current session is the initial one too.
                sessionMgr.SessionCache.CurrentSession = newSession;
            }
            else if (sessionMgr.SessionCache.InitialSession == null)
            {
                sessionMgr.SessionCache.InitialSession = sessionMgr.SessionCache.CurrentSession;
            }

            sessionMgr.ReloadColorPalette(sessionMgr.CurrentCompanyID);
            ApplyPaletteColors();
            Load(sessionMgr.WebHomePageMode ? WebHomePageToggler.WebHomePageKey : HomePageApp.KEY, null, true);
            AddShellButtons();
            SetStatusPanelText();
            sessionMgr.ShowTipOfTheDay();
        }

        /// <summary>
        /// Keys of the shell's own app bar buttons.
        /// </summary>
        internal static class ShellButtonKeys
        {
            public const string User = "user";
            public const string Language = "language";
            public const string Workstation = "workstation";
            public const string Solution = "solution";
            public const string Developer = "developer";
            public const string Tracing = "tracing";
        }
    }
}
