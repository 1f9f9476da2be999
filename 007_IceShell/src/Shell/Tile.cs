using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ice.BO;
using Ice.Lib.Framework;
using IceShell.Apps.Controls;
using IceShell.Apps.Controls.Touch;

namespace IceShell.Apps.Home
{
    /// <summary>
    /// A tile of the classic home page, drawn from its HomeTile row: a favourites folder (its
    /// programs as icons), a general tile (recently used programs, the menu, settings, help), a
    /// link (form, web page or file; shown as an icon, an image or the web page itself), a BAQ or
    /// metric tile, or a data discovery view. A click runs the tile's action; a hold or right
    /// click selects it so the app bar offers edit and delete.
    /// </summary>
    public class Tile : BaseTile, IClickableObject, IDraggableObject
    {
        /// <summary>
        /// Width and height of one tile unit, in pixels.
        /// </summary>
        public const int TILE_SIZE = 120;

        /// <summary>
        /// Gap between two tile units, in pixels.
        /// </summary>
        public const int TILE_SPACER = 8;

        /// <summary>
        /// Highest number of units a tile may be tall; follows the user's tile depth setting.
        /// </summary>
        public static int MAX_TILE_HEIGHT = 3;

        private readonly HomePageApp homePageApp;
        private HomePageDataSet.HomeTileRow tileRow;
        private readonly Grid layoutRoot = new Grid();
        private readonly Grid contentArea = new Grid();
        private readonly TextBlock titleText = new TextBlock();
        private readonly ImageButton expandButton = new ImageButton { Width = 11, Height = 11, Margin = new Thickness(0, 0, 6, 6), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
        private readonly GestureTrackerManager gestureMgr;
        private IconTileView favoritesView;
        private WebBrowser browser;
        private ScrollableList recentsList;

        public Tile(HomePageApp homePageApp, HomePageDataSet.HomeTileRow tileRow)
        {
            // Built in code, so without a XAML name scope: BaseTile registers its indicator by
            // name in this one, not in the group's.
            NameScope.SetNameScope(this, new NameScope());
            this.homePageApp = homePageApp;
            this.tileRow = tileRow;
            TileID = tileRow.TileID;

            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutRoot.SetResourceReference(Panel.BackgroundProperty, tileRow.IsColorNull() || string.IsNullOrEmpty(tileRow.Color) ? "FaveColor1" : tileRow.Color);
            Grid.SetRow(contentArea, 0);
            layoutRoot.Children.Add(contentArea);

            titleText.Margin = new Thickness(8, 2, 8, 6);
            titleText.Foreground = Brushes.White;
            titleText.TextTrimming = TextTrimming.CharacterEllipsis;
            titleText.Text = TileTitle;
            Grid.SetRow(titleText, 1);
            layoutRoot.Children.Add(titleText);
            Grid.SetRow(expandButton, 1);
            expandButton.ButtonClick += ExpandButton_Click;
            layoutRoot.Children.Add(expandButton);
            Content = layoutRoot;

            BuildContent();

            MouseLeftButtonUp += (s, e) => Click(e);
            MouseRightButtonUp += Tile_MouseRightButtonUp;
            gestureMgr = new GestureTrackerManager(this);
            gestureMgr.Tap += (gesture, e) => Click(e);
            gestureMgr.Hold += (gesture, e) => Activated = true;
            Loaded += (s, e) => BaseApp.SessionMgr.HistoryItemsChanged += SessionMgr_HistoryItemsChanged;
            Unloaded += (s, e) => BaseApp.SessionMgr.HistoryItemsChanged -= SessionMgr_HistoryItemsChanged;
        }

        /// <summary>
        /// The group the tile is placed in.
        /// </summary>
        public TileGroup Group { get; set; }

        public int TileID { get; }

        /// <summary>
        /// Size in units: the largest size while expanded, else the default size.
        /// </summary>
        public TileSize CurrentSize
        {
            get
            {
                return tileRow.ExpandedFlag
                    ? new TileSize(tileRow.MaxWidth, Math.Min(tileRow.MaxHeight, MAX_TILE_HEIGHT))
                    : new TileSize(tileRow.DefaultWidth, Math.Min(tileRow.DefaultHeight, MAX_TILE_HEIGHT));
            }
        }

        /// <summary>
        /// The favourites folder a favourites tile shows; null for other tiles.
        /// </summary>
        public int? FavoriteFolderSeq
        {
            get
            {
                if (tileRow.Type != TileType.Favorite || tileRow.IsFavoriteFolderSeqNull())
                {
                    return null;
                }

                return tileRow.FavoriteFolderSeq;
            }
        }

        public override bool Activated
        {
            get { return base.Activated; }
            set
            {
                base.Activated = value;
                if (value)
                {
                    Select(this);
                }
                else
                {
                    homePageApp.ActiveItem = null;
                    homePageApp.SetupContextItems();
                }
            }
        }

        private string TileTitle
        {
            get
            {
                if (tileRow.Type == TileType.Favorite && FavoriteFolderSeq.HasValue)
                {
                    FavoriteFolder folder = BaseApp.SessionMgr.MenuDataManager.GetFavoriteFolder(FavoriteFolderSeq.Value);
                    if (folder != null)
                    {
                        return folder.Description;
                    }
                }

                return tileRow.IsTitleNull() ? string.Empty : tileRow.Title;
            }
        }

        /// <summary>
        /// Draws the tile again from its (edited) row: colour, title and content.
        /// </summary>
        public void Redraw(HomePageDataSet.HomeTileRow row)
        {
            tileRow = row;
            layoutRoot.SetResourceReference(Panel.BackgroundProperty, tileRow.IsColorNull() || string.IsNullOrEmpty(tileRow.Color) ? "FaveColor1" : tileRow.Color);
            titleText.Text = TileTitle;
            contentArea.Children.Clear();
            favoritesView = null;
            browser = null;
            recentsList = null;
            BuildContent();
            Group?.Redraw();
        }

        /// <summary>
        /// Hides a web page shown in the tile (its window would lie over the shell's overlays).
        /// </summary>
        public void HideBrowser()
        {
            if (browser != null)
            {
                browser.Visibility = Visibility.Hidden;
            }
        }

        public void ShowBrowser()
        {
            if (browser != null)
            {
                browser.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Empties a favourites tile before it is filled again.
        /// </summary>
        public void ClearCurrentFavoriteTile()
        {
            contentArea.Children.Clear();
            favoritesView = null;
        }

        /// <summary>
        /// Fills a favourites tile with the programs of its folder.
        /// </summary>
        public void SetupFavoriteTile()
        {
            favoritesView = new IconTileView();
            contentArea.Children.Add(favoritesView);
            if (FavoriteFolderSeq.HasValue)
            {
                FavoriteFolder folder = BaseApp.SessionMgr.MenuDataManager.GetFavoriteFolder(FavoriteFolderSeq.Value);
                if (folder != null)
                {
                    foreach (Menu form in folder.FavoriteMenuItems)
                    {
                        AddFormToFavoriteTile(form);
                    }

                    titleText.Text = folder.Description;
                }
            }
        }

        /// <summary>
        /// Adds a program to a favourites tile; clicking its icon launches it.
        /// </summary>
        public void AddFormToFavoriteTile(Menu form)
        {
            if (favoritesView == null)
            {
                return;
            }

            IconTile icon = favoritesView.AddIcon(form);
            icon.IconTileClick += (s, e) =>
            {
                FavoriteDataSet.FavItemsRow favRow = form.FavItemRow;
                WinFormsManager.LaunchFavoriteApp(homePageApp, form.MenuRow, true, favRow?.CompanyID, null, favRow?.PlantID);
                e.Handled = true;
            };
            icon.MouseRightButtonUp += (s, e) => SelectIcon(icon, e);
            new GestureTrackerManager(icon).Hold += (gesture, e) => SelectIcon(icon, e);
        }

        /// <summary>
        /// Selects a program of a favourites tile, so the app bar offers to rename or remove it.
        /// </summary>
        private void SelectIcon(IconTile icon, InputEventArgs e)
        {
            icon.Activated = true;
            Select(icon);
            e.Handled = true;
        }

        /// <summary>
        /// Makes the item (this tile or one of its programs) the home page's one selected item,
        /// deactivating the one selected before, and offers its edit and delete in the app bar.
        /// </summary>
        private void Select(BaseTile item)
        {
            if (homePageApp.ActiveItem != null && homePageApp.ActiveItem != item)
            {
                homePageApp.ActiveItem.Activated = false;
            }

            homePageApp.ActiveItem = item;
            shellApp?.OpenAppBar();
            shellApp?.AppBar.SetContextButtons(ShellAppBarContextButtonBuilder.BuildTileAppContextItems(homePageApp));
        }

        /// <summary>
        /// Switches an expandable tile between its default and its largest size and stores that.
        /// </summary>
        private void ExpandButton_Click(object sender, InputEventArgs e)
        {
            homePageApp.Adapter.ChangeTileExpanded(Group.GroupID, TileID, !tileRow.ExpandedFlag);
            ShowExpandButton();
            Group.Redraw();
            e.Handled = true;
        }

        /// <summary>
        /// Runs the tile's action, unless the tile is selected (then the click clears it).
        /// </summary>
        public void Click(InputEventArgs e)
        {
            if (e != null && e.Handled)
            {
                return;
            }

            if (Activated)
            {
                Activated = false;
                return;
            }

            string path = tileRow.IsPathNull() ? string.Empty : tileRow.Path;
            switch (tileRow.Type)
            {
                case TileType.General:
                    if (path != "recents")
                    {
                        shellApp?.Load(path, null, true);
                    }

                    break;
                case TileType.DataDiscovery:
                    shellApp?.Load(DataDiscovery.DataDiscoveryApp.KEY, path, true);
                    break;
                case TileType.Favorite:
                    break;
                default:
                    RunLink(tileRow.IsLinkTypeNull() ? TileLinkType.NoAction : tileRow.LinkType, path);
                    break;
            }

            if (e != null)
            {
                e.Handled = true;
            }
        }

        public bool IsDraggable()
        {
            return true;
        }

        public bool HasInnerScroller()
        {
            return favoritesView != null;
        }

        public bool IsInnerScroller(ScrollViewer scroller)
        {
            return favoritesView != null && UIHelper.Contains(favoritesView, scroller);
        }

        /// <summary>
        /// Opens what a link points at: a form from the menu (in the tile's company and site), a
        /// web page in the shell's browser or a file with its program.
        /// </summary>
        private void RunLink(string linkType, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            switch (linkType)
            {
                case TileLinkType.Form:
                    MenuDataSet.MenuRow menuRow = MenuDSUtility.FindMenuID(BaseApp.SessionMgr.MenuDataManager.MenuData, path);
                    if (menuRow != null)
                    {
                        WinFormsManager.LaunchFavoriteApp(homePageApp, menuRow, true, tileRow.Company, tileRow.Appserver,
                            tileRow.IsPlantNull() ? null : tileRow.Plant);
                    }

                    break;
                case TileLinkType.Url:
                    shellApp?.Load(BrowserApp.KEY, path, true);
                    break;
                case TileLinkType.File:
                    try
                    {
                        Process.Start(path);
                    }
                    catch (Exception ex)
                    {
                        Ice.Lib.ExceptionBox.Show(ex);
                    }

                    break;
            }
        }

        /// <summary>
        /// Shows the expand button on an expandable tile (its largest size differs from its
        /// default), with the image of the switch it offers.
        /// </summary>
        private void ShowExpandButton()
        {
            expandButton.Visibility = tileRow.DefaultWidth != tileRow.MaxWidth || tileRow.DefaultHeight != tileRow.MaxHeight ? Visibility.Visible : Visibility.Collapsed;
            expandButton.Image = tileRow.ExpandedFlag ? "TileCollapse-11.png" : "TileExpand-11.png";
        }

        private void BuildContent()
        {
            ShowExpandButton();
            string path = tileRow.IsPathNull() ? string.Empty : tileRow.Path;
            switch (tileRow.Type)
            {
                case TileType.Favorite:
                    SetupFavoriteTile();
                    return;
                case TileType.General:
                    if (path == "recents")
                    {
                        var list = new ScrollableList(BaseApp.SessionMgr.HistoryItems, ListImageType.App, true, this, tileRow.IsColorNull() ? "FaveColor1" : tileRow.Color);
                        list.ItemClick += RecentItem_Click;
                        recentsList = list;
                        contentArea.Children.Add(list);
                        return;
                    }

                    AddIcon(path == "menu" ? WellKnownResourceNames.MetroApps464
                        : path == "settings" ? WellKnownResourceNames.MetroSettBig64
                        : WellKnownResourceNames.MetroHelp64);
                    return;
            }

            string displayType = tileRow.DisplayType;
            if (displayType == TileDisplayType.Url && !tileRow.IsDisplayPathNull() && !string.IsNullOrEmpty(tileRow.DisplayPath))
            {
                browser = new WebBrowser { IsHitTestVisible = false };
                try
                {
                    browser.Navigate(new Uri(tileRow.DisplayPath));
                }
                catch (Exception)
                {
                }

                contentArea.Children.Add(browser);
                return;
            }

            if (displayType == TileDisplayType.Image)
            {
                byte[] blob = null;
                if (!tileRow.IsImageBlobNull())
                {
                    blob = tileRow.ImageBlob;
                }
                else if (tileRow.ImageRowID != Guid.Empty)
                {
                    blob = BaseApp.SessionMgr.ImageHelper.ReadBytes(tileRow.ImageRowID);
                }

                BitmapSource image = UIHelper.ConvertByteArrToBitmapSource(blob);
                if (image != null)
                {
                    contentArea.Children.Add(new Image { Source = image, Stretch = Stretch.UniformToFill });
                    return;
                }
            }

            string linkType = tileRow.IsLinkTypeNull() ? TileLinkType.NoAction : tileRow.LinkType;
            AddIcon(linkType == TileLinkType.Url ? WellKnownResourceNames.MetroIE64
                : linkType == TileLinkType.File ? FileIcon(path)
                : WellKnownResourceNames.MetroEmpty64);
        }

        private static string FileIcon(string path)
        {
            string extension = System.IO.Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            if (extension == ".pdf")
            {
                return WellKnownResourceNames.MetroAdobeAcrobat64;
            }

            if (extension.StartsWith(".xls"))
            {
                return WellKnownResourceNames.MetroExcel64;
            }

            if (extension.StartsWith(".doc"))
            {
                return WellKnownResourceNames.MetroWord64;
            }

            return WellKnownResourceNames.MetroEmpty64;
        }

        private void AddIcon(string imageName)
        {
            var icon = new Image
            {
                Width = 64,
                Height = 64,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            try
            {
                icon.Source = new BitmapImage(new Uri(UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, imageName,
                    tileRow.IsColorNull() ? null : tileRow.Color, false)));
            }
            catch (Exception)
            {
            }

            contentArea.Children.Add(icon);
        }

        private void RecentItem_Click(string menuID)
        {
            MenuDataSet.MenuRow menuRow = MenuDSUtility.FindMenuID(BaseApp.SessionMgr.MenuDataManager.MenuData, menuID);
            if (menuRow != null)
            {
                WinFormsManager.LaunchWinFormHostApp(homePageApp, menuRow, true);
            }
        }

        /// <summary>
        /// A recently used tile shows the history as it changes.
        /// </summary>
        private void SessionMgr_HistoryItemsChanged(object sender, HistoryChangeEventArgs e)
        {
            recentsList?.BuildList(BaseApp.SessionMgr.HistoryItems);
        }

        private void Tile_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Activated = !Activated;
            e.Handled = true;
        }
    }
}
