/*
 * Drives a sliding, multi-step dialog that builds a new home page tile or edits an existing one.
 * The tile can be a form, URL or file link, favorites, general, BAQ, metric or discovery view
 * tile. Each Open method calls Init and then resetAll before showing the dialog. The back and
 * forward buttons then slide Grid panels in and out by margin, and activePanel always names the
 * one on screen. On save, validate checks the fields of the checked type. CreateNewTile then adds
 * rows through the HomePageAdapter, or hands a form link to the web home page, while EditTile
 * writes into the existing HomeTile row and redraws the tile. BAQ ids are loaded through a
 * DynamicQueryAdapter that is rebuilt on session change, to build column lists. Static HTTP
 * helpers fetch discovery configuration, user, claims and views in the background.
 */
using Ice.Adapters;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.ExtendedProps;
using Ice.Lib.Framework;
using Ice.Lib.Searches;
using IceShell.Apps.Adapters;
using IceShell.Apps.HomePageWeb;
using IceShell.Resources;
using Infragistics.Controls.Editors;
using Infragistics.Windows.Editors;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using dialogs = System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace IceShell.Apps.Home
{
    public partial class NewTileDialog : UserControl
    {
        /// <summary>
        /// The panel currently slid into view at margin 0. Every navigation method compares against
        /// it, slides it off to the left or right, and then replaces it with the panel it brought
        /// in.
        /// </summary>
        private Grid activePanel;
        /// <summary>
        /// Taken from the desktop home page when there is one, otherwise a new HomePageAdapter.
        /// Group and tile rows are read from and written to its HomePageData.
        /// </summary>
        private HomePageAdapter adapter;
        /// <summary>
        /// Init fills this field or homeWeb according to the runtime type of the app it is given.
        /// Branches that test homeWeb != null choose the web home page behaviour.
        /// </summary>
        private HomePageApp home;
        private IWebHomePage homeWeb;
        /// <summary>
        /// Both are null for a new tile, and OpenForEdit sets them from the tile. save uses tileID
        /// == null to choose between CreateNewTile and EditTile, and EditTile uses both as the key
        /// to find the row again.
        /// </summary>
        private int? tileID;
        private int? groupID;
        private Tile activeTile;
        /// <summary>
        /// Column read from the first result row of the BAQ search in BaqSearch to get the chosen
        /// query id.
        /// </summary>
        private const string COLUMN_QUERY_ID = "QueryID";
        /// <summary>
        /// Routes appended to the discovery base URL. Each discovery button closes the tab keyed by
        /// the other route before loading its own.
        /// </summary>
        private const string EDD_NEW_VIEW = "#/app/data.discovery/discovery-view-details/isNew";
        private const string EDD_LIST_VIEW = "#/app/data.discovery/discovery-view-list/embedded";
        /// <summary>
        /// Both flags are read from the discovery user's claims in Init, and only when a desktop
        /// home page is given. The create flag decides whether NewDiscoveryViewButton is shown.
        /// </summary>
        private bool canCreateDiscoveryView;
        private bool canViewDiscoveryViews;
        /// <summary>
        /// Set by OpenForNewFormTile. Together with homeWeb it sends navigation, group loading and
        /// save down the web form-link path: GroupPanel goes straight to LinkPanel, and save calls
        /// createNewFormLinkForHome.
        /// </summary>
        private bool isNewFormTile;

        private DynamicQueryAdapter _dynamicQueryAdapter;
        private BAQDesignerAdapter _baqDesignAdapter;
        /// <summary>
        /// True while OpenForEdit copies a row into the controls. During that time refillMaxSizes
        /// and FormLinkCombo_SelectionChanged return at once, so the change events raised by the
        /// filling don't overwrite loaded values.
        /// </summary>
        private bool isLoading;
        private string generalFormType;
        /// <summary>
        /// Trimmed id recorded when a BAQ id editor enters edit mode. baqIdChanged and
        /// MetricBaqIdChanged both compare against it and do nothing when the id is unchanged. The
        /// BAQ and metric editors share this one field.
        /// </summary>
        private string previousBaqId;
        /// <summary>
        /// Row id of the stored image picked for an image-display link tile, or Guid.Empty when
        /// none is picked. It is written into new and edited rows and passed to the web form-link
        /// call.
        /// </summary>
        private Guid currentLinkImageRowId = Guid.Empty;
        /// <summary>
        /// Columns of the most recently loaded query, excluding SysRowID and RowMod, each with a
        /// caption. Both column builders replace this collection, and selectBAQColumnContextInCombo
        /// searches it by column name.
        /// </summary>
        private ObservableCollection<BAQColumnData> _baqColumns;
        /// <summary>
        /// One view source reused by the BAQ line context combo and the metric column combo. Each
        /// builder points its Source at the new collection and refreshes its View.
        /// </summary>
        private CollectionViewSource _baqColumnView;
        /// <summary>
        /// True while the BAQ context combo has focus. ImageSave_ButtonClick uses it to run the
        /// combo's lost-focus text matching before validating, because a click on Save may arrive
        /// before focus leaves the combo.
        /// </summary>
        private bool _hasBAQcolumnComboFocus = false;
        /// <summary>
        /// GroupID of the group flagged IsFaveDefault, found while resetAll reads the local groups;
        /// -1 until one is found. GroupChecked compares the picked group against it to preselect
        /// the favorites type.
        /// </summary>
        private int favoritesGroup = -1;
        /// <summary>
        /// Id of the checked group radio. -1 means the create-new-group radio is checked, and
        /// CreateNewTile then adds the group first and replaces this value with the new group's id.
        /// </summary>
        private int selectedGroupID = -1;

        /// <summary>
        /// Resource-style color name, FaveColor1 to FaveColor5 for known swatches, written to the
        /// tile row. setColor keeps it in step with the highlighted swatch.
        /// </summary>
        private string currentColor = "FaveColor1";

        /// <summary>
        /// A static provider shared by every dialog instance, built only so that an
        /// IHttpClientFactory can be obtained for the discovery requests below.
        /// </summary>
        private static ServiceProvider ServiceProvider =
            new ServiceCollection().AddHttpClient().BuildServiceProvider();

        private static IHttpClientFactory HttpClientFactory = ServiceProvider.GetService<IHttpClientFactory>();

        /// <summary>
        /// Read once, when the type is first initialized. An empty value skips the startup
        /// discovery requests and leaves DiscoveryViewCombo without an items source.
        /// </summary>
        internal static string _dataDiscoveryUri = BaseApp.SessionMgr.CurrentEddUrl;
        /// <summary>
        /// Filled by requestDiscoveryViewsUserAsync, with Claims added later by
        /// requestDiscoveryViewsClaims. It stays null until the first of these succeeds.
        /// </summary>
        internal static DiscoveryViewUser EddUser => _discoveryViewUser;
        /// <summary>
        /// Static, so every dialog sees the last list the discovery service returned. Each
        /// successful fetch replaces the whole collection, which is why the combo is rebound after
        /// every fetch.
        /// </summary>
        private static ObservableCollection<DiscoveryView> _discoveryViewList;

        public static ObservableCollection<DiscoveryView> DiscoveryViewList => _discoveryViewList;

        /// <summary>
        /// Static state filled by the startup requests in order. _sysConfig.eddAppConfig.restUri is
        /// the base of every later discovery URL, so the other requests depend on the sysconfig
        /// request having finished first.
        /// </summary>
        private static DiscoveryViewUser _discoveryViewUser;
        private static Sysconfig _sysConfig;

 

        /// <summary>
        /// Starts the discovery requests on a pool thread and doesn't wait for them. Claims and the
        /// view list may therefore still be empty when Init first reads them.
        /// </summary>
        public NewTileDialog()
        {
            initDataDiscovery();
            InitializeComponent();
            // The wizard starts on GroupPanel. resetAll moves it back there on each opening.
            activePanel = GroupPanel;
            // The high z-index keeps the dialog above the home page content it overlays.
            Panel.SetZIndex(this, 10000);
            

            // The close handler parks the last panel and restores the browser tiles. The tap
            // handler routes taps on the color swatches.
            dialog.DialogClosed += NewTileDialog_DialogClosed;
            dialog.Tap += NewTileDialog_Tap;
        }

        /// <summary>
        /// Cast of DataContext. Only IsEditMode is used, and it feeds refreshButtons.
        /// </summary>
        private NewTileDialogViewModel ViewModel => (NewTileDialogViewModel)DataContext;
        /// <summary>
        /// Shell reached through the desktop home page when set, otherwise through the web home
        /// page cast to BaseApp.
        /// </summary>
        private Shell shellApp => (home != null) ? home.ShellApp : ((BaseApp)homeWeb).ShellApp;
        /// <summary>
        /// Lazily created query adapter, used to load a BAQ by id and read its return columns and
        /// captions.
        /// </summary>
        private DynamicQueryAdapter dynamicQueryAdapter
        {
            get
            {
                // && binds tighter than ||. The adapter is therefore rebuilt and connected when it
                // is null, or when its Sender is an ILauncher whose Session is no longer the
                // current session, so calls after a session switch reach the current session.
                if (_dynamicQueryAdapter == null || _dynamicQueryAdapter.Sender is ILauncher && ((ILauncher)_dynamicQueryAdapter.Sender).Session != BaseApp.SessionMgr.SessionCache.CurrentSession)
                {
                    _dynamicQueryAdapter = new DynamicQueryAdapter(new ILauncher(BaseApp.SessionMgr.SessionCache.CurrentSession));
                    _dynamicQueryAdapter.BOConnect();
                }
                return _dynamicQueryAdapter;
            }
        }
        /// <summary>
        /// Same rebuild rule as dynamicQueryAdapter, for the adapter that runs the BAQ search
        /// dialog.
        /// </summary>
        private BAQDesignerAdapter baqDesignAdapter
        {
            get
            {
                if (_baqDesignAdapter == null || _baqDesignAdapter.Sender is ILauncher && ((ILauncher)_baqDesignAdapter.Sender).Session != BaseApp.SessionMgr.SessionCache.CurrentSession)
                {
                    _baqDesignAdapter = new BAQDesignerAdapter(new ILauncher(BaseApp.SessionMgr.SessionCache.CurrentSession));
                    _baqDesignAdapter.BOConnect();
                }
                return _baqDesignAdapter;
            }
        }

        /// <summary>
        /// The three form combos share one MenuItemsOnly view, so their items are the same Menu
        /// objects and selectFormInCombo and getSelectedMenuId work on any of them. The company
        /// combo lists company and plant pairs.
        /// </summary>
        private void SetMenuSources()
        {
            FormLinkCombo.ItemsSource = BaseApp.SessionMgr.MenuDataManager.MenuItemsOnly.View;
            FormLinkCombo.DisplayMemberPath = "MenuDesc";
            FormBaqCombo.ItemsSource = BaseApp.SessionMgr.MenuDataManager.MenuItemsOnly.View;
            FormBaqCombo.DisplayMemberPath = "MenuDesc";
            FormBaqLineCombo.ItemsSource = BaseApp.SessionMgr.MenuDataManager.MenuItemsOnly.View;
            FormBaqLineCombo.DisplayMemberPath = "MenuDesc";
            CompanyCombo.ItemsSource = BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants;
            CompanyCombo.DisplayMemberPath = "CompanyWithPlantName";


            // Binds the static list, which may still be null if the background fetch hasn't
            // returned. DiscoveryViewCombo_DropDownOpening rebinds it on each opening.
            if (!string.IsNullOrEmpty(_dataDiscoveryUri))
            {
                DiscoveryViewCombo.ItemsSource = DiscoveryViewList;
                DiscoveryViewCombo.DisplayMemberPath = "name";
            }

        }

        /// <summary>
        /// First step of every Open method. It sets home or homeWeb by type, picks the adapter and
        /// binds the combos. For a desktop home page it also reads discovery claims, hides the
        /// browser tiles, and listens for view ids reported by the shell.
        /// </summary>
        private void Init(BaseApp home)
        {
            if (home is HomePageApp)
                this.home = home as HomePageApp;
            else if (home is IWebHomePage)
                homeWeb = home as IWebHomePage;

            // With no desktop home page a standalone adapter is created, so HomePageData starts as
            // that adapter provides it rather than with the desktop page's rows.
            adapter = (this.home == null) ? new HomePageAdapter() : this.home.Adapter;
            SetMenuSources();
            if (this.home != null)
            {
                // If EddUser hasn't arrived yet, both flags become false for this opening, and the
                // create button stays hidden after resetAll.
                canViewDiscoveryViews = EddUser !=null && EddUser.Claims.Contains("DiscoveryViewIndex");
                canCreateDiscoveryView = EddUser != null && EddUser.Claims.Contains("DiscoveryViewCreate");
                this.home.HideBrowserTiles();
                // When the shell reports a new discovery view id, ShellApp_DiscoveryViewIdChanged
                // refetches the list and selects that view.
                home.ShellApp.DiscoveryViewIdChanged += ShellApp_DiscoveryViewIdChanged;
            }

          
        }
        /// <summary>
        /// Opens for a new tile. A defaultTileGroup value checks that group's radio, and null
        /// checks the first group. Clearing tileID marks the save as a create.
        /// </summary>
        public void Open(HomePageApp home, int? defaultTileGroup)
        {
            Init(home);
            tileID = null;
            groupID = null;
            
            resetAll(defaultTileGroup);
            dialog.Open();
        }

        /// <summary>
        /// Opens for a new form link tile, prefilled with formInfo's menu and description. Only the
        /// link type stays visible. On the web home page the link kind, display options and form
        /// picker are also hidden, leaving group, title and color.
        /// </summary>
        public void OpenForNewFormTile(BaseApp home, Menu formInfo)
        {
            isNewFormTile = true;
            Init(home);
            tileID = null;
            groupID = null;
            currentLinkImageRowId = Guid.Empty;

            resetAll(null);

            LinkRadio.IsChecked = true;
            FormLinkRadio.IsChecked = true;

            // resetAll has just made these radios visible, so they are collapsed again here, after
            // it.
            BaqRadio.Visibility = Visibility.Collapsed;
            BaqRadioTextBlock.Visibility = Visibility.Collapsed;
            MetricRadio.Visibility = Visibility.Collapsed;
            MetricRadioTextBlock.Visibility = Visibility.Collapsed;
            FavoritesRadio.Visibility = Visibility.Collapsed;
            FavoritesRadioTextBlock.Visibility = Visibility.Collapsed;
            GeneralRadio.Visibility = Visibility.Collapsed;
            GeneralRadioTextBlock.Visibility = Visibility.Collapsed;

            if (homeWeb != null)
            {
                LinkTypeTextBlock.Visibility = Visibility.Collapsed;
                ActionRadioSet.Visibility = Visibility.Collapsed;
                FormLinkStack.Visibility = Visibility.Collapsed;
                UrlLinkDisplayRadio.Visibility = Visibility.Collapsed;
            }

            // selectFormInCombo returns without selecting when the menu id isn't known to
            // MenuDataManager. The title below is set in either case.
            selectFormInCombo(FormLinkCombo, formInfo.MenuID);
            LinkTitleTextBox.Text = formInfo.MenuDesc;

            dialog.Open();
        }

        /// <summary>
        /// Loads an existing tile row into the controls, slides in the panel for its type, sets
        /// sizes and color, and opens the dialog. isLoading stays true until after Open, so change
        /// handlers don't overwrite the loaded values. refillMaxSizes then runs once with them.
        /// </summary>
        public void OpenForEdit(HomePageApp home, Tile tile)
        {
            Init(home);
            tileID = tile.TileID;
            groupID = tile.Group.GroupID;
            activeTile = tile;
            isLoading = true;

            // The values come from the HomeTile row found by group and tile id, not from the Tile
            // object, which is kept only for redrawing in EditTile.
            var dataRow = adapter.HomePageData.HomeTile.FindByGroupIDTileID(groupID.Value, tileID.Value);
            resetAll(null);
            // Edit mode makes refreshButtons disable Back on each type's first panel, so the user
            // can't return to TypePanel and change the tile type.
            ViewModel.IsEditMode = true;
            ImageBackward.IsEnabled = false;
            ImageForward.IsEnabled = true;

            // Select group
            int tileGroupID = dataRow.GroupID;
            // Walks every RadioButton in the dialog and checks the first whose Tag equals the
            // row's GroupID. refreshTileGroups stores each group's GroupID in its radio's Tag.
            foreach (RadioButton grpRadio in UIHelper.FindVisualChildren<RadioButton>(this, true))
            {
                if ((int)grpRadio.Tag == tileGroupID)
                {
                    grpRadio.IsChecked = true;
                    break;
                }
            }

            Grid selPanel = null;

            // Each type code fills its own controls and names its first panel in selPanel, which
            // is slid in after the switch. V, K, G, B and M are loaded as favorites, link,
            // general, BAQ and metric tiles.
            switch (dataRow.Type)
            {
                case "V":
                    var favoriteDetails = BaseApp.SessionMgr.MenuDataManager.GetFavoriteFolder(dataRow.FavoriteFolderSeq);
                    FavoritesRadio.IsChecked = true;
                    FavoritesFolderTitle.Text = favoriteDetails.Description;
                    selPanel = FavoritesPanel;
                    break;
                case "K":
                    LinkRadio.IsChecked = true;

                    // Link kind. U fills the URL, F selects the form and the company and plant, P
                    // fills the file path. Null or any other code leaves the Form radio that
                    // resetAll checked.
                    switch (dataRow.IsLinkTypeNull() ? "" : dataRow.LinkType)
                    {
                        case "U":
                            UrlLinkRadio.IsChecked = true;
                            UrlLinkPath.Text = dataRow.IsPathNull() ? "" : dataRow.Path;
                            break;
                        case "F":
                            FormLinkRadio.IsChecked = true;
                            selectFormInCombo(FormLinkCombo, dataRow.Path);
                            selectCompanyPlantInCombo(CompanyCombo, dataRow.Company, dataRow.IsPlantNull() ? null : dataRow.Plant);
                            break;
                        case "P":
                            FileLinkRadio.IsChecked = true;
                            FileLinkPath.Text = dataRow.IsPathNull() ? "" : dataRow.Path;
                            break;
                    }

                    switch (dataRow.DisplayType)
                    {
                        case "U":
                            UrlLinkDisplayRadio.IsChecked = true;
                            UrlLinkDisplayPath.Text = dataRow.IsDisplayPathNull() ? "" : dataRow.DisplayPath;
                            break;
                        case "I":
                            ImageLinkDisplayRadio.IsChecked = true;
                            currentLinkImageRowId = dataRow.ImageRowID;
                            // Image bytes come from the row when it has them, otherwise they are
                            // read by ImageRowID. With neither, InitImage gets null and clears the
                            // image.
                            byte[] imageBlob = null;
                            if (!dataRow.IsImageBlobNull())
                            {
                                imageBlob = dataRow.ImageBlob;
                            }
                            else if (dataRow.ImageRowID != Guid.Empty)
                            {
                                imageBlob = BaseApp.SessionMgr.ImageHelper.ReadBytes(dataRow.ImageRowID);
                            }
                            InitImage(imageBlob, ImageForLink, ImageForLinkPlaceholder);
                            break;
                        default:   // D,P
                            DfltLinkDisplayRadio.IsChecked = true;
                            break;
                    }
                    // A positive interval checks the refresh box and loads the value. Zero or a
                    // negative value such as -1 leaves refresh off, as resetAll set it.
                    if (dataRow.RefreshInterval > 0)
                    {
                        this.UrlLinkDisplayRefresh.EndEditMode(true, true);
                        UrlLinkDisplayHasRefresh.IsChecked = true;
                        UrlLinkDisplayRefresh.Value = dataRow.RefreshInterval;
                    }
                    selPanel = LinkPanel;

                    LinkTitleTextBox.Text = dataRow.IsTitleNull() ? "" : dataRow.Title;
                    break;
                case "G":
                    GeneralRadio.IsChecked = true;

                    // General tiles keep their kind while being edited, so the kind radios are
                    // disabled. resetAll enables them again for the next opening.
                    GeneralStack.IsEnabled = false;

                    // Path holds the general kind. An empty or unknown value leaves the recents
                    // radio from resetAll checked.
                    string gn = dataRow.IsPathNull() ? "" : dataRow.Path;
                    switch (gn)
                    {
                        case "recents":
                            GenlRecentsRadio.IsChecked = true;
                            break;
                        case "help":
                            GenlHelpRadio.IsChecked = true;
                            break;
                        case "settings":
                            GenlSettingsRadio.IsChecked = true;
                            break;
                        case "menu":
                            GenlMenuRadio.IsChecked = true;
                            break;
                    }
                    selPanel = GeneralPanel;
                    break;
                case "B":
                    // The BAQ id, refresh and hint are shown and the no-BAQ error is hidden before
                    // the query loads, so they stay visible even if loading fails.
                    BaqIdStack.Visibility = Visibility.Visible;
                    BaqRefreshStack.Visibility = Visibility.Visible;
                    WhichBaqText.Visibility = Visibility.Visible;
                    NoBaqError.Visibility = Visibility.Collapsed;

                    string baqId = dataRow.IsBaqIdNull() ? "" : dataRow.BaqId;
                    if (!string.IsNullOrEmpty(baqId))
                    {
                        // GetDashboardQuery must run first because buildBaqColumnList reads the
                        // columns of the query it loaded, checking those listed in BaqColumnList.
                        // Any exception skips the rest of this block, but BaqRadio and BaqPanel
                        // are still selected below.
                        try
                        {
                            this.dynamicQueryAdapter.GetDashboardQuery(baqId);
                            buildBaqColumnList(dataRow.BaqColumnList);
                            BaqIdTextEditor.Text = baqId;
                            BaqColumnTextBlock.Visibility = Visibility.Visible;

                            // Tile-level action, stored in LinkType and Path: N none, F form, U
                            // URL, P file.
                            switch (dataRow.IsLinkTypeNull() ? "" : dataRow.LinkType)
                            {
                                case "N":
                                    NoActionBaqRadio.IsChecked = true;
                                    break;
                                case "F":
                                    FormBaqRadio.IsChecked = true;
                                    selectFormInCombo(FormBaqCombo, dataRow.IsPathNull() ? "" : dataRow.Path);
                                    break;
                                case "U":
                                    UrlBaqRadio.IsChecked = true;
                                    UrlBaqPath.Text = dataRow.IsPathNull() ? "" : dataRow.Path;
                                    break;
                                case "P":
                                    FileBaqRadio.IsChecked = true;
                                    FileBaqPath.Text = dataRow.IsPathNull() ? "" : dataRow.Path;
                                    break;

                            }

                            // Line-level action, stored in LineLinkType and LinePath. For F the
                            // context column is picked from _baqColumns, which buildBaqColumnList
                            // has just rebuilt, so this has to follow it.
                            switch (dataRow.IsLineLinkTypeNull() ? "" : dataRow.LineLinkType)
                            {
                                case "N":
                                    NoActionBaqLineRadio.IsChecked = true;
                                    break;
                                case "F":
                                    FormBaqLineRadio.IsChecked = true;
                                    selectFormInCombo(FormBaqLineCombo, dataRow.IsLinePathNull() ? "" : dataRow.LinePath);
                                    selectBAQColumnContextInCombo(FormBaqContextCombo, dataRow.BaqContextColumn);
                                    break;
                                case "U":
                                    UrlBaqLineRadio.IsChecked = true;
                                    UrlBaqLinePath.Text = dataRow.IsLinePathNull() ? "" : dataRow.LinePath;
                                    break;
                                case "P":
                                    FileBaqLineRadio.IsChecked = true;
                                    FileBaqLinePath.Text = dataRow.IsLinePathNull() ? "" : dataRow.LinePath;
                                    break;
                            }
                            if (dataRow.RefreshInterval > 0)
                            {
                                this.BaqRefresh.EndEditMode(true, true);
                                BaqHasRefresh.IsChecked = true;
                                BaqRefresh.Value = dataRow.RefreshInterval;
                            }
                        }
                        catch
                        {
                            // don't select any of the links above
                        }
                    }

                    BaqRadio.IsChecked = true;
                    selPanel = BaqPanel;
                    break;
                    case "M":
                        MetricBaqIdStack.Visibility = Visibility.Visible;
                        MetricBaqRefreshStack.Visibility = Visibility.Visible;
                        WhichMetricBaqText.Visibility = Visibility.Visible;
                        NoMetricBaqError.Visibility = Visibility.Collapsed;
                        string metricBaqId = dataRow.IsBaqIdNull() ? "" : dataRow.BaqId;
                        if (!string.IsNullOrEmpty(metricBaqId))
                        {
                            try
                            {
                                // Loads the query, writes its id, and calls MetricBaqIdChanged,
                                // which builds the metric column combo and reveals the metric
                                // fields. The combo must be filled before a column is selected
                                // from it below.
                                this.dynamicQueryAdapter.GetDashboardQuery(metricBaqId);
                                MetricBaqIdTextEditor.Text = metricBaqId;
                                MetricBaqIdChanged(metricBaqId);

                                // Metric tiles reuse the BAQ panel's tile action radios and paths.
                                // Forward from MetricPanel goes to BaqPanel2, where those radios
                                // live.
                                switch (dataRow.IsLinkTypeNull() ? "" : dataRow.LinkType)
                                {
                                    case "N":
                                        NoActionBaqRadio.IsChecked = true;
                                        break;
                                    case "F":
                                        FormBaqRadio.IsChecked = true;
                                        selectFormInCombo(FormBaqCombo, dataRow.IsPathNull() ? "" : dataRow.Path);
                                        break;
                                    case "U":
                                        UrlBaqRadio.IsChecked = true;
                                        UrlBaqPath.Text = dataRow.IsPathNull() ? "" : dataRow.Path;
                                        break;
                                    case "P":
                                        FileBaqRadio.IsChecked = true;
                                        FileBaqPath.Text = dataRow.IsPathNull() ? "" : dataRow.Path;
                                        break;

                                }

                                if (dataRow.RefreshInterval > 0)
                                {
                                    this.MetricBaqRefresh.EndEditMode(true, true);
                                    MetricBaqHasRefresh.IsChecked = true;
                                    MetricBaqRefresh.Value = dataRow.RefreshInterval;
                                }
                                // Picks the combo item whose column matches the stored
                                // BaqColumnList ignoring case. With no match the selection becomes
                                // null.
                                MetricBaqColumnCombo.SelectedItem = MetricBaqColumnCombo.Items.FirstOrDefault(b => ((BAQColumnData)b.Data).Column.Equals(dataRow.BaqColumnList, StringComparison.OrdinalIgnoreCase))?.Data;

                                // The stored aggregate code is set as SelectedValue, and the
                                // metric text, font size, image and title follow from the row.
                                MetricBaqAggCombo.SelectedValue = dataRow.MetricAggregate;
                                MetricPrefixTextEditor.Text = dataRow.MetricTextPrefix;
                                MetricSuffixTextEditor.Text = dataRow.MetricTextSuffix;
                                MetricFontSizeEditor.Value = dataRow.MetricTextFontSize;
                                MetricBaqImgTextEditor.Text = dataRow.MetricImage;
                                MetricTitleTextEditor.Text = dataRow.IsTitleNull() ? "" : dataRow.Title;
                            }
                            catch
                            {
                                // don't select any of the links above
                            }
                        }

                        MetricRadio.IsChecked = true;
                        selPanel = MetricPanel;
                        break;
            }
            
            // Slides the current panel off to the left and brings the type's first panel in with a
            // zero duration, so the edit opens directly on it.
            if (selPanel != null && activePanel != selPanel)
            {
                UIHelper.ChangeMargin(activePanel, 0, new Thickness(-700, 0, 0, 0));
                UIHelper.ChangeMargin(selPanel, 0, new Thickness(0, 0, 0, 0));
                activePanel = selPanel;
            }
            // Treated as expandable when default and max differ in either direction. For example,
            // 1x1 default with 2x1 max gives true, and 2x2 with 2x2 gives false.
            IsExpandable.IsChecked = ((dataRow.DefaultHeight != dataRow.MaxHeight) || (dataRow.DefaultWidth != dataRow.MaxWidth));

            // Stored heights above Tile.MAX_TILE_HEIGHT are clamped in the row itself before
            // display, since the max height list built by refillMaxSizes stops at that value.
            if(dataRow.DefaultHeight > Tile.MAX_TILE_HEIGHT) { dataRow.DefaultHeight = Tile.MAX_TILE_HEIGHT; };
            if(dataRow.MaxHeight > Tile.MAX_TILE_HEIGHT) { dataRow.MaxHeight = Tile.MAX_TILE_HEIGHT; };

            // Sizes go into the combos as text, and getSizeComboValue parses the text back when
            // saving.
            MinHeightCombo.Text = dataRow.DefaultHeight.ToString();
            MinWidthCombo.Text = dataRow.DefaultWidth.ToString();
            MaxHeightCombo.Text = dataRow.MaxHeight.ToString();
            MaxWidthCombo.Text = dataRow.MaxWidth.ToString();

            setColor(dataRow.IsColorNull() ? "FaveColor1" : dataRow.Color);

            // activePanelChanged runs once the dialog is open, to focus the first input of the
            // panel chosen above.
            dialog.Open();
            activePanelChanged();

            // isLoading is cleared before refillMaxSizes, which returns at once while it is true,
            // so the max lists are rebuilt here with the loaded values selected.
            isLoading = false;
            refillMaxSizes();
        }

        /// <summary>
        /// Acts only while the company selector is shown. GetCompanyPlantData turns the company and
        /// plant ids into the item the combo holds.
        /// </summary>
        private void selectCompanyPlantInCombo(XamComboEditor companyCombo, string companyID, string plantID)
        {
            if (CompanySel.Visibility == Visibility.Visible)
            {
                companyCombo.SelectedItem = BaseApp.SessionMgr.MenuDataManager.GetCompanyPlantData(companyID, plantID);
            }
        }

        /// <summary>
        /// An empty column name is ignored. Otherwise the column is looked up by exact name in
        /// _baqColumns, which must already be built, and no match leaves the combo as it was.
        /// </summary>
        private void selectBAQColumnContextInCombo(XamComboEditor baqColumnCombo, string column)
        {
            if (string.IsNullOrEmpty(column))
                return;
            var dataItem = _baqColumns.Where(r => r.Column == column).SingleOrDefault();
            if (dataItem != null)
            {
                baqColumnCombo.SelectedItem = dataItem;
            }
        }

        /// <summary>
        /// Ids unknown to MenuDataManager are skipped. Otherwise the first combo item whose
        /// Menu.MenuID matches exactly is selected.
        /// </summary>
        private void selectFormInCombo(XamComboEditor formCombo, string menuId)
        {
            if (string.IsNullOrEmpty(menuId)
                || BaseApp.SessionMgr.MenuDataManager.GetByMenuID(menuId) == null)
                return;
            foreach (ComboEditorItem item in formCombo.Items)
            {
                if (((Menu)item.Data).MenuID == menuId)
                {
                    item.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Used by validate to bring a failing field into view. Panels are walked in wizard order:
        /// those before the one holding elem go left (-700), that one is shown, made active and
        /// focused, and all later ones go right (+700). Example: a field in BaqPanel2 sends
        /// GroupPanel through BaqPanel left, and SizePanel and MetricPanel right.
        /// </summary>
        private void setFocusToControl(FrameworkElement elem)
        {
            bool moveLeft = false;
            foreach (var grid in new List<Grid> { GroupPanel, TypePanel, LinkPanel, LinkPanel2, FavoritesPanel, BaqPanel, BaqPanel2, SizePanel, MetricPanel })
            {
                if (moveLeft)
                {
                    UIHelper.ChangeMargin(grid, 0, new Thickness(700, 0, 0, 0));
                }
                else if (UIHelper.Contains(grid, elem))
                {
                    UIHelper.ChangeMargin(grid, 0, new Thickness(0, 0, 0, 0));
                    activePanel = grid;
                    elem.Focus();
                    moveLeft = true;
                }
                else
                {
                    UIHelper.ChangeMargin(grid, 0, new Thickness(-700, 0, 0, 0));
                }
            }

            refreshButtons();
        }

        /// <summary>
        /// Returns every control to its new-tile state. The wizard goes back to GroupPanel, the
        /// first color is picked, the group radios are rebuilt, Link, Form and default display are
        /// checked, the BAQ, discovery and metric fields are cleared, and the sizes are set for the
        /// checked type.
        /// </summary>
        private void resetAll(int? defaultTileGroup)
        {
            ViewModel.IsEditMode = false;

            // The panels are repositioned only when the wizard isn't already on GroupPanel. The
            // other panels are parked 700 to the right, ready to slide in from that side.
            if (activePanel != GroupPanel)
            {
                UIHelper.ChangeMargin(GroupPanel, 0, new Thickness(0, 0, 0, 0));
                UIHelper.ChangeMargin(LinkPanel, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(LinkPanel2, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(TypePanel, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(FavoritesPanel, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(SizePanel, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(BaqPanel, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(BaqPanel2, 0, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(SizePanel, 0, new Thickness(700, 0, 0, 0));
                activePanel = GroupPanel;
            }

            setColor("FaveColor1");

            ImageBackward.Visibility = Visibility.Visible;
            ImageForward.Visibility = Visibility.Visible;
            // The wizard starts on GroupPanel, so Back is disabled and Forward enabled.
            ImageBackward.Enabled = false;
            ImageForward.Enabled = true;
            ImageSave.Margin = new Thickness(0, 0, 40, 0);
            
            // populate radio group with existing groups, only add radios and sets checked values once
            if (isNewFormTile && homeWeb != null)
            {
                homeWeb.RequestGroups(refreshTileGroups);
            }
            else
            {
                var groupsList = new Dictionary<int, string>();
                // An empty filter with a sort string returns every group row ordered by Sequence.
                var rows = adapter.HomePageData.HomeTileGroup.Select("", "Sequence ASC");
                for (int i = 0; i <= rows.Length - 1; i++)
                {
                    var row = (Ice.BO.HomePageDataSet.HomeTileGroupRow)rows[i];
                    groupsList.Add(row.GroupID, row.Title);
                    if (row.IsFaveDefault)
                    {
                        // If several groups are flagged, the last one in Sequence order becomes
                        // the favorites group.
                        favoritesGroup = row.GroupID;
                    }
                }
                refreshTileGroups(groupsList, defaultTileGroup);
            }

            // Checked after the groups are built. Checking a group radio runs GroupChecked, which
            // may already have set the type radios.
            LinkRadio.IsChecked = true;
            BaqRadio.Visibility = Visibility.Visible;
            BaqRadioTextBlock.Visibility = Visibility.Visible;
            MetricRadio.Visibility = Visibility.Visible;
            MetricRadioTextBlock.Visibility = Visibility.Visible;
            FavoritesRadio.Visibility = Visibility.Visible;
            FavoritesRadioTextBlock.Visibility = Visibility.Visible;
            GeneralRadio.Visibility = Visibility.Visible;
            GeneralRadioTextBlock.Visibility = Visibility.Visible;
            FavoritesFolderTitle.Text = "";
            FormLinkRadio.IsChecked = true;
            DfltLinkDisplayRadio.IsChecked = true;
            UrlLinkPath.Text = "http://";
            FileLinkPath.Text = "";
            FormLinkCombo.SelectedItem = null;
            LinkTitleTextBox.Text = "";
            UrlLinkDisplayPath.Text = "http://";
            UrlLinkDisplayHasRefresh.IsChecked = false;
            UrlLinkDisplayRefresh.Value = 1;
            ImageForLink.Source = null;
            ImageForLink.Visibility = Visibility.Collapsed;
            ImageForLinkPlaceholder.Visibility = Visibility.Visible;
            BaqIdTextEditor.Text = "";
            BaqColumnTextBlock.Visibility = Visibility.Collapsed;
            // The column check boxes are removed. baqIdChanged or OpenForEdit rebuilds them once a
            // BAQ id is loaded.
            BaqColumnStack.Children.Clear();
            NoActionBaqRadio.IsChecked = true;
            NoActionBaqLineRadio.IsChecked = true;
            UrlBaqPath.Text = "http://";
            FileBaqPath.Text = "";
            FormBaqCombo.SelectedItem = null;
            UrlBaqLinePath.Text = "http://";
            FileBaqLinePath.Text = "";
            FormBaqLineCombo.SelectedItem = null;
            FormBaqContextCombo.SelectedItem = null;
            BaqHasRefresh.IsChecked = false;
            BaqRefresh.Value = 1;

            GenlRecentsRadio.IsChecked = true;
            GeneralStack.IsEnabled = true;

            // Runs after the type radios are reset, because the size defaults depend on which type
            // radio is checked.
            setDefaultSizeForType();

            // discovery
            DiscoveryViewCombo.SelectedItem = null;
            DiscoveryViewTitleTextBox.Text = "";
            AlwaysCardView.IsChecked = false;
            AnimateCardView.IsChecked = true;
            // The create button appears only when Init found the DiscoveryViewCreate claim for
            // this opening.
            NewDiscoveryViewButton.Visibility = canCreateDiscoveryView ? Visibility.Visible : Visibility.Collapsed;

            MetricBaqIdTextEditor.Text = "";
            NoActionBaqRadio.IsChecked = true;
            NoActionBaqLineRadio.IsChecked = true;
            MetricBaqHasRefresh.IsChecked = false;
            MetricBaqRefresh.Value = 1;
            MetricFontSizeEditor.Value = 24;
            MetricPrefixTextEditor.Text = "";
            MetricSuffixTextEditor.Text = "";
            // Index 0 selects the first aggregate, and -1 clears any metric column choice.
            MetricBaqAggCombo.SelectedIndex = 0;
            MetricBaqColumnCombo.SelectedIndex = -1;
        }

        /// <summary>
        /// Replaces the group radios with one per group and then appends a create-new-group radio.
        /// The radio equal to defaultTileGroup is checked; with no default, the first radio is
        /// checked. A group titled Favorites, in any case, is unchecked and disabled for users who
        /// can't maintain favorite programs.
        /// </summary>
        private void refreshTileGroups(Dictionary<int, string> groupsList, int? defaultTileGroup)
        {
            GroupRadioSet.Children.Clear();

            bool done = false;
            foreach (var g in groupsList)
            {
                RadioButton grpRadio = new RadioButton();
                grpRadio.Tag = g.Key;
                // A group with an empty title is shown with the shared no-title text.
                grpRadio.Content = (g.Value == "") ? Strings.App_Common_NoTitle : g.Value;
                // The handler is attached before IsChecked is set, so each check below already
                // runs GroupChecked and updates selectedGroupID and the type radios.
                grpRadio.Checked += GroupChecked;

                if (g.Key == defaultTileGroup)
                {
                    grpRadio.IsChecked = true;
                }

                // With no default group, only the first radio in list order is checked.
                if (defaultTileGroup == null)
                {
                    if (!done)
                    {
                        grpRadio.IsChecked = true;
                        done = true;
                    }
                }

                // This runs after the checks above, so a Favorites group is left unchecked and
                // disabled even when it was the default or the first group.
                if (!BaseApp.SessionMgr.CanMaintainFavPrograms && g.Value.Equals("Favorites", StringComparison.OrdinalIgnoreCase))
                {
                    grpRadio.IsChecked = false;
                    grpRadio.IsEnabled = false;
                }

                GroupRadioSet.Children.Add(grpRadio);
            }

            // Tag -1 matches selectedGroupID's create-new-group value. Its handlers show and hide
            // the new group title box.
            RadioButton newGroup = new RadioButton();
            newGroup.Tag = -1;
            newGroup.Content = Strings.App_NewTile_CreateNewTileGroup;
            newGroup.Checked += NewGroupRadio_Checked;
            newGroup.Unchecked += NewGroupRadio_Unchecked;
            GroupRadioSet.Children.Add(newGroup);

            NewGroupTitleTextBox.Text = "";
            // The title box is cleared and hidden until the new-group radio is checked.
            VisualStateManager.GoToState(this, "HideNewGroupVisualState", false);

            // When no permitted group ended up checked, the first enabled radio is checked so
            // selectedGroupID refers to a group the user may use.
            if (!GroupRadioSet.Children.OfType<RadioButton>().Any(r => r.IsChecked == true))
            {
                var firstAllowed = GroupRadioSet.Children.OfType<RadioButton>().FirstOrDefault(r => r.IsEnabled);
                if (firstAllowed != null)
                {
                    firstAllowed.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Sets size defaults for the checked type, then rebuilds the max lists. Favorites gets 1x1
        /// growing to 2 wide and MAX_TILE_HEIGHT tall. General recents gets 2x1 growing to 2x2, and
        /// discovery 2x1 growing to 3x3. Every other type gets a fixed 1x1 tile.
        /// </summary>
        private void setDefaultSizeForType()
        {
            MinWidthCombo.Text = "1";
            MinHeightCombo.Text = "1";

            if (FavoritesRadio.IsChecked.Value)
            {
                IsExpandable.IsChecked = true;
                MaxWidthCombo.Text = "2";
                MaxHeightCombo.Text = Tile.MAX_TILE_HEIGHT.ToString();
            }
            else if (GeneralRadio.IsChecked.Value && GenlRecentsRadio.IsChecked.Value)
            {
                IsExpandable.IsChecked = true;
                MinWidthCombo.Text = "2";
                MinHeightCombo.Text = "1";
                MaxWidthCombo.Text = "2";
                MaxHeightCombo.Text = "2";
            }
            else if (DataDiscoveryRadio.IsChecked.Value)
            {
                IsExpandable.IsChecked = true;
                MinWidthCombo.Text = "2";
                MinHeightCombo.Text = "1";
                MaxWidthCombo.Text = "3";
                MaxHeightCombo.Text = "3";
            }
            else
            {
                IsExpandable.IsChecked = false;
                MaxWidthCombo.Text = "1";
                MaxHeightCombo.Text = "1";
            }

            refillMaxSizes();
        }

        /// <summary>
        /// Moves keyboard focus to the first input of the panel just shown. The link panel hands
        /// this to initLinkPanel, which picks the field for the chosen link kind.
        /// </summary>
        private void activePanelChanged()
        {
            if (activePanel == FavoritesPanel)
            {
                FavoritesFolderTitle.Focus();
            }
            else if (activePanel == LinkPanel)
            {
                initLinkPanel();
            }
            else if (activePanel == BaqPanel)
            {
                BaqIdTextEditor.Focus();
            }
            else if (activePanel == MetricPanel)
            {
                MetricBaqIdTextEditor.Focus();
            }
        }

        /// <summary>
        /// Maps the checked type radio to that type's first panel, testing in a fixed order.
        /// Returns null when no type radio is checked, and forward navigation then stays where it
        /// is.
        /// </summary>
        private Grid getPanelForType()
        {
            Grid selPanel = null;
            if (LinkRadio.IsChecked.Value) selPanel = LinkPanel;
            else if (FavoritesRadio.IsChecked.Value) selPanel = FavoritesPanel;
            else if (BaqRadio.IsChecked.Value) selPanel = BaqPanel;
            else if (GeneralRadio.IsChecked.Value) selPanel = GeneralPanel;
            else if (DataDiscoveryRadio.IsChecked.Value) selPanel = DataDiscoveryPanel;
            else if (MetricRadio.IsChecked.Value) selPanel = MetricPanel;
            return selPanel;
        }

        /// <summary>
        /// Back is off on GroupPanel. Forward is off on SizePanel and on LinkPanel2 of the web
        /// form-link flow, where Save is the last step. On other panels, edit mode also turns Back
        /// off, except on LinkPanel2 and BaqPanel2.
        /// </summary>
        private void refreshButtons()
        {
            if (activePanel == GroupPanel)
            {
                ImageBackward.Enabled = false;
                ImageForward.Enabled = true;
            }
            else if (activePanel == SizePanel)
            {
                ImageBackward.Enabled = true;
                ImageForward.Enabled = false;
            }
            else if (homeWeb != null && isNewFormTile && activePanel == LinkPanel2)
            {
                ImageBackward.Enabled = true;
                ImageForward.Enabled = false;
            }
            else
            {
                if (ViewModel.IsEditMode && activePanel != LinkPanel2 && activePanel != BaqPanel2)
                {
                    ImageBackward.Enabled = false;
                }
                else
                {
                    ImageBackward.Enabled = true;
                }
                ImageForward.Enabled = true;
            }
        }

        /// <summary>
        /// Finds the previous panel and slides the current one out to the right over a 0.3
        /// duration. From SizePanel it returns to the type's second panel, LinkPanel2 or BaqPanel2,
        /// when the type has one. BaqPanel2 returns to BaqPanel or MetricPanel by type. Panels
        /// without a listed predecessor, such as FavoritesPanel, return to TypePanel.
        /// </summary>
        private void ImageBackward_ButtonClick(object sender, InputEventArgs e)
        {
            Grid panelToActivate = null;

            if (activePanel == TypePanel)
            {
                panelToActivate = GroupPanel;
            }
            else if (activePanel == SizePanel)
            {
                panelToActivate = getPanelForType();
                if (panelToActivate == LinkPanel)
                    panelToActivate = LinkPanel2;
                if (panelToActivate == BaqPanel)
                    panelToActivate = BaqPanel2;
            }
            else if (activePanel == LinkPanel2)
            {
                panelToActivate = LinkPanel;
            }
            else if (activePanel == BaqPanel2)
            {
                if (BaqRadio.IsChecked.Value)
                {
                    panelToActivate = BaqPanel;
                }
                else if (MetricRadio.IsChecked.Value)
                {
                    panelToActivate = MetricPanel;
                }
            }
            else if (isNewFormTile && activePanel == LinkPanel && homeWeb != null)
            {
                panelToActivate = GroupPanel;
            }
            else
            {
                panelToActivate = TypePanel;
            }

            if (panelToActivate != null)
            {
                UIHelper.ChangeMargin(activePanel, 0.3, new Thickness(700, 0, 0, 0));
                UIHelper.ChangeMargin(panelToActivate, 0.3, new Thickness(0, 0, 0, 0));
                activePanel = panelToActivate;
                refreshButtons();
            }

            activePanelChanged();
        }

        /// <summary>
        /// Mirror of Back: the current panel slides out to the left. Link and BAQ types pass
        /// through a second panel, and metric tiles reuse BaqPanel2 for their tile action.
        /// Favorites, general and discovery panels, as well as both second panels, go straight to
        /// SizePanel.
        /// </summary>
        private void ImageForward_ButtonClick(object sender, InputEventArgs e)
        {
            Grid panelToActivate = null;

            if (activePanel == GroupPanel)
            {
                // The web form-link flow has only one type, so it skips TypePanel.
                if (isNewFormTile && homeWeb != null)
                    panelToActivate = LinkPanel;
                else
                    panelToActivate = TypePanel;
            }
            else if (activePanel == TypePanel)
            {
                panelToActivate = getPanelForType();
            }
            else if (activePanel == LinkPanel)
            {
                panelToActivate = LinkPanel2;
            }
            else if (activePanel == BaqPanel)
            {
                panelToActivate = BaqPanel2;
            }
            else if (activePanel == MetricPanel)
            {
                panelToActivate = BaqPanel2;
            }
            else
            {
                panelToActivate = SizePanel;
            }

            if (panelToActivate != null)
            {
                UIHelper.ChangeMargin(activePanel, 0.3, new Thickness(-700, 0, 0, 0));
                UIHelper.ChangeMargin(panelToActivate, 0.3, new Thickness(0, 0, 0, 0));
                activePanel = panelToActivate;
                refreshButtons();
            }

            activePanelChanged();
        }

        /// <summary>
        /// Records the picked group. Picking the favorites default group preselects the favorites
        /// type, and any other group preselects link.
        /// </summary>
        private void GroupChecked(object sender, RoutedEventArgs e)
        {
            selectedGroupID = (int)((RadioButton)sender).Tag;
            FavoritesRadio.IsChecked = (selectedGroupID == favoritesGroup);
            LinkRadio.IsChecked = !FavoritesRadio.IsChecked;
        }

        private void TypeChecked(object sender, RoutedEventArgs e)
        {
            setDefaultSizeForType();
        }

        private void GenlRadio_Checked(object sender, RoutedEventArgs e)
        {
            setDefaultSizeForType();
        }

        private void GeneralChecked(object sender, RoutedEventArgs e)
        {
            RadioButton grpRadio = (RadioButton)sender;
            generalFormType = grpRadio.Tag.ToString();
        }

        /// <summary>
        /// Shows the title box for the new group and focuses it. CreateNewTile reads the title when
        /// selectedGroupID is still -1.
        /// </summary>
        private void NewGroupRadio_Checked(object sender, RoutedEventArgs e)
        {
            selectedGroupID = -1; // indicates to create new group
            VisualStateManager.GoToState(this, "ShowNewGroupVisualState", true);
            NewGroupTitleTextBox.Focus();
        }

        private void NewGroupRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "HideNewGroupVisualState", true);
        }

        /// <summary>
        /// If the BAQ context combo still has focus, its text matching runs first, so typed text
        /// becomes a selected item before validate reads SelectedItem.
        /// </summary>
        private void ImageSave_ButtonClick(object sender, InputEventArgs e)
        {
            if (_hasBAQcolumnComboFocus)
            {
                BAQColumnCombo_OnLostFocus(FormBaqContextCombo, null);
            }
            save();
        }

        /// <summary>
        /// Checks only the fields of the checked type. On the first problem it shows a message,
        /// slides to the failing control and returns false. Problems travel as NewTileException
        /// carrying an error kind, the control to focus and a name for the message. Only that
        /// exception type is caught here.
        /// </summary>
        private bool validate()
        {
            try
            {
                if (FavoritesRadio.IsChecked.Value)
                {
                    if (FavoritesFolderTitle.Text.Trim() == string.Empty)
                    {
                        throw new NewTileException("empty", FavoritesFolderTitle, "your favorites tile title");
                    }
                }

                // Favorites is checked on its own. After it, discovery, link, BAQ and metric form
                // one else-if chain, so at most one of those blocks runs.
                if (DataDiscoveryRadio.IsChecked.Value)
                {
                    if (DiscoveryViewCombo.SelectedItem == null)
                    {
                        throw new NewTileException("empty", DiscoveryViewCombo, "your Discovery View");
                    }
                }
                else if (LinkRadio.IsChecked.Value)
                {
                    // validate url or file path
                    if (UrlLinkRadio.IsChecked.Value)
                    {
                        if (UrlLinkPath.Text.Trim() == string.Empty)
                        {
                            throw new NewTileException("empty", UrlLinkPath, "your URL link");
                        }
                    }
                    else if (FormLinkRadio.IsChecked.Value)
                    {
                        string menuid = getSelectedMenuId(FormLinkCombo);
                        if (menuid == null)
                        {
                            throw new NewTileException("empty", FormLinkCombo, "your form link");
                        }
                        if (CompanySel.Visibility == Visibility.Visible)
                        {
                            var compPlantData = (CompanyPlantData)CompanyCombo.SelectedItem;
                            // Only a company other than the current one is checked. A cached
                            // session for that company and plant is fetched, and when one is
                            // found, MenuHelper.UserCanAccessMenu must allow the chosen menu in
                            // it.
                            if (compPlantData != null && compPlantData.Company != null && compPlantData.Company.CompanyID != BaseApp.SessionMgr.CurrentCompanyID)
                            {
                                // Check if menuid exists on other session company
                                string otherCompanyID = compPlantData.Company.CompanyID;
                                string otherPlant = compPlantData.Plant != null ? compPlantData.Plant.Plant : "";
                                Ice.Core.Session otherSession = BaseApp.SessionMgr.GetCachedSession(BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer, otherCompanyID, otherPlant, true);

                                if (otherSession != null && !MenuHelper.UserCanAccessMenu(otherSession, menuid))
                                    // This company is not valid for the selected menu
                                    throw new NewTileException("invalidCompany", CompanyCombo, compPlantData.Company.Name);
                            }
                        }
                    }
                    else if (FileLinkRadio.IsChecked.Value)
                    {
                        if (FileLinkPath.Text.Trim() == string.Empty)
                        {
                            throw new NewTileException("empty", FileLinkPath, "your file path");
                        }
                    }

                    // validate display type
                    if (ImageLinkDisplayRadio.IsChecked.Value)
                    {
                        if (ImageForLink.Source == null)
                        {
                            throw new NewTileException("empty", ImageForLink, "your display image");
                        }
                    }
                    else if (UrlLinkDisplayRadio.IsChecked.Value)
                    {
                        if (UrlLinkDisplayPath.Text.Trim() == string.Empty)
                        {
                            throw new NewTileException("empty", UrlLinkDisplayPath, "your URL display link");
                        }
                    }
                }
                else if (BaqRadio.IsChecked.Value)
                {
                    // A null or blank id gives the empty-BAQ message. With an id but no column box
                    // checked, the noBaqColumns message is given instead.
                    if (BaqIdTextEditor.Value == null || BaqIdTextEditor.Value.ToString().Trim() == string.Empty)
                    {
                        throw new NewTileException("empty", BaqIdTextEditor, "BAQ");
                    }
                    else if (getBaqColumnList().Trim() == string.Empty)
                    {
                        throw new NewTileException("noBaqColumns", BaqIdTextEditor, "");
                    }
                    else
                    {
                        if (FormBaqRadio.IsChecked.Value)
                        {
                            string menuid = getSelectedMenuId(FormBaqCombo);
                            if (menuid == null)
                            {
                                throw new NewTileException("empty", FormBaqCombo, "your BAQ form link");
                            }
                        }
                        else if (UrlBaqRadio.IsChecked.Value)
                        {
                            if (UrlBaqPath.Text.Trim() == string.Empty)
                            {
                                throw new NewTileException("empty", UrlBaqPath, "your BAQ link");
                            }
                        }
                        else if (FileBaqRadio.IsChecked.Value)
                        {
                            if (FileBaqPath.Text.Trim() == string.Empty)
                            {
                                throw new NewTileException("empty", FileBaqPath, "your BAQ file path");
                            }
                            // A non-empty file path must also exist on disk, or the
                            // invalidProgramOrDocument message is shown.
                            validateProgramOrDocument(FileBaqPath);
                        }

                        if (FormBaqLineRadio.IsChecked.Value)
                        {
                            string menuid = getSelectedMenuId(FormBaqLineCombo);
                            if (menuid == null)
                            {
                                throw new NewTileException("empty", FormBaqLineCombo, "your BAQ line form link");
                            }
                            string column = getSelectedBAQColumn(FormBaqContextCombo);
                            if (column == null)
                            {
                                throw new NewTileException("empty", FormBaqContextCombo, "your BAQ Column");
                            }
                        }
                        else if (UrlBaqLineRadio.IsChecked.Value)
                        {
                            if (UrlBaqLinePath.Text.Trim() == string.Empty)
                            {
                                throw new NewTileException("empty", UrlBaqLinePath, "your BAQ line link");
                            }
                        }
                        else if (FileBaqLineRadio.IsChecked.Value)
                        {
                            if (FileBaqLinePath.Text.Trim() == string.Empty)
                            {
                                throw new NewTileException("empty", FileBaqLinePath, "your BAQ line file path");
                            }
                            validateProgramOrDocument(FileBaqLinePath);
                        }
                    }
                }
                else if (MetricRadio.IsChecked.Value)
                {
                    if (MetricBaqIdTextEditor.Value == null || MetricBaqIdTextEditor.Value.ToString().Trim() == string.Empty)
                    {
                        throw new NewTileException("empty", MetricBaqIdTextEditor, "BAQ");
                    }
                    else if (string.IsNullOrEmpty(((BAQColumnData)MetricBaqColumnCombo.SelectedItem)?.Column))
                    {
                        throw new NewTileException("empty", MetricBaqColumnCombo, "metric BAQ column");
                    }
                }

                return true;
            }
            catch (NewTileException exc)
            {
                // Maps the error kind to its message. For a kind with no case no message is shown,
                // but focus still moves to the field.
                switch (exc.TypeOfError)
                {
                    case "empty":
                        LormevexMessageBox.Show("Please enter a value for " + exc.FieldName + ".");
                        break;
                    case "invalidUrl":
                        LormevexMessageBox.Show("Please enter a valid URL for " + exc.FieldName + ".");
                        break;
                    case "noBaqColumns":
                        LormevexMessageBox.Show("Please select at least one BAQ column.");
                        break;
                    case "invalidProgramOrDocument":
                        LormevexMessageBox.Show("Please select a valid Program or Document.");
                        break;
                    case "invalidCompany":
                        LormevexMessageBox.Show("This menu is not valid for the selected Company '" + exc.FieldName + "'. Please select a different Company.");
                        break;
                }

                this.setFocusToControl(exc.Field);
                return false;
            }
        }

        /// <summary>
        /// The trimmed text has to name an existing file for File.Exists. A relative path is
        /// resolved against the process working directory.
        /// </summary>
        private void validateProgramOrDocument(TextBox textBox)
        {
            if (!File.Exists(textBox.Text.Trim()))
                throw new NewTileException("invalidProgramOrDocument", textBox, "");
        }

        // Our custom exception class used for handling various new tile validation problems.
        private class NewTileException : Exception
        {
            /// <summary>
            /// TypeOfError picks the message in validate's catch. FieldName is inserted into the
            /// message text, and Field is the control given focus.
            /// </summary>
            public string TypeOfError;
            public string FieldName;
            public FrameworkElement Field;

            public NewTileException(string typeOfError, FrameworkElement field, string fieldName)
            {
                TypeOfError = typeOfError;
                FieldName = fieldName;
                Field = field;
            }
        }

        /// <summary>
        /// Validates first, then reads the sizes from the combos and creates or edits the tile.
        /// Unparsable size text counts as 1.
        /// </summary>
        private void save()
        {
            // validate
            if (!validate())
            {
                return;
            }

            // TileSize takes width (across) first, then height (down). Min width 2 and min height
            // 1 gives 2 across by 1 down.
            TileSize defaultSize = new TileSize(
                getSizeComboValue(MinWidthCombo),
                getSizeComboValue(MinHeightCombo));
            TileSize maxSize;
            if (IsExpandable.IsChecked.Value)
            {
                maxSize = new TileSize(
                    getSizeComboValue(MaxWidthCombo),
                    getSizeComboValue(MaxHeightCombo));
            }
            else
            {
                // A tile that can't expand gets a max size equal to its default size, so the max
                // combos are ignored.
                maxSize = new TileSize(defaultSize.UnitsAcross, defaultSize.UnitsDown);
            }

            if (tileID == null)
            {
                CreateNewTile(defaultSize, maxSize);
            }
            else
            {
                EditTile(defaultSize, maxSize);
            }

            // Only the desktop path calls UpdateHomePageData on the adapter. Closing then runs
            // NewTileDialog_DialogClosed.
            if (homeWeb == null)
                adapter.UpdateHomePageData();
            dialog.Close();
        }

        /// <summary>
        /// Web form-link save. Collects the group, a new group title (only when selectedGroupID is
        /// -1), color, title, menu, company and plant, and image, and passes them to the web home
        /// page in one call.
        /// </summary>
        private void createNewFormLinkForHome()
        {
            int groupId = selectedGroupID;
            string newGroupTitle = selectedGroupID == -1 ? NewGroupTitleTextBox.Text.Trim() : "";
            string tileColor = currentColor;
            string title = LinkTitleTextBox.Text.Trim();
            string formMenuId = getSelectedMenuId(FormLinkCombo);
            string appserverUrl = "";
            string companyId = "";
            string plant = "";
            Guid imageRowId = currentLinkImageRowId;
            // companyId and plant come from the selected pair only while the selector is shown.
            // appserverUrl stays empty unless the company is on a different app server from the
            // current session.
            if (CompanySel.Visibility == Visibility.Visible && CompanyCombo.SelectedItem != null)
            {
                CompanyPlantData compPlantData = (CompanyPlantData)CompanyCombo.SelectedItem;
                if (compPlantData.Company != null)
                {
                    companyId = compPlantData.Company.CompanyID;
                    plant = compPlantData.Plant != null ? compPlantData.Plant.Plant : "";
                    if (!string.IsNullOrEmpty(compPlantData.Company.AppserverUrl) && compPlantData.Company.AppserverUrl != BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer)
                        appserverUrl = compPlantData.Company.AppserverUrl;
                }
            }

            homeWeb.AddFormLinkTile(groupId, newGroupTitle, tileColor, title, formMenuId, appserverUrl, companyId, plant, imageRowId);
        }

        // create new
        private void CreateNewTile(TileSize defaultSize, TileSize maxSize)
        {
            // Web form-link saves go to createNewFormLinkForHome and stop. Otherwise the target
            // group is found, or created first when selectedGroupID is -1. One tile row is then
            // added for the checked type and handed to the desktop home page.
            if (isNewFormTile && homeWeb != null)
            {
                createNewFormLinkForHome();
                return;
            }
            // if group is new, add new group
            Ice.BO.HomePageDataSet.HomeTileGroupRow groupRow = null;
            Ice.BO.HomePageDataSet.HomeTileRow tileRow = null;

            // The new group's id replaces -1 in selectedGroupID, so the tile row added below lands
            // in that group.
            if (selectedGroupID == -1)
            {
                groupRow = adapter.AddTileGroup(NewGroupTitleTextBox.Text.Trim());
                selectedGroupID = groupRow.GroupID;
            }
            else
            {
                // if group exists, find it
                groupRow = adapter.HomePageData.HomeTileGroup.FindByGroupID(selectedGroupID);
            }

            // add tile
            if (FavoritesRadio.IsChecked.Value)
            {
                string title = FavoritesFolderTitle.Text.Trim();
                // A favorites tile first creates a favorites folder with the title. The returned
                // sequence links the tile to that folder, and EditTile later renames the folder
                // through FavoriteFolderSeq.
                int seq = BaseApp.SessionMgr.MenuDataManager.AddFavoriteFolder(title);
                tileRow = adapter.AddFavoritesTile(selectedGroupID, title, currentColor, defaultSize, maxSize, seq);
            }
            else if (LinkRadio.IsChecked.Value)
            {
                string linkType = "";
                string linkPath = "";
                string linkCompanyId = "";
                string linkPlantId = "";
                string appserverUrl = "";

                if (UrlLinkRadio.IsChecked.Value)
                {
                    linkType = "U";
                    linkPath = UrlLinkPath.Text;
                }
                else if (FormLinkRadio.IsChecked.Value)
                {
                    linkType = "F";
                    linkPath = getSelectedMenuId(FormLinkCombo);
                    // Company, plant and app server are filled only from a selected pair while the
                    // selector is shown. The app server is kept only when it differs from the
                    // current session's.
                    if (CompanySel.Visibility == Visibility.Visible && CompanyCombo.SelectedItem != null)
                    {
                        CompanyPlantData compPlantData = (CompanyPlantData)CompanyCombo.SelectedItem;
                        if (compPlantData.Company != null)
                        {
                            linkCompanyId = compPlantData.Company.CompanyID;
                            linkPlantId = compPlantData.Plant != null ? compPlantData.Plant.Plant : "";
                            if (!string.IsNullOrEmpty(compPlantData.Company.AppserverUrl) && compPlantData.Company.AppserverUrl != BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer)
                                appserverUrl = compPlantData.Company.AppserverUrl;
                        }
                    }
                }
                else if (FileLinkRadio.IsChecked.Value)
                {
                    linkType = "P";
                    linkPath = FileLinkPath.Text;
                }

                string displayType = "";
                string displayPath = "";
                Guid displayRowID = Guid.Empty;
                // -1 means no refresh. Only a checked refresh box with a positive value replaces
                // it.
                double displayRefresh = -1;

                if (ImageLinkDisplayRadio.IsChecked.Value)
                {
                    displayType = "I";
                    displayRowID = currentLinkImageRowId;
                }
                else if (UrlLinkDisplayRadio.IsChecked.Value)
                {
                    displayType = "U";
                    displayPath = UrlLinkDisplayPath.Text;
                    if (UrlLinkDisplayHasRefresh.IsChecked.Value && UrlLinkDisplayRefresh.Value != null && (double)UrlLinkDisplayRefresh.Value > 0)
                    {
                        displayRefresh = (double)UrlLinkDisplayRefresh.Value;
                    }
                }
                else
                {
                    displayType = "D";
                }

                tileRow = adapter.AddLinkTile(selectedGroupID, currentColor, defaultSize, maxSize,
                    LinkTitleTextBox.Text, linkPath, linkType, displayType, displayPath, displayRowID, displayRefresh, linkCompanyId, appserverUrl, linkPlantId
                    );
            }
            else if (GeneralRadio.IsChecked.Value)
            {
                // recents is used when no other general radio is checked.
                string generalType = "recents";
                if (GenlMenuRadio.IsChecked.Value)
                    generalType = "menu";
                else if (GenlSettingsRadio.IsChecked.Value)
                    generalType = "settings";
                else if (GenlHelpRadio.IsChecked.Value)
                    generalType = "help";

                tileRow = adapter.AddGeneralTile(selectedGroupID, currentColor, defaultSize, maxSize, generalType);
            }
            else if (BaqRadio.IsChecked.Value)
            {
                // With no action radio checked, the tile action stays N with a null path.
                string linkType = "N";
                string linkPath = null;
                if (FormBaqRadio.IsChecked.Value)
                {
                    linkType = "F";
                    linkPath = getSelectedMenuId(FormBaqCombo);
                }
                else if (UrlBaqRadio.IsChecked.Value)
                {
                    linkType = "U";
                    linkPath = UrlBaqPath.Text;
                }
                else if (FileBaqRadio.IsChecked.Value)
                {
                    linkType = "P";
                    linkPath = FileBaqPath.Text;
                }

                string lineLinkType = "N";
                string lineLinkPath = null;
                // The context column is stored only for a form line action.
                string baqContextColumn = null;
                if (FormBaqLineRadio.IsChecked.Value)
                {
                    lineLinkType = "F";
                    lineLinkPath = getSelectedMenuId(FormBaqLineCombo);
                    baqContextColumn = getSelectedBAQColumn(FormBaqContextCombo);
                }
                else if (UrlBaqLineRadio.IsChecked.Value)
                {
                    lineLinkType = "U";
                    lineLinkPath = UrlBaqLinePath.Text;
                }
                else if (FileBaqLineRadio.IsChecked.Value)
                {
                    lineLinkType = "P";
                    lineLinkPath = FileBaqLinePath.Text;
                }

                double refreshInterval = -1;
                if (BaqHasRefresh.IsChecked.Value && BaqRefresh.Value != null && (double)BaqRefresh.Value > 0)
                {
                    refreshInterval = (double)BaqRefresh.Value;
                }


                // getBaqColumnList joins the checked column names with ~. For example, columns A
                // and C checked gives "A~C".
                tileRow = adapter.AddBaqTile(selectedGroupID, currentColor, defaultSize, maxSize,
                    BaqIdTextEditor.Text.Trim(), linkType, linkPath, lineLinkType, lineLinkPath, getBaqColumnList(), refreshInterval, baqContextColumn
                    );

            }
            else if (MetricRadio.IsChecked.Value)
            {
                // Metric tiles read the same tile action radios as BAQ tiles.
                string linkType = "N";
                string linkPath = null;
                if (FormBaqRadio.IsChecked.Value)
                {
                    linkType = "F";
                    linkPath = getSelectedMenuId(FormBaqCombo);
                }
                else if (UrlBaqRadio.IsChecked.Value)
                {
                    linkType = "U";
                    linkPath = UrlBaqPath.Text;
                }
                else if (FileBaqRadio.IsChecked.Value)
                {
                    linkType = "P";
                    linkPath = FileBaqPath.Text;
                }

                string title = MetricTitleTextEditor.Text;
                double refreshInterval = -1;
                if (MetricBaqHasRefresh.IsChecked.Value && MetricBaqRefresh.Value != null && (double)MetricBaqRefresh.Value > 0)
                {
                    refreshInterval = (double)MetricBaqRefresh.Value;
                }
                // The column and aggregate become empty strings when no matching item is selected.
                // The aggregate code is the selected element's Tag.
                string baqColumnList = MetricBaqColumnCombo.SelectedItem is BAQColumnData ? ((BAQColumnData)MetricBaqColumnCombo.SelectedItem).Column : "";
                string metricAggregate = MetricBaqAggCombo.SelectedItem is FrameworkElement ? ((FrameworkElement)MetricBaqAggCombo.SelectedItem).Tag.ToString() : "";
                string metricTextPrefix = MetricPrefixTextEditor.Text;
                string metricTextSuffix = MetricSuffixTextEditor.Text;
                double metricTextFontSize = (double)MetricFontSizeEditor.Value;
                string metricImage = MetricBaqImgTextEditor.Text;
                tileRow = adapter.AddMetricTile(selectedGroupID, currentColor, defaultSize, maxSize,
                    MetricBaqIdTextEditor.Text.Trim(), linkType, linkPath, baqColumnList, refreshInterval, title, metricAggregate, metricTextPrefix, metricTextSuffix, metricTextFontSize, metricImage
                    );
            }

            // tileRow stays null when no type block matched, and nothing is added to the home
            // page.
            if (tileRow != null)
            {
                home.AddTile(groupRow, tileRow);
            }
        }

        /// <summary>
        /// Writes the controls back into the stored row according to its existing type, which is
        /// never changed. General tiles have no case, so only their size and color change. Sizes
        /// and color are written for every type, AcceptChanges marks the DataSet changes as
        /// accepted, and the tile redraws from the row.
        /// </summary>
        private void EditTile(TileSize defaultSize, TileSize maxSize)
        {
            var dataRow = adapter.HomePageData.HomeTile.FindByGroupIDTileID(groupID.Value, tileID.Value);

            switch (dataRow.Type)
            {
                case "V":
                    // A favorites tile renames its linked favorites folder as well as its own
                    // title.
                    BaseApp.SessionMgr.MenuDataManager.ChangeFavoriteFolderTitle(dataRow.FavoriteFolderSeq, FavoritesFolderTitle.Text.ToString());
                    dataRow.Title = FavoritesFolderTitle.Text;
                    break;
                case "K":
                    if (UrlLinkRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "U";
                        dataRow.Path = UrlLinkPath.Text;
                    }
                    else if (FormLinkRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "F";
                        dataRow.Path = getSelectedMenuId(FormLinkCombo);
                        // Company, app server and plant are overwritten together: from the
                        // selected pair while the selector is shown, otherwise all cleared to
                        // empty strings. The app server is compared ignoring case here.
                        if (CompanySel.Visibility == Visibility.Visible && CompanyCombo.SelectedItem != null)
                        {
                            CompanyPlantData selPair = (CompanyPlantData)CompanyCombo.SelectedItem;
                            string Company = "";
                            string Plant = "";
                            string Appserver = "";
                            if (selPair.Company != null)
                            {
                                Company = selPair.Company.CompanyID;
                                if (!string.IsNullOrEmpty(selPair.Company.AppserverUrl) && !selPair.Company.AppserverUrl.Equals(BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer, StringComparison.InvariantCultureIgnoreCase))
                                    Appserver = selPair.Company.AppserverUrl;
                                if (selPair.Plant != null)
                                    Plant = selPair.Plant.Plant;
                            }
                            dataRow.Company = Company;
                            dataRow.Appserver = Appserver;
                            dataRow.Plant = Plant;
                        }
                        else
                        {
                            dataRow.Company = "";
                            dataRow.Appserver = "";
                            dataRow.Plant = "";
                        }
                    }
                    else if (FileLinkRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "P";
                        dataRow.Path = FileLinkPath.Text;
                    }
                    // Only an image display keeps an image row id. Choosing URL or default display
                    // sets ImageRowID back to Guid.Empty.
                    if (ImageLinkDisplayRadio.IsChecked.Value)
                    {
                        dataRow.DisplayType = "I";
                        dataRow.ImageRowID = currentLinkImageRowId;
                    }
                    else if (UrlLinkDisplayRadio.IsChecked.Value)
                    {
                        dataRow.DisplayType = "U";
                        dataRow.DisplayPath = UrlLinkDisplayPath.Text;
                        if (UrlLinkDisplayHasRefresh.IsChecked.Value && UrlLinkDisplayRefresh.Value != null && (double)UrlLinkDisplayRefresh.Value > 0)
                        {
                            dataRow.RefreshInterval = Convert.ToDecimal(UrlLinkDisplayRefresh.Value);
                        }
                        else
                        {
                            dataRow.RefreshInterval = -1;
                        }
                        dataRow.ImageRowID = Guid.Empty;
                    }
                    else
                    {
                        // DEFAULT
                        dataRow.DisplayType = "D";
                        dataRow.DisplayPath = "";
                        dataRow.ImageRowID = Guid.Empty;
                    }
                    dataRow.Title = LinkTitleTextBox.Text;
                    break;
                case "B":
                    dataRow.BaqId = BaqIdTextEditor.Text.Trim();
                    dataRow.BaqColumnList = getBaqColumnList();
                    if (FormBaqRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "F";
                        dataRow.Path = getSelectedMenuId(FormBaqCombo);
                    }
                    else if (UrlBaqRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "U";
                        dataRow.Path = UrlBaqPath.Text;
                    }
                    else if (FileBaqRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "P";
                        dataRow.Path = FileBaqPath.Text;
                    }
                    else
                    {
                        dataRow.LinkType = "N";
                        dataRow.Path = "";
                    }

                    if (FormBaqLineRadio.IsChecked.Value)
                    {
                        dataRow.LineLinkType = "F";
                        dataRow.LinePath = getSelectedMenuId(FormBaqLineCombo);
                        dataRow.BaqContextColumn = getSelectedBAQColumn(FormBaqContextCombo);
                    }
                    else if (UrlBaqLineRadio.IsChecked.Value)
                    {
                        dataRow.LineLinkType = "U";
                        dataRow.LinePath = UrlBaqLinePath.Text;
                    }
                    else if (FileBaqLineRadio.IsChecked.Value)
                    {
                        dataRow.LineLinkType = "P";
                        dataRow.LinePath = FileBaqLinePath.Text;
                    }
                    else
                    {
                        dataRow.LineLinkType = "N";
                        dataRow.LinePath = "";
                    }
                    if (BaqHasRefresh.IsChecked.Value && BaqRefresh.Value != null && (double)BaqRefresh.Value > 0)
                    {
                        dataRow.RefreshInterval = Convert.ToDecimal(BaqRefresh.Value);
                    }
                    else
                    {
                        dataRow.RefreshInterval = -1;
                    }
                    break;
                case "M":
                    dataRow.BaqId = MetricBaqIdTextEditor.Text.Trim();
                    // The column and aggregate are overwritten only when a valid item is selected;
                    // otherwise the stored values remain.
                    if (MetricBaqColumnCombo.SelectedItem is BAQColumnData)
                    {
                        dataRow.BaqColumnList = ((BAQColumnData)MetricBaqColumnCombo.SelectedItem).Column;
                    }
                    if (FormBaqRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "F";
                        dataRow.Path = getSelectedMenuId(FormBaqCombo);
                    }
                    else if (UrlBaqRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "U";
                        dataRow.Path = UrlBaqPath.Text;
                    }
                    else if (FileBaqRadio.IsChecked.Value)
                    {
                        dataRow.LinkType = "P";
                        dataRow.Path = FileBaqPath.Text;
                    }
                    else
                    {
                        dataRow.LinkType = "N";
                        dataRow.Path = "";
                    }
                    if (MetricBaqHasRefresh.IsChecked.Value && MetricBaqRefresh.Value != null && (double)MetricBaqRefresh.Value > 0)
                    {
                        dataRow.RefreshInterval = Convert.ToDecimal(MetricBaqRefresh.Value);
                    }
                    else
                    {
                        dataRow.RefreshInterval = -1;
                    }
                    if (MetricBaqAggCombo.SelectedItem is FrameworkElement)
                    {
                        dataRow.MetricAggregate = ((FrameworkElement)MetricBaqAggCombo.SelectedItem).Tag.ToString();
                    }
                    dataRow.MetricTextPrefix = MetricPrefixTextEditor.Text;
                    dataRow.MetricTextSuffix = MetricSuffixTextEditor.Text;
                    dataRow.MetricTextFontSize = Convert.ToDecimal(MetricFontSizeEditor.Value);
                    dataRow.MetricImage = MetricBaqImgTextEditor.Text;

                    dataRow.Title = MetricTitleTextEditor.Text;
                    break;
            }

            // Size and color are written for every type, whatever branch ran above.
            dataRow.DefaultHeight = defaultSize.UnitsDown;
            dataRow.DefaultWidth = defaultSize.UnitsAcross;
            dataRow.MaxHeight = maxSize.UnitsDown;
            dataRow.MaxWidth = maxSize.UnitsAcross;
            dataRow.Color = currentColor;

            adapter.HomePageData.AcceptChanges();
            activeTile.Redraw(dataRow);
        }

        /// <summary>
        /// Returns null when nothing is selected, and callers treat that as an empty choice. The
        /// items are Menu objects from the shared menu view.
        /// </summary>
        private string getSelectedMenuId(XamComboEditor combo)
        {
            if (combo.SelectedItem == null)
            {
                return null;
            }
            return ((Menu)combo.SelectedItem).MenuID;
        }

        /// <summary>
        /// Returns null when nothing is selected, otherwise the column name of the selected
        /// BAQColumnData.
        /// </summary>
        private string getSelectedBAQColumn(XamComboEditor combo)
        {
            if (combo.SelectedItem == null)
            {
                return null;
            }
            return ((BAQColumnData)combo.SelectedItem).Column;
        }

        /// <summary>
        /// Joins the Tag, the column name, of each checked box in BaqColumnStack with ~, in visual
        /// order. Boxes A and C checked with B unchecked give "A~C". None checked gives an empty
        /// string, which validate rejects. buildBaqColumnList splits the same format back.
        /// </summary>
        private string getBaqColumnList()
        {
            string txt = "";
            string delim = "";
            foreach (CheckBox chkBox in UIHelper.FindVisualChildren<CheckBox>(BaqColumnStack, true))
            {
                if (chkBox.IsChecked.Value)
                {
                    txt += delim + chkBox.Tag?.ToString();
                    delim = "~";
                }
            }
            return txt;
        }

        /* COLOR BUTTONS */
        private void NewTileDialog_Tap(object sender, InputEventArgs e)
        {
            // Taps land on an element inside a swatch's template. Its templated parent, the swatch
            // UserControl, is passed on as if it had been clicked.
            if (e.OriginalSource is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)e.OriginalSource;
                if (fe.TemplatedParent != null && fe.TemplatedParent is UserControl)
                {
                    colorClicked(fe.TemplatedParent, e);
                }
            }
        }

        private void Color_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            colorClicked(sender, e);
        }

        /// <summary>
        /// Maps swatch names Color1 to Color5 to FaveColor1 to FaveColor5. An unknown name keeps
        /// the current color, and setColor reapplies it. The input event is marked handled.
        /// </summary>
        private void colorClicked(object sender, InputEventArgs e)
        {
            if (sender is UserControl)
            {
                switch (((UserControl)sender).Name)
                {
                    case "Color1": currentColor = "FaveColor1"; break;
                    case "Color2": currentColor = "FaveColor2"; break;
                    case "Color3": currentColor = "FaveColor3"; break;
                    case "Color4": currentColor = "FaveColor4"; break;
                    case "Color5": currentColor = "FaveColor5"; break;
                }
                setColor(currentColor);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears every swatch border, then highlights the chosen swatch with the OffsetColor
        /// resource. An unknown color name highlights Color1 but is still stored as currentColor.
        /// For example, a row color "Other" stays "Other" on save.
        /// </summary>
        private void setColor(string color)
        {
            UserControl currColorControl = Color1;
            switch (color)
            {
                case "FaveColor1": currColorControl = Color1; break;
                case "FaveColor2": currColorControl = Color2; break;
                case "FaveColor3": currColorControl = Color3; break;
                case "FaveColor4": currColorControl = Color4; break;
                case "FaveColor5": currColorControl = Color5; break;
            }

            Color1.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Color2.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Color3.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Color4.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Color5.BorderBrush = new SolidColorBrush(Colors.Transparent);

            currColorControl.BorderBrush = (SolidColorBrush)this.FindResource("OffsetColor");

            currentColor = color;
        }

        /* XAM TEXT EDITORS */
        private void BaqIdTextEditor_EditModeStarted(object sender, Infragistics.Windows.Editors.Events.EditModeStartedEventArgs e)
        {
            // Records the id before editing, so the end handler can tell whether it changed. The
            // BAQ and metric id editors both use this handler.
            var editor = sender as XamTextEditor;
            if (editor == null) return;
            previousBaqId = editor.Text.Trim();
        }

        private void BaqIdTextEditor_EditModeEnded(object sender, Infragistics.Windows.Editors.Events.EditModeEndedEventArgs e)
        {
            var editor = sender as XamTextEditor;
            if (editor == null) return;
            string newBaqId = editor.Text.Trim();
            // The same handler serves both editors; any editor other than BaqIdTextEditor is
            // treated as the metric editor.
            if (editor == BaqIdTextEditor)
            {
                baqIdChanged(newBaqId);
            }
            else
            {
                MetricBaqIdChanged(newBaqId);
            }
        }

        /// <summary>
        /// Skips an unchanged id and clears the column boxes. For a non-empty id it then loads the
        /// query and rebuilds the boxes. A load failure is shown in an ExceptionBox and leaves no
        /// boxes. Clearing the id leaves the caption visibility as it was.
        /// </summary>
        private void baqIdChanged(string baqId)
        {
            if (baqId == previousBaqId)
            {
                return;
            }
            BaqColumnStack.Children.Clear();
            if (baqId != "")
            {
                try
                {
                    this.dynamicQueryAdapter.GetDashboardQuery(baqId);
                    buildBaqColumnList();

                    BaqColumnTextBlock.Visibility = Visibility.Visible;
                }
                catch (Exception exc)
                {
                    ExceptionBox.Show(exc, Strings.GetByIDException);
                }

            }
        }

        /// <summary>
        /// Reads the columns of the query most recently loaded into dynamicQueryAdapter, so
        /// GetDashboardQuery must run first. It adds one check box per column, checked when the
        /// name is in columnList split on ~, and skips SysRowID and RowMod. The same columns feed
        /// the line context combo.
        /// </summary>
        private void buildBaqColumnList(string columnList = null)
        {
            List<String> storedCols = new List<string>();
            _baqColumns = new ObservableCollection<BAQColumnData>();

            if (columnList != null && columnList != "")
            {
                String[] cols = columnList.Split('~');
                for (int i = 0; i <= cols.Length - 1; i++)
                {
                    storedCols.Add(cols[i]);
                }
            }
            var returnCols = this.dynamicQueryAdapter.GetReturnColumns();
            var captions = this.dynamicQueryAdapter.GetReturnColumnsAndCaptions();

            foreach (string col in returnCols)
            {
                if (col == "SysRowID" || col == "RowMod")
                {
                    continue;
                }

                CheckBox chkBox = new CheckBox();
                chkBox.Tag = col;
                // An empty caption falls back to the column name. A column X with caption "" is
                // shown as X.
                chkBox.Content = captions[col].ToString() != "" ? captions[col] : col;
                chkBox.IsChecked = storedCols.Contains(col);
                BaqColumnStack.Children.Add(chkBox);

                _baqColumns.Add(new BAQColumnData(col,
                    !string.IsNullOrEmpty(captions[col].ToString()) ? captions[col].ToString() : col));
            }
            // The view source is created once and reused. Pointing Source at the new collection
            // and refreshing updates whatever combo is bound to its View.
            if (_baqColumnView == null)
            {
                _baqColumnView = new CollectionViewSource();
            }

            _baqColumnView.Source = _baqColumns;
            _baqColumnView.View.Refresh();


            FormBaqContextCombo.ItemsSource = _baqColumnView.View;
            FormBaqContextCombo.DisplayMemberPath = "Caption";

        }

        /// <summary>
        /// Same column filtering as buildBaqColumnList, but it fills only _baqColumns for the
        /// metric column combo and creates no check boxes.
        /// </summary>
        private void buildMetricBaqColumnList()
        {
            _baqColumns = new ObservableCollection<BAQColumnData>();
            var returnCols = this.dynamicQueryAdapter.GetReturnColumns();
            var captions = this.dynamicQueryAdapter.GetReturnColumnsAndCaptions();

            foreach (string col in returnCols)
            {
                if (col == "SysRowID" || col == "RowMod")
                {
                    continue;
                }
                _baqColumns.Add(new BAQColumnData(col,
                    !string.IsNullOrEmpty(captions[col].ToString()) ? captions[col].ToString() : col));
            }
            if (_baqColumnView == null)
            {
                _baqColumnView = new CollectionViewSource();
            }

            _baqColumnView.Source = _baqColumns;
            _baqColumnView.View.Refresh();


            MetricBaqColumnCombo.ItemsSource = _baqColumnView.View;
            MetricBaqColumnCombo.DisplayMemberPath = "Caption";
        }
        private void BaqIdButton_ButtonClick(object sender, InputEventArgs e)
        {
            BaqSearch(BaqIdTextEditor, baqIdChanged);
        }

        private void MetricBaqIdButton_ButtonClick(object sender, InputEventArgs e)
        {
            BaqSearch(MetricBaqIdTextEditor, MetricBaqIdChanged);
        }

        /// <summary>
        /// Opens a single-select search limited to dashboard queries. If a row comes back, its
        /// QueryID is written into the given editor and changedAction loads that query's columns.
        /// Any exception while reading the result ends the method quietly.
        /// </summary>
        private void BaqSearch(XamTextEditor editor, Action<string> changedAction)
        {
            var opt = new SearchOptions(SearchMode.Normal);
            opt.DataSetMode = Ice.Lib.Searches.DataSetMode.RowSet;
            opt.SelectMode = Ice.Lib.Searches.SelectMode.Single;
            this.baqDesignAdapter.QueryToProcess = Ice.Adapters.BAQDesignerAdapter.BAQQueryType.Dashboard;//DashboardQuery only
            this.baqDesignAdapter.InvokeSearch(opt);
            if (this.baqDesignAdapter.BAQDesignerList.DynamicQueryDesignerList.Rows.Count > 0)
            {
                try
                {
                    var result = (string)this.baqDesignAdapter.BAQDesignerList.DynamicQueryDesignerList.Rows[0][COLUMN_QUERY_ID];
                    editor.Text = result;
                    changedAction(result);
                }
                catch (Exception) { return; }
            }
        }

        /// <summary>
        /// Uses the same previousBaqId as baqIdChanged. Clears the metric column items, loads the
        /// query, fills the column combo and reveals the metric settings. A load failure shows an
        /// ExceptionBox and leaves the settings hidden.
        /// </summary>
        private void MetricBaqIdChanged(string baqId)
        {
            if (baqId == previousBaqId)
            {
                return;
            }
            MetricBaqColumnCombo.Items.Clear();
            if (baqId != "")
            {
                try
                {
                    this.dynamicQueryAdapter.GetDashboardQuery(baqId);
                    buildMetricBaqColumnList();

                    MetricBaqColumnTextBlock.Visibility = Visibility.Visible;
                    MetricBaqColumnCombo.Visibility = Visibility.Visible;
                    MetricBaqAggStack.Visibility = Visibility.Visible;
                    MetricTextPropStack.Visibility = Visibility.Visible;
                    MetricBaqImgTextBlock.Visibility = Visibility.Visible;
                    MetricBaqImgStack.Visibility = Visibility.Visible;
                    MetricTileTitleStack.Visibility = Visibility.Visible;

                }
                catch (Exception exc)
                {
                    ExceptionBox.Show(exc, Strings.GetByIDException);
                }
            }
        }

        /// <summary>
        /// Stores only the picked file's path as text, through GetImagePath.
        /// </summary>
        private void MetricBaqImgButton_ButtonClick(object sender, InputEventArgs e)
        {
            GetImagePath(MetricBaqImgTextEditor);
        }

        /* Size combo boxes */
        private void refillMaxSizes(SelectionChangedEventArgs e = null)
        {
            if (isLoading) { return; } // editing existing tile will fire during selection

            // When called from a selection change, e lets getSizeComboValue read the newly picked
            // item rather than the combo's Text.
            var curMinWidth = getSizeComboValue(MinWidthCombo, e);
            var curMinHeight = getSizeComboValue(MinHeightCombo, e);
            var curMaxWidth = getSizeComboValue(MaxWidthCombo, e);
            var curMaxHeight = getSizeComboValue(MaxHeightCombo, e);

            // The max size is kept unless it is below the minimum. For example, min width 2 and
            // max width 1 gives a width list of 2 to 5 with 2 selected.
            var maxWidthSelected = curMaxWidth < curMinWidth ? curMinWidth : curMaxWidth;
            var maxHeightSelected = curMaxHeight < curMinHeight ? curMinHeight : curMaxHeight;

            RefillSizeComboBox(MaxWidthCombo, maxWidthSelected, curMinWidth);
            RefillSizeComboBox(MaxHeightCombo, maxHeightSelected, curMinHeight, Tile.MAX_TILE_HEIGHT);
        }

        /// <summary>
        /// Fills the list from minimumSize to maximumSize inclusive, tags each item with its
        /// number, and selects the one equal to selectedSize. If minimumSize exceeds maximumSize
        /// the list ends up empty.
        /// </summary>
        private static void RefillSizeComboBox(ComboBox comboBox, int selectedSize, int minimumSize, int maximumSize = 5)
        {
            comboBox.Items.Clear();
            for (int i = minimumSize; i <= maximumSize; i++)
            {
                var cbi = new ComboBoxItem
                {
                    Content = i.ToString(),
                    IsSelected = (i == selectedSize),
                    Tag = i
                };
                comboBox.Items.Add(cbi);
            }
        }

        /// <summary>
        /// Reads Text for calls made in code and for events raised by another combo. When this
        /// combo raised the event, it reads the first added item's content instead. Empty text
        /// counts as 1, and any parse or cast failure also returns 1.
        /// </summary>
        private int getSizeComboValue(ComboBox combo, SelectionChangedEventArgs e = null)
        {
            try
            {
                string sizeValue;
                if (e == null || e.OriginalSource != combo)
                {
                    // not trigger by user selection
                    sizeValue = combo.Text;
                }
                else
                {
                    sizeValue = ((ComboBoxItem)e.AddedItems[0]).Content.ToString();
                }

                // An empty value is read as "1"; "3" gives 3.
                return Convert.ToInt32(string.IsNullOrEmpty(sizeValue) ? "1" : sizeValue);
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Turning expansion on or off rebuilds the max lists from the current minimums.
        /// </summary>
        private void IsExpandable_Checked(object sender, RoutedEventArgs e)
        {
            refillMaxSizes();
        }

        private void MinSizeChanged(object sender, SelectionChangedEventArgs e)
        {
            refillMaxSizes(e);
        }

        /// <summary>
        /// Focuses the input for the chosen link kind, but only while LinkPanel is the active
        /// panel.
        /// </summary>
        private void initLinkPanel()
        {
            if (UrlLinkRadio.IsChecked.Value)
            {
                if (activePanel == LinkPanel)
                {
                    UrlLinkPath.Focus();
                }
            }
            else if (FormLinkRadio.IsChecked.Value)
            {
                if (activePanel == LinkPanel)
                {
                    FormLinkCombo.Focus();
                }
            }
            else if (FileLinkRadio.IsChecked.Value)
            {
                if (activePanel == LinkPanel)
                {
                    FileLinkPath.Focus();
                }
            }
        }
        /// <summary>
        /// Seeds the file dialog with the file name and folder from the current text; empty text
        /// leaves the folder empty. Only an OK result writes the chosen path back into the box.
        /// </summary>
        private void browseForFile(TextBox textBox)
        {
            using (dialogs.OpenFileDialog dialog = new dialogs.OpenFileDialog())
            {
                string path = textBox.Text.Trim();
                dialog.FileName = Path.GetFileName(path);
                dialog.InitialDirectory = path.Length > 0 ? Path.GetDirectoryName(path) : string.Empty;
                if (dialog.ShowDialog() == dialogs.DialogResult.OK)
                {
                    textBox.Text = dialog.FileName;
                }
            }
        }

        private void FileLinkPath_ButtonClick(object sender, InputEventArgs e)
        {
            browseForFile(FileLinkPath);
        }

        private void FileBaqPath_ButtonClick(object sender, InputEventArgs e)
        {
            browseForFile(FileBaqPath);
        }

        private void FileBaqLinePath_ButtonClick(object sender, InputEventArgs e)
        {
            browseForFile(FileBaqLinePath);
        }

        /// <summary>
        /// Outside loading, picking a form copies its description into the title. The company
        /// selector is hidden when the menu belongs to a company other than the current one, and
        /// shown when there is more than one company; otherwise it is left as it was. Clearing the
        /// form clears the title.
        /// </summary>
        private void FormLinkCombo_SelectionChanged(object sender, EventArgs e)
        {
            if (isLoading)
                return;
            if (FormLinkCombo.SelectedItem != null)
            {
                Menu menu = ((Menu)FormLinkCombo.SelectedItem);
                LinkTitleTextBox.Text = menu.MenuDesc;
                string compId = menu.MenuRow.Company;
                if (!string.IsNullOrEmpty(compId) && compId != BaseApp.SessionMgr.CurrentCompanyID)
                    CompanySel.Visibility = Visibility.Collapsed;
                else if (BaseApp.SessionMgr.MenuDataManager.Companies.Count > 1)
                    CompanySel.Visibility = Visibility.Visible;
            }
            else
            {
                LinkTitleTextBox.Text = "";
            }
        }

        /// <summary>
        /// Slides the last panel out to the left unless it was GroupPanel, and restores the desktop
        /// home page's browser tiles that Init hid.
        /// </summary>
        private void NewTileDialog_DialogClosed(object sender, EventArgs e)
        {
            if (activePanel != GroupPanel)
            {
                UIHelper.ChangeMargin(activePanel, 0.3, new Thickness(-700, 0, 0, 0));
            }
            if (home != null)
            {
                home.ShowBrowserTiles();
            }
        }

        /// <summary>
        /// When the link itself is a URL, choosing URL display copies the link URL into the display
        /// URL.
        /// </summary>
        private void UrlLinkDisplayRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (UrlLinkRadio.IsChecked.Value)
            {
                UrlLinkDisplayPath.Text = UrlLinkPath.Text;
            }
        }

        /// <summary>
        /// With exactly one company and plant pair the selector stays hidden. Otherwise it is shown
        /// and set to the item GetCompanyPlantData returns for empty ids.
        /// </summary>
        private void FormLinkRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.Count == 1)
            {
                CompanySel.Visibility = Visibility.Collapsed;
            }
            else
            {
                CompanySel.Visibility = Visibility.Visible;
                selectCompanyPlantInCombo(CompanyCombo, "", "");
            }
        }

        /// <summary>
        /// The company selector belongs to form links only, so leaving the Form kind hides it.
        /// </summary>
        private void FormLinkRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            CompanySel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Lets ImageSave_ButtonClick know that the lost-focus matching has not run yet.
        /// </summary>
        private void BAQColumnCombo_OnGotFocus(object sender, RoutedEventArgs e)
        {
            _hasBAQcolumnComboFocus = true;
        }

        /// <summary>
        /// When text was typed but nothing is selected, selects the first item whose Caption equals
        /// that text, ignoring case. The focus flag is cleared first, so the save handler won't run
        /// this again.
        /// </summary>
        private void BAQColumnCombo_OnLostFocus(object sender, RoutedEventArgs e)
        {
            _hasBAQcolumnComboFocus = false;
            XamComboEditor comboEditor = sender as XamComboEditor;

            if (comboEditor != null && comboEditor.SelectedIndex >= 0)
                return;

            // The typed text is read from the combo's non-public TextEditor instance property by
            // reflection. If that property is missing or isn't a TextBox, the method returns
            // without selecting.
            PropertyInfo propInfo = comboEditor?.GetType().GetProperty("TextEditor", System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);
            if (propInfo == null)
                return;

            TextBox textBox = propInfo.GetValue(sender, null) as TextBox;
            if (textBox == null || string.IsNullOrEmpty(textBox.Text))
                return;

            foreach (var item in comboEditor.Items)
            {
                var itemData = ((BAQColumnData)item.Data).Caption;
                if (textBox.Text.Equals(itemData, StringComparison.OrdinalIgnoreCase))
                {
                    item.IsSelected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Same text-to-item matching as the BAQ column combo, comparing the typed text against
        /// each Menu's MenuDesc, ignoring case.
        /// </summary>
        private void FormLinkCombo_OnLostFocus(object sender, RoutedEventArgs e)
        {
            XamComboEditor comboEditor = sender as XamComboEditor;

            if (comboEditor != null && comboEditor.SelectedIndex >= 0)
                return;

            PropertyInfo propInfo = comboEditor?.GetType().GetProperty("TextEditor", System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);
            if (propInfo == null)
                return;

            TextBox textBox = propInfo.GetValue(sender, null) as TextBox;
            if (textBox == null || string.IsNullOrEmpty(textBox.Text))
                return;

            foreach (var item in comboEditor.Items)
            {
                var itemData = ((Menu)item.Data).MenuDesc;
                if (textBox.Text.Equals(itemData, StringComparison.OrdinalIgnoreCase))
                {
                    item.IsSelected = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Makes the base URL end with one slash, for example "x" becomes "x/". Any tab keyed by
        /// datadiscovery and the list route is closed, then the new-view page is loaded. The shell
        /// later reports the created id through DiscoveryViewIdChanged.
        /// </summary>
        private void NewDiscoveryViewButton_ButtonClick(object sender, InputEventArgs e)
        {
            string baseUrl = BaseApp.SessionMgr.CurrentEddUrl.EndsWith("/")? BaseApp.SessionMgr.CurrentEddUrl: BaseApp.SessionMgr.CurrentEddUrl + "/";

            // clean existing menu tabs with key
            shellApp.CurrentBar.Remove($"{"datadiscovery"}~{baseUrl}{EDD_LIST_VIEW}", true);
            //open edd page
            shellApp.Load("datadiscovery", baseUrl + EDD_NEW_VIEW, true);
        }

        /// <summary>
        /// Same slash handling as the new-view button, but it closes the new-view tab and loads the
        /// embedded list page.
        /// </summary>
        private void DiscoveryViewListButton_ButtonClick(object sender, InputEventArgs e)
        {
            string baseUrl = BaseApp.SessionMgr.CurrentEddUrl.EndsWith("/") ? BaseApp.SessionMgr.CurrentEddUrl : BaseApp.SessionMgr.CurrentEddUrl + "/";
            
            // clean existing menu tabs with key
            shellApp.CurrentBar.Remove($"{"datadiscovery"}~{baseUrl}{EDD_NEW_VIEW}", true);

            //open edd page
            shellApp.Load("datadiscovery", baseUrl + EDD_LIST_VIEW, true);
        }

        /// <summary>
        /// Runs only when the shell reports a non-empty new view id. It refetches the list, rebinds
        /// the combo to the refreshed static list, and selects the new view.
        /// </summary>
        private async void ShellApp_DiscoveryViewIdChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(shellApp.NewDiscoveryViewId))
            {
                // update the list of discovery views from EDD
                await requestDiscoveryViewsAsync();
                DiscoveryViewCombo.ItemsSource = DiscoveryViewList;
                selectViewInCombo(shellApp.NewDiscoveryViewId);
            } 
        }

        /// <summary>
        /// Returns when the id is empty, the list is null, or no view has that id. Otherwise it
        /// selects the first combo item with a matching id.
        /// </summary>
        private void selectViewInCombo(string viewId)
        {
            if (string.IsNullOrEmpty(viewId) || DiscoveryViewList == null || DiscoveryViewList.Where(v => v.id == viewId).SingleOrDefault() == null)
                return;
            foreach (ComboEditorItem item in DiscoveryViewCombo.Items)
            {
                if (((DiscoveryView)item.Data).id == viewId)
                {
                    item.IsSelected = true;
                    break;
                }
            }
        }


        /** Data Discovery **/
        private Task initDataDiscovery()
        {
            // Runs the four requests in sequence on a pool thread. Sysconfig goes first because
            // the others build their URLs from its restUri. Then the user, then that user's
            // claims, which need the user id, and finally the views.
            return Task.Run(async () =>
            {
                if (!string.IsNullOrEmpty(_dataDiscoveryUri))
                {
                    await requestSysconfigAsync();
                    await requestDiscoveryViewsUserAsync();
                    await requestDiscoveryViewsClaims();
                    await requestDiscoveryViewsAsync();
                }
            });
        }

        /// <summary>
        /// Returns null instead of a task when no discovery URI is set. Otherwise it GETs
        /// sysconfig.json under that URI, blocking on Result inside the pool task. It stores the
        /// result only on a success status and leaves _sysConfig unchanged otherwise.
        /// </summary>
        private static Task requestSysconfigAsync()
        {
            if (string.IsNullOrEmpty(_dataDiscoveryUri))
                return null;

            return Task.Run(() =>
            {
                using (var client = HttpClientFactory.CreateClient())
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The full URL is the base address and the request path is empty. A base "u"
                    // gives "u/sysconfig.json".
                    client.BaseAddress = new Uri(_dataDiscoveryUri + @"/sysconfig.json");
                    HttpResponseMessage response = client.GetAsync("").Result;
                    if (response.IsSuccessStatusCode)
                    {
                        _sysConfig = response.Content.ReadAsAsync<Sysconfig>().Result;
                    }
                }
            });
        }
        /// <summary>
        /// Returns null when no discovery URI is set. Otherwise it GETs the discoveryViews resource
        /// with the session token as a bearer token, and a success replaces the static list. Any
        /// exception, including one from a missing sysconfig, is written to the console and leaves
        /// the list as it was.
        /// </summary>
        private static Task requestDiscoveryViewsAsync()
        {
            if (string.IsNullOrEmpty(_dataDiscoveryUri))
                return null;

            return Task.Run(() =>
            {
                using (var client = HttpClientFactory.CreateClient())
                {
                    try
                    {
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", BaseApp.SessionMgr.CurrentToken);
                        // Path.Combine inserts a separator only when restUri doesn't already end
                        // with one.
                        client.BaseAddress = new Uri(Path.Combine(_sysConfig.eddAppConfig.restUri, "discoveryViews"));
                        HttpResponseMessage response = client.GetAsync("").Result;
                        if (response.IsSuccessStatusCode)
                        {
                            _discoveryViewList = response.Content.ReadAsAsync<ObservableCollection<DiscoveryView>>().Result;
                        }
                    }
                    catch (Exception ex)
                    { 
                        Console.WriteLine(ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Fetches the discovery account for the signed-in user's id. It does no URI check of its
        /// own; initDataDiscovery calls it only when a URI is set. Failures are written to the
        /// console and leave the user unset.
        /// </summary>
        private static Task requestDiscoveryViewsUserAsync()
        {
            return Task.Run(() =>
            {
                using (var client = HttpClientFactory.CreateClient())
                {
                    try
                    {
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", BaseApp.SessionMgr.CurrentToken);
                        client.BaseAddress = new Uri(Path.Combine(_sysConfig.eddAppConfig.restUri, "accounts/GetUserByName(" + BaseApp.SessionMgr.UserRow.UserID + ")"));
                        HttpResponseMessage response = client.GetAsync("").Result;
                        if (response.IsSuccessStatusCode)
                        {
                            _discoveryViewUser = response.Content.ReadAsAsync<DiscoveryViewUser>().Result;
                        }
                    }
                    catch (Exception ex)
                    { 
                        Console.WriteLine(ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Needs _discoveryViewUser from the previous request, because the user's id builds the URL
        /// and the returned claim strings are stored on that object. If the user request failed,
        /// the attempt ends in the catch and Claims stays unset.
        /// </summary>
        private static Task requestDiscoveryViewsClaims()
        {
            return Task.Run(() =>
            {
                using (var client = HttpClientFactory.CreateClient())
                {
                    try
                    {
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", BaseApp.SessionMgr.CurrentToken);
                        client.BaseAddress = new Uri(Path.Combine(_sysConfig.eddAppConfig.restUri, "accounts(" + _discoveryViewUser.id + ")/claims"));
                        HttpResponseMessage response = client.GetAsync("").Result;
                        if (response.IsSuccessStatusCode)
                        {
                            _discoveryViewUser.Claims = response.Content.ReadAsAsync<ObservableCollection<string>>().Result;
                        }
                    }
                    catch (Exception ex)
                    { 
                        Console.WriteLine(ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Refetches the view list each time the drop-down opens, then rebinds the combo to the
        /// static list once the fetch has finished.
        /// </summary>
        private async void DiscoveryViewCombo_DropDownOpening(object sender, CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(_dataDiscoveryUri))
            {
                // update the list of discovery views from EDD
                await requestDiscoveryViewsAsync();
                DiscoveryViewCombo.ItemsSource = DiscoveryViewList;
            }
        }

        /** Image processing **/
        private void ImageForLink_Click(object sender, InputEventArgs e)
        {
            // A cancelled or failed browse returns Guid.Empty with a null bitmap, which clears the
            // picture and the stored image id.
            BitmapSource bitmap = null;
            Guid rowID = BrowseForImage(null, ref bitmap);
            ImageForLink.Source = bitmap;
            SetImageDisplayStyle(ImageForLink, ImageForLinkPlaceholder);

            currentLinkImageRowId = rowID;
        }
        /// <summary>
        /// Null bytes clear the image without changing its visibility. Otherwise the bytes are
        /// turned into a bitmap and the display style is updated, and decode failures are only
        /// traced.
        /// </summary>
        private void InitImage(byte[] imageBlob, Image image, Image placeholderImage)
        {
            if (imageBlob == null)
            {
                image.Source = null;
                return;
            }
            try
            {
                image.Source = UIHelper.ConvertByteArrToBitmapSource(imageBlob);
                SetImageDisplayStyle(image, placeholderImage);
            }
            catch (Exception exc)
            {
                Ice.Lib.TraceProvider.TraceException(exc);
            }
        }

        /// <summary>
        /// With a source set, the image is shown and the placeholder hidden. With no source, the
        /// placeholder is shown.
        /// </summary>
        private void SetImageDisplayStyle(Image image, Image placeholderImage)
        {
            if (image.Source == null)
            {
                image.Visibility = Visibility.Collapsed;
                placeholderImage.Visibility = Visibility.Visible;
            }
            else
            {
                // Caps ImageForLink's width at 200. A source 350 wide is shown 200 wide, while one
                // 120 wide stays 120.
                ImageForLink.Width = image.Source.Width > 200 ? 200 : image.Source.Width;
                placeholderImage.Visibility = Visibility.Collapsed;
                image.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Lets the user pick a file, then CreateImage stores it for the current company and tenant
        /// and returns its row id, with the bitmap coming back through image. An empty path or a
        /// failure gives Guid.Empty, and a failure also shows an ExceptionBox naming the path.
        /// </summary>
        private Guid BrowseForImage(string currentPath, ref BitmapSource image)
        {
            Guid result = Guid.Empty;
            string path = ImageHelper.BrowseForImage(currentPath);
            if (string.IsNullOrEmpty(path)) return result;

            try
            {
                var sessionMgr = BaseApp.SessionMgr;
                result = sessionMgr.ImageHelper.CreateImage(path, sessionMgr.CurrentCompanyID, sessionMgr.CurrentTenantID, out image);
            }
            catch (Exception exc)
            {
                ExceptionBox.Show(exc, Strings.CannotLoadImageFromPath(path));
            }
            return result;
        }

        /// <summary>
        /// Unlike BrowseForImage, this stores no image and writes only the picked path into the
        /// text box. Cancelling keeps the old text.
        /// </summary>
        private void GetImagePath(TextBox tbImage)
        {
            string path = ImageHelper.BrowseForImage(tbImage.Text.Trim());
            if (!string.IsNullOrEmpty(path)) tbImage.Text = path;
        }
    }
}
