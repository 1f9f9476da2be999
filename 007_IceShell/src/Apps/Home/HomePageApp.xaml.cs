/*
 * Hosts the home page: on first load it reads tile group and tile rows from the adapter's data
 * set, repairs tile sizes and favorites-folder tiles, builds a TileGroup control per visible group
 * and lays the groups out left to right on GroupsCanvas. The favorites folders from the session's
 * menu data drive an extra pass that deletes stale or duplicate folder tiles, adds tiles for
 * folders that have none and may offer to create a favorites group. App bar commands act on
 * ActiveItem, the selected group, tile or icon tile, and write changes through the adapter before
 * updating the visual tree. Client actions from the behavior provider that carry the home shell
 * source open apps or forms, and both subscriptions are removed in AppClosing.
 */
using Ice.BO;
using Ice.Lib;
using Ice.Lib.Framework;
using Ice.Lib.Framework.Bridge;
using Ice.Lib.Framework.Bridge.ClientBehavior;
using IceShell.Apps.Adapters;
using IceShell.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Windows.Controls;

namespace IceShell.Apps.Home
{
    public partial class HomePageApp : BaseApp
    {
        /// <summary>
        /// Key returned for this app; the OpenHome client action also reloads this page by it.
        /// </summary>
        public const string KEY = "home";
        /// <summary>
        /// Only client actions whose source equals this value are handled; actions from any other
        /// source are ignored.
        /// </summary>
        const string homeShellSource = "homeshell";
        /// <summary>
        /// Owns the home page data set; the group and tile changes below go through it and are
        /// saved with UpdateHomePageData.
        /// </summary>
        HomePageAdapter adapter = new HomePageAdapter();
        public AutoScroller AS;
        private IClientBehaviorProvider clientBehaviorProvider;

        /// <summary>
        /// Type codes of tiles that are shown, matched ignoring case by TileTypeIsSupported; rows
        /// of any other type are never turned into tiles.
        /// </summary>
        string[] supportedTileTypes = new string[] { "B", "V", "G", "K", "M", "A", "D", "F", "U" };

        /// <summary>
        /// Set at the end of the first Loaded handler; later Loaded events return early, so tiles
        /// are built once per instance unless Rebuild is called.
        /// </summary>
        bool loaded = false;
        /// <summary>
        /// Favorite folder sequences that already have a tile during the current load; a second
        /// tile for the same folder is deleted. Cleared at the start of each loadTiles.
        /// </summary>
        private HashSet<int> favFoldersAlreadyAdded = new HashSet<int>();
        /// <summary>
        /// Auto scrolling starts off and is only switched on during a drag; both provider events
        /// are unsubscribed again in AppClosing.
        /// </summary>
        public HomePageApp(bool initialize = true)
        {
            if (initialize)
                InitializeComponent();

            AS = new AutoScroller(GroupsScroller, AutoScroller.Mode.Off);
            clientBehaviorProvider = new ClientBehaviorProvider();
            clientBehaviorProvider.ClientActionRequired += ClientBehaviorProvider_ClientActionRequired;
            clientBehaviorProvider.GlobalClientActionRequired += ClientBehaviorProvider_GlobalClientActionRequired;
        }

        public HomePageAdapter Adapter { get { return adapter; } }

        /// <summary>
        /// The home page cannot be closed by the user.
        /// </summary>
        public override bool AllowUserClose
        {
            get
            {
                return false;
            }
        }

        public override string Title
        {
            get
            {
                return Strings.App_HomePage_Title;
            }
        }

        public override string Key
        {
            get
            {
                return KEY;
            }
        }
        public BaseTile ActiveItem { set; get; }

        #region Properties for the tile resize button
        //For the button that pops up called resizeButton
        bool isPanorama = false;
        /// <summary>
        /// Panorama mode animates the viewbox to the scroller's width, normal mode back to the
        /// canvas width; the button image shows the action the next click takes.
        /// </summary>
        public bool IsPanorama
        {
            get { return isPanorama; }
            set
            {
                isPanorama = value;
                if (value)
                {
                    ResizeButton.Image = "ResizeBigger-32.png";
                    resizeViewbox(GroupsScroller.ActualWidth);
                }
                else
                {
                    ResizeButton.Image = "ResizeSmaller-32.png";
                    resizeViewbox(GroupsCanvas.ActualWidth);
                }
            }
        }
        Storyboard resizeStoryboard;
        /// <summary>
        /// Guard that makes nested Redraw calls return while a redraw is running.
        /// </summary>
        private bool _isRedrawing = false;
        /// <summary>
        /// Animates GroupsViewbox.Width from its current actual width to newSize over 0.25 s; a new
        /// storyboard is created on each call and storyboardCompleted sets the final width.
        /// </summary>
        private void resizeViewbox(double newSize)
        {
            resizeStoryboard = new Storyboard();
            DoubleAnimation viewboxAnime = new DoubleAnimation();

            viewboxAnime.From = GroupsViewbox.ActualWidth;
            viewboxAnime.To = newSize;
            viewboxAnime.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            resizeStoryboard.Children.Add(viewboxAnime);

            // Configure the animation to target the property.
            Storyboard.SetTarget(viewboxAnime, GroupsViewbox);
            // Add property to storyboard
            Storyboard.SetTargetProperty(viewboxAnime, new PropertyPath(FrameworkElement.WidthProperty));

            // Configure the storyboard to stop at end of the frame..
            resizeStoryboard.FillBehavior = FillBehavior.Stop;
            // FillBehavior.Stop drops the animated value when the storyboard ends, so the width
            // would return to its base value; the completion handler writes the final width as a
            // real value.
            resizeStoryboard.Completed += storyboardCompleted;
            resizeStoryboard.Begin(this, true); // 'true' is the controller
        }

        /// <summary>
        /// Panorama pins the width to the scroller; otherwise NaN restores automatic width so the
        /// viewbox sizes to its content.
        /// </summary>
        private void storyboardCompleted(object sender, EventArgs e)
        {
            if (isPanorama)
                GroupsViewbox.Width = GroupsScroller.ActualWidth;
            else
                GroupsViewbox.Width = Double.NaN;
        }
        #endregion

        #region Tile Dragging and Resizing
        /// <summary>
        /// While a tile is dragged, auto scrolling is on and kinetic scrolling is off for
        /// GroupsScroller; EndDrag restores both, so the two calls must be paired.
        /// </summary>
        public void StartDrag()
        {
            AS.AutoScroll = AutoScroller.Mode.Auto;
            KineticBehavior.SetHandleKineticScrolling(GroupsScroller, false);
        }

        public void EndDrag()
        {
            AS.AutoScroll = AutoScroller.Mode.Off;
            KineticBehavior.SetHandleKineticScrolling(GroupsScroller, true);
        }
        #endregion

        #region other API
        public void HideBrowserTiles()
        {
            // Searches the whole visual tree under this page, so tiles inside every group are
            // reached.
            foreach (Tile tile in UIHelper.FindVisualChildren<Tile>(this, true))
            {
                tile.HideBrowser();
            }
        }
        public void ShowBrowserTiles()
        {
            foreach (Tile tile in UIHelper.FindVisualChildren<Tile>(this, true))
            {
                tile.ShowBrowser();
            }
        }
        #endregion

        /// <summary>
        /// Handles the app bar keys for the selected item; unknown keys do nothing here, and every
        /// key is still passed on to the base class afterwards.
        /// </summary>
        public override void AppBarButtonClicked(string key)
        {
            switch (key)
            {
                case "addtile":
                    // The new tile dialog gets the selected group's ID when a group is selected,
                    // or null otherwise.
                    int? selGroupID = null;
                    if (ActiveItem is TileGroup)
                        selGroupID = ((TileGroup)ActiveItem).GroupID;
                    ShellApp.CloseBars();
                    newTileDialog.Open(this, selGroupID);
                    break;
                case "delete":
                    if (ActiveItem is TileGroup)
                    {
                        var groupRes = Ice.Lib.LormevexMessageBox.ShowLocale("SureDeleteTileGroup", "AreYouSure", System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Question);

                        if (groupRes == System.Windows.Forms.DialogResult.Yes)
                        {
                            ShellApp.CloseBars();

                            // The group row is deleted before the control is removed; Redraw then
                            // closes the gap the group leaves on the canvas.
                            TileGroup group = (TileGroup)ActiveItem;

                            adapter.DeleteTileGroup(group.GroupID);
                            GroupsCanvas.Children.Remove(group);

                            Redraw();
                            ActiveItem = null;
                            SetupContextItems();
                        }
                    }
                    else if (ActiveItem is Tile)
                    {
                        var tileRes = Ice.Lib.LormevexMessageBox.ShowLocale("SureDeleteTile", "AreYouSure", System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Question);

                        if (tileRes == System.Windows.Forms.DialogResult.Yes)
                        {
                            ShellApp.CloseBars();

                            Tile tile = (Tile)ActiveItem;
                            //If the tile is a Favorite Type, we need to delete it from the menu favorites too.
                            var tileRow = adapter.HomePageData.HomeTile.FindByGroupIDTileID(tile.Group.GroupID, tile.TileID);
                            if (tileRow.Type == "V")
                            {
                                SessionMgr.MenuDataManager.RemoveFavoriteFolder(tileRow.FavoriteFolderSeq);
                            }

                            adapter.DeleteTile(tile.Group.GroupID, tile.TileID);
                            tile.Group.TilesCanvas.Children.Remove(tile);
                            tile.Group.Redraw();

                            ActiveItem = null;
                            SetupContextItems();
                        }
                    }
                    else if (ActiveItem is IconTile)
                    {
                        // Icon tiles carry their Menu in Tag; without a Menu nothing is removed
                        // and the bars stay open.
                        Menu menu = ((IconTile)ActiveItem).Tag as Menu;
                        if (menu != null)
                        {
                            int folderSeq = menu.FavItemRow.FolderSeq;
                            int itemSeq = menu.FavItemRow.ItemSeq;

                            SessionMgr.MenuDataManager.RemoveFavoriteItem(folderSeq, itemSeq);

                            //Check if any tiles in the favorite tile group also has the same favoriteFolderSeq and update the tile display
                            Tile tileParent = UIHelper.FindVisualParent<Tile>(ActiveItem, false);
                            // The parent tile clears and rebuilds its favorite contents so the
                            // removed item disappears from it.
                            if (tileParent != null)
                            {
                                tileParent.ClearCurrentFavoriteTile();
                                tileParent.SetupFavoriteTile();
                            }

                            //Now close bars and clear the context button section
                            ShellApp.CloseBars();
                            ActiveItem = null;
                            SetupContextItems();
                        }
                    }
                    break;
                case "edit":
                    // Each item type opens its own dialog; with nothing selected no dialog opens.
                    if (ActiveItem is Tile)
                    {
                        Tile tile = (Tile)ActiveItem;
                        ShellApp.CloseBars();
                        newTileDialog.OpenForEdit(this, tile);
                    }
                    else if (ActiveItem is TileGroup)
                    {
                        ShellApp.CloseBars();
                        editTileGroupDialog.Open(this, (TileGroup)ActiveItem);
                    }
                    else if (ActiveItem is IconTile)
                    {
                        ShellApp.CloseBars();
                        renameShortcutDialog.Open(this, (IconTile)ActiveItem);
                    }
                    break;
                default:
                    break;
            }

            base.AppBarButtonClicked(key);
        }

        #region Loading Tiles
        /// <summary>
        /// Order matters: sizes are fixed first, groups are built in Sequence order with their
        /// tiles, the layout is redrawn, a missing favorites group may then be offered, and the
        /// size fixes are saved last.
        /// </summary>
        void loadTiles()
        {
            var dbFaveFolders = SessionMgr.MenuDataManager.GetFavoriteFolders();
            var showCreateDefaultFaveFolder = dbFaveFolders.Any(); // if there is no rows in the user's datamanager, then don't even bother to check if it should create the fave folder group.

            // Cleared so duplicate detection in UpdateFaveFolderTileInfo starts fresh on every
            // load, including a Rebuild.
            if (favFoldersAlreadyAdded.Count > 0)
                favFoldersAlreadyAdded.Clear();
            bool needsSave = FixTileSizes(adapter.HomePageData);

            //Now make sure we set all tile group.
            DataRow[] rows = ((DataTable)adapter.HomePageData.HomeTileGroup).Select("", "Sequence ASC");
            // Select with an empty filter returns all current group rows sorted by Sequence
            // ascending, which sets the left-to-right order of the groups.
            for (int i = 0; i < rows.Length; i++)
            {
                var homeTileGroupRow = (HomePageDataSet.HomeTileGroupRow)rows[i];
                try
                {
                    //Only show tile groups that are empty or contain supported tiles
                    var supportedTiles = GetSupportedTilesInGroup(homeTileGroupRow.GroupID);
                    // A group whose tiles are all of unsupported types is hidden, while a group
                    // with no tiles at all is still shown. Example: a group holding only type Z
                    // rows is skipped; a group with no rows is kept.
                    if (!supportedTiles.Any() && !IsEmptyGroup(homeTileGroupRow.GroupID))
                        continue;

                    var tileGroup = new TileGroup(homeTileGroupRow.GroupID, ShellApp, this);
                    bool isFavGroup = false;

                    var title = homeTileGroupRow.Title;
                    if (!String.IsNullOrEmpty(title))
                    {
                        // Stored titles are replaced by localized strings: one fixed title, and
                        // the favorites name or a row flagged IsFaveDefault, which also marks the
                        // group as the favorites group. An empty title is kept as it is.
                        if (title.Equals("Brironix"))
                            title = Strings.App_HomePage_Brironix;
                        else if (title.Equals(HomePageAdapter.FavTileGroupName) || homeTileGroupRow.IsFaveDefault)
                        {
                            title = Strings.App_HomePage_Favorites;
                            isFavGroup = true;
                        }
                    }

                    tileGroup.Title = title;

                    // Tiles are added first; folder tiles deleted during this step are no longer
                    // found by the Select in AddMissingFavoritesTiles.
                    AddTilesToGroup(tileGroup, supportedTiles, dbFaveFolders);

                    if (isFavGroup)
                    {
                        // A favorites group exists, so there is no need to offer creating one;
                        // tiles are instead added for folders that have none.
                        showCreateDefaultFaveFolder = false;
                        AddMissingFavoritesTiles(dbFaveFolders, tileGroup);
                    }

                    GroupsCanvas.Children.Add(tileGroup);
                    Canvas.SetLeft(tileGroup, 0);
                }
                catch (Exception e)
                {
                    // A failure in one group is shown and the loop goes on with the next group.
                    ExceptionBox.Show(e);
                }

            }
            Redraw();

            // Runs after Redraw because CreateDefaultFavoritesFolder adds its own group and
            // redraws again.
            if (showCreateDefaultFaveFolder)
                CreateDefaultFavoritesFolder(dbFaveFolders);

            // Saves only the size fixes; AddTilesToGroup and AddMissingFavoritesTiles save their
            // own changes.
            if (needsSave)
                adapter.UpdateHomePageData();
        }
                

        /// <summary>
        /// Converts rows still at the 4 by 4 default using the width and height in their
        /// WebProperties JSON: width is divided by 4 and height by 2, rounded, with a floor of 1,
        /// and the max size is set to the same value. Example: width 600 gives 150 and height 300
        /// gives 150; a height of 1 gives 0.5, which rounds to 0 (decimal rounding goes to even)
        /// and is raised to 1.
        /// </summary>
        private bool FixTileSizes(HomePageDataSet homePageData)
        {
            bool needsSave = false;
            foreach (HomePageDataSet.HomeTileRow tileRow in homePageData.HomeTile.Cast<HomePageDataSet.HomeTileRow>().Where(row => row.DefaultHeight == 4 && row.DefaultWidth == 4 && row.WebProperties != null))
            {
                // Parse or conversion errors leave the row as it is and move on to the next row;
                // needsSave is only set by a property that was converted.
                try
                {
                    dynamic webProperties = JsonConvert.DeserializeObject(tileRow.WebProperties);
                    foreach (dynamic prop in webProperties)
                    {
                        if (prop.Name == "width")
                        {
                            int width = Convert.ToInt32(Math.Round(Convert.ToDecimal(prop.Value) / 4, 0));
                            tileRow.DefaultWidth = width > 0 ? width : 1;
                            tileRow.MaxWidth = tileRow.DefaultWidth;
                            needsSave = true;
                        }

                        if (prop.Name == "height")
                        {
                            int height = Convert.ToInt32(Math.Round(Convert.ToDecimal(prop.Value) / 2, 0));
                            tileRow.DefaultHeight = height > 0 ? height : 1;
                            tileRow.MaxHeight = tileRow.DefaultHeight;
                            needsSave = true;
                        }
                    }
                }
                catch (Exception) { }
            }

            return needsSave;
        }

        /// <summary>
        /// True when the tile table has no row with this group ID.
        /// </summary>
        private bool IsEmptyGroup(int groupID)
        {
            return !adapter.HomePageData.HomeTile.Cast<HomePageDataSet.HomeTileRow>().Where(tileRow => tileRow.GroupID == groupID).Any();
        }

        /// <summary>
        /// Live rows of the group with a non-null supported type, ordered by Sequence. The query is
        /// deferred, so it is evaluated each time it is enumerated: loadTiles calls Any() on it and
        /// AddTilesToGroup enumerates it again.
        /// </summary>
        private IOrderedEnumerable<HomePageDataSet.HomeTileRow> GetSupportedTilesInGroup(int groupID)
        {
            return
                 adapter.HomePageData.HomeTile.Cast<HomePageDataSet.HomeTileRow>()
                    .Where(tileRow => tileRow.RowState != DataRowState.Deleted &&
                                      tileRow.RowState != DataRowState.Detached &&
                                      tileRow.GroupID == groupID &&
                                      tileRow.Type != null && TileTypeIsSupported(tileRow.Type))
                    .OrderBy(tileRow => tileRow.Sequence);
        }

        private bool TileTypeIsSupported(string tileType)
        {
            return supportedTileTypes.Contains(tileType, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Folder tiles are checked first; UpdateFaveFolderTileInfo may delete the row, and the
        /// RowState check then keeps it out of the group. Any change is saved once after the loop.
        /// </summary>
        private void AddTilesToGroup(TileGroup group, IOrderedEnumerable<HomePageDataSet.HomeTileRow> tileRows, List<FavoriteFolder> dbFavefolders)
        {
            bool shouldUpdateAdapter = false;
            foreach (HomePageDataSet.HomeTileRow tileRow in tileRows)
            {
                // Only rows linked to a positive folder sequence count as folder tiles.
                if (!tileRow.IsFavoriteFolderSeqNull() && tileRow.FavoriteFolderSeq > 0)
                {
                    shouldUpdateAdapter |= UpdateFaveFolderTileInfo(tileRow, dbFavefolders);    
                }

                if (tileRow.RowState != DataRowState.Deleted && tileRow.RowState != DataRowState.Detached)
                {
                    group.AddTile(CreateTile(tileRow));
                }
            }

            if (shouldUpdateAdapter)
            {
                adapter.UpdateHomePageData();
            }
        }

        /// <summary>
        /// Returns true when the row was changed. The row is deleted when its folder is no longer
        /// in the menu data or when another tile already showed that folder; otherwise the folder
        /// is recorded and the tile title is made to follow the folder description, compared
        /// ignoring case. Example: a second tile for folder 7 is deleted because 7 is already in
        /// favFoldersAlreadyAdded.
        /// </summary>
        private bool UpdateFaveFolderTileInfo(HomePageDataSet.HomeTileRow tileRow, List<FavoriteFolder> dbFavefolders)
        {
            bool changedAtLeastOneProperty = false;
            var favFolder = dbFavefolders.Find(fld => fld.FolderSeq == tileRow.FavoriteFolderSeq);
            if (favFolder == null || favFoldersAlreadyAdded.Contains(tileRow.FavoriteFolderSeq))
            {
                tileRow.Delete();
                changedAtLeastOneProperty = true;
            }
            else
            {
                favFoldersAlreadyAdded.Add(tileRow.FavoriteFolderSeq);
                if (tileRow.IsTitleNull() || !string.Equals(tileRow.Title, favFolder.Description, StringComparison.OrdinalIgnoreCase))
                {
                    tileRow.Title = favFolder.Description; //We need to change the title of the tile if the user changed the name in the Menu Edit
                    changedAtLeastOneProperty = true;
                }
            }

            return changedAtLeastOneProperty;
        }

        /// <summary>
        /// Asks the user to create a favorites group only when the user has favorite items and at
        /// least one folder has no folder tile. On yes, a group row flagged IsFaveDefault is added
        /// and filled with a tile for each such folder.
        /// </summary>
        private void CreateDefaultFavoritesFolder(List<FavoriteFolder> dbFavefolders)
        {
            if (!SessionMgr.LayoutManager.FavoritesManager.HasFavItems)
                return;

            if (!FoundFaveFoldersWithoutTiles(dbFavefolders))
                return;

            var res = Ice.Lib.LormevexMessageBox.ShowLocale("FavGroupMissing",
                "Warning", System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question);

            if (res == System.Windows.Forms.DialogResult.Yes)
            {
                var idRow = adapter.AddTileGroup(HomePageAdapter.FavTileGroupName);
                var title = Strings.App_HomePage_Favorites;

                idRow.IsFaveDefault = true;

                TileGroup tileGroup = new TileGroup(idRow.GroupID, ShellApp, this);
                tileGroup.Title = title;

                AddMissingFavoritesTiles(dbFavefolders, tileGroup);

                GroupsCanvas.Children.Add(tileGroup);
                Canvas.SetLeft(tileGroup, 0);

                Redraw();
            }
        }

        /// <summary>
        /// Returns true at the first folder that has no type V row with its sequence; returns false
        /// when every folder has one or the list is empty. Errors are shown and the search goes on.
        /// </summary>
        private bool FoundFaveFoldersWithoutTiles(List<FavoriteFolder> dbFavefolders)
        {
            foreach (FavoriteFolder folder in dbFavefolders)
            {
                try
                {
                    // The folder sequence is an int, so it is written into the filter as a plain
                    // number.
                    string filter = $"Type = 'V' and FavoriteFolderSeq = {folder.FolderSeq}";
                    var dtRows = ((DataTable)adapter.HomePageData.HomeTile).Select(filter);
                    if (!dtRows.Any())
                        return true;
                }
                catch (Exception e)
                {
                    ExceptionBox.Show(e);
                }

            }

            return false;
        }

        /// <summary>
        /// Creates one favorites tile for each folder that has no type V row yet, with a fixed
        /// color, a 1 by 1 minimum and a 2 by 3 maximum size, and adds it to the given group. The
        /// data is saved once if any tile was added.
        /// </summary>
        private void AddMissingFavoritesTiles(List<FavoriteFolder> dbFavefolders, TileGroup favGroup)
        {
            bool addedAtLeastOneTile = false;
            foreach (FavoriteFolder folder in dbFavefolders)
            {
                try
                {
                    string filter = $"Type = 'V' and FavoriteFolderSeq = {folder.FolderSeq}";
                    var dtRows = ((DataTable)adapter.HomePageData.HomeTile).Select(filter);
                    if (dtRows.Any())
                        continue;

                    HomePageDataSet.HomeTileRow tileRow;
                    var color = "FaveColor5";
                    var minTileSize = new TileSize(1, 1);
                    var maxTileSize = new TileSize(2, 3);

                    tileRow = adapter.AddFavoritesTile(favGroup.GroupID, folder.Description, color, minTileSize, maxTileSize, folder.FolderSeq);
                    tileRow.Title = folder.Description;
                    addedAtLeastOneTile = true;
                    favGroup.AddTile(CreateTile(tileRow));

                }
                catch (Exception e)
                {
                    ExceptionBox.Show(e);
                }
            }

            if (addedAtLeastOneTile)
                adapter.UpdateHomePageData();
        }
        #endregion

        /// <summary>
        /// Removes every child of the canvas and builds the page again from the adapter data.
        /// </summary>
        public void Rebuild()
        {
            this.GroupsCanvas.Children.Clear();
            loadTiles();
        }

        /// <summary>
        /// Places the groups side by side in visual tree order: each group moves to the running
        /// total of widths, and the canvas takes the total width plus the spacer, and the tallest
        /// group's height. Example: groups 300 and 500 wide and 400 and 600 tall go to 0 and 300;
        /// the spacer sits at 800 and the canvas is 800 plus the spacer's width by 600.
        /// </summary>
        public void Redraw()
        {
            if (_isRedrawing)
                return;
            _isRedrawing = true;

            double Height = 0;
            double Width = 0;

            //ensure that the canvas has updated its children sizes so that all sizes are accurate
            this.UpdateLayout();

            foreach (TileGroup TG in UIHelper.FindVisualChildren<TileGroup>(this, true))
            {
                double tempWidth = TG.ActualWidth;
                double tempHeight = TG.ActualHeight;

                // MoveElement gets 0.2 and the running width as the new left position; sizes come
                // from the UpdateLayout pass above.
                UIHelper.MoveElement(TG, 0.2, Width, null);

                Width += tempWidth;
                if (tempHeight > Height)
                    Height = tempHeight;
            }

            Canvas.SetLeft(Spacer, Width);
            Width += Spacer.ActualWidth;
            Spacer.Height = Height;

            GroupsCanvas.Width = Width;
            GroupsCanvas.Height = Height;

            _isRedrawing = false;
        }

        /// <summary>
        /// This adds the new tile to the appropriate tileGroup and redraws the elements.
        /// </summary>
        /// <param name="tileGroupRow">The group the tile is added to</param>
        /// <param name="tileRow">The new tile to be added</param>
        /// <returns>The new Tile created so we can setup the contents</returns>
        public Tile AddTile(HomePageDataSet.HomeTileGroupRow tileGroupRow, HomePageDataSet.HomeTileRow tileRow)
        {

            // Finds the group control by ID; if none exists yet, a new group is made for the row
            // and placed at the canvas's current right edge before Redraw lays all groups out.
            TileGroup currentTileGroup = null;
            foreach (TileGroup TG in UIHelper.FindVisualChildren<TileGroup>(this, true))
            {
                if (TG.GroupID == tileGroupRow.GroupID)
                {
                    currentTileGroup = TG;
                    break;
                }
            }

            if (currentTileGroup == null)
            {
                currentTileGroup = new TileGroup(tileGroupRow.GroupID, ShellApp, this);
                currentTileGroup.Title = tileGroupRow.Title;
                GroupsCanvas.Children.Add(currentTileGroup);
                Canvas.SetLeft(currentTileGroup, GroupsCanvas.ActualWidth);
            }


            // The tile is added and its group redrawn before the page Redraw, so the page uses the
            // group's new width.
            Tile tile = CreateTile(tileRow);

            currentTileGroup.AddTile(tile);

            currentTileGroup.Redraw();

            Redraw();

            currentTileGroup.BringIntoView();


            return tile;
        }
        /// <summary>
        /// Every Tile this class makes is created here: loaded tiles, added favorites tiles and
        /// tiles from AddTile.
        /// </summary>
        internal virtual Tile CreateTile(HomePageDataSet.HomeTileRow tileRow)
        {
            return new Tile(this, tileRow);
        }

        /// <summary>
        /// This adds a new empty tile group to the page
        /// </summary>
        public TileGroup CreateEmptyTileGroup()
        {
            // Adds a group row with an empty title and places the new control at the current right
            // edge of the canvas.
            TileGroup tileGroup = new TileGroup(adapter.AddTileGroup("").GroupID, ShellApp, this);
            tileGroup.Title = "";
            GroupsCanvas.Children.Add(tileGroup);
            Canvas.SetLeft(tileGroup, GroupsCanvas.ActualWidth);
            return tileGroup;
        }

        /// <summary>
        /// Adds a new form to a favorite tile in case is a favorite folder tile
        /// </summary>
        /// <param name="favoritesFolderSeq">Tile Favorite folder id to be searched for</param>
        /// <param name="form">Form to be added</param>
        public void AddFormToFavoritesTile(int favoritesFolderSeq, Menu form)
        {
            // Every tile linked to the folder gets the form; a tile with no folder has a null
            // sequence, which never equals the int.
            foreach (Tile TG in UIHelper.FindVisualChildren<Tile>(this, true))
            {
                int? currentTileFavFolderSeq = TG.FavoriteFolderSeq;
                if (currentTileFavFolderSeq == favoritesFolderSeq)
                {
                    TG.AddFormToFavoriteTile(form);
                }
            }
        }

        #region General Events
        /// <summary>
        /// Runs once: the tile height limit is set from the session before any tile is created,
        /// then the page is built, the resize button is updated and the current tile is reset. The
        /// follow-up shell steps are queued with 500 ms timeouts so they run after this handler
        /// returns.
        /// </summary>
        private void HomePageApp_Loaded(object sender, RoutedEventArgs e)
        {
            if (loaded)
                return;

            Tile.MAX_TILE_HEIGHT = SessionMgr.HomePageTileDepth;


            //Now refresh all the Tile groups
            loadTiles();

            this.UpdateLayout();

            SetResizeButtonVisibility();

            ShellApp.ResetCurrentTile();

            //Since all tiles loaded from db successfully
            loaded = true;

            // Run the 'AfterLoadHomePage' after it has already loaded
            UIHelper.SetTimeout(500, ShellApp.AfterLoadHomePage);
            
            UIHelper.SetTimeout(500, SessionMgr.LaunchStartupManager);
            UIHelper.SetTimeout(500, ShellApp.LaunchWinForms);            
        }

        public override void SetupContextItems()
        {
            ShellApp.AppBar.SetContextButtons(ShellAppBarContextButtonBuilder.BuildHomePageAppContextItems(this));
        }

        private void SetResizeButtonVisibility()
        {
            ResizeButton.Visibility = DetermineResizeButtonVisibility(IsPanorama, GroupsCanvas.ActualWidth, GroupsScroller.ActualWidth);
        }

        /// <summary>
        /// Visible in panorama mode, so the user can switch back, or when the canvas is wider than
        /// the scroller; hidden otherwise. Example: not panorama, canvas 1500 and scroller 1200
        /// gives Visible; canvas 1000 gives Hidden.
        /// </summary>
        internal static System.Windows.Visibility DetermineResizeButtonVisibility(bool isPanorama, double groupsCanvasWidth, double groupsScrollerWidth)
        {
            if (isPanorama)
                return System.Windows.Visibility.Visible;
                
            if (groupsCanvasWidth > groupsScrollerWidth) 
                return System.Windows.Visibility.Visible;
            
            return System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// A tap on the page clears the highlight of the active item; ActiveItem itself is kept.
        /// </summary>
        public override void Tap(object sender, InputEventArgs e)
        {
            if (ActiveItem != null)
                ActiveItem.Activated = false;
        }

        // For some reason, the click event sometimes happens on the UserControl instead of the tile.
        // This just makes sure we clear the Activated property of whatever ActiveItem is.
        private void HomePageApp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ActiveItem != null)
                ActiveItem.Activated = false;
        }
        /// <summary>
        /// Toggling goes through the IsPanorama setter, which starts the resize animation.
        /// </summary>
        private void ResizeButton_ButtonClick(object sender, InputEventArgs e)
        {
            IsPanorama = !isPanorama;
        }

        private void BaseApp_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Any activation from before should be cleared
            if (ActiveItem != null)
                ActiveItem.Activated = false;

            // The app bar opens after any earlier activation has been cleared.
            ShellApp.OpenAppBar();
        }

        /// <summary>
        /// The button depends on the canvas width, so it is checked again whenever the canvas is
        /// resized.
        /// </summary>
        private void GroupsCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetResizeButtonVisibility();
        }
        #endregion

        /// <summary>
        /// Freezing hides every browser tile; UnfreezeApp shows them again only when none of the
        /// three dialogs is visible.
        /// </summary>
        public override void FreezeApp()
        {
            foreach (Tile tile in UIHelper.FindVisualChildren<Tile>(this, true))
            {
                tile.HideBrowser();
            }
        }

        public override void UnfreezeApp()
        {
            if (!DialogEnabled())
                ShowBrowserTiles();

        }

        /// <summary>
        /// Kinetic scrolling stays on only while the vertical scroll bar is hidden.
        /// </summary>
        private void GroupsScroller_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //Added this logic to fix bugs where the page app does not always scroll from manipulation events
            // neither by manipulation, nor by juat moving the mouse wheel.
            KineticBehavior.SetHandleKineticScrolling(GroupsScroller,
                 GroupsScroller.ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Visible);
        }

        /// <summary>
        /// True when the new tile, rename shortcut or edit group dialog is visible.
        /// </summary>
        public bool DialogEnabled()
        {
            return newTileDialog.dialog.IsVisible || renameShortcutDialog.dialog.IsVisible || editTileGroupDialog.dialog.IsVisible;
        }

        public override void AppActivated()
        {
            //Check if dialogs are open, if so, hide browser tiles
            if (!DialogEnabled())
                ShowBrowserTiles();
            else
                HideBrowserTiles();
        }

        /// <summary>
        /// Detaches both handlers attached in the constructor, so the provider no longer calls into
        /// this page.
        /// </summary>
        public override void AppClosing()
        {
            if (clientBehaviorProvider != null)
            {
                clientBehaviorProvider.ClientActionRequired -= ClientBehaviorProvider_ClientActionRequired;
                clientBehaviorProvider.GlobalClientActionRequired -= ClientBehaviorProvider_GlobalClientActionRequired;
            }
        }

        /// <summary>
        /// Global actions go through the same handler, so the same source filter applies to them.
        /// </summary>
        private void ClientBehaviorProvider_GlobalClientActionRequired(object sender, ActionMessage clientAction)
        {
            ClientBehaviorProvider_ClientActionRequired(sender, clientAction);
        }

        /// <summary>
        /// Each action casts args to the type that action expects; args of another type raise an
        /// InvalidCastException. Actions not listed are ignored.
        /// </summary>
        private void ClientBehaviorProvider_ClientActionRequired(object sender, ActionMessage clientAction)
        {
            if (clientAction.source != homeShellSource)
                return;

            switch (clientAction.action)
            {

                case "homeshell.LaunchEducationCoursesUI":
                    var args = (LaunchEducationCoursesUIArgs)clientAction.args;

                    // A new, empty menu data set supplies the menu table passed to the launch.
                    var dsMenu = new MenuDataSet();

                    Ice.Lib.UI.EducationHelper.Launch(args.Session, dsMenu.Menu);
                    break;

                case "homeshell.LoadWpfApp":
                    LoadWpfAppArgs wpfApp = (LoadWpfAppArgs)clientAction.args;
                    // Only the settings app type is loaded; other types are ignored.
                    if (wpfApp.appType == "settings")
                        ShellApp.Load("settings", null, true);
                    break;

                case "homeshell.OpenHome":
                    ShellApp.Load(Key, null, true);
                    break;

                case "homeshell.launchWinForm":
                    LaunchWinFormArgs winFormArgs = (LaunchWinFormArgs)clientAction.args;
                    WinFormsManager.LaunchWinFormHostApp(this, winFormArgs.MenuRow, true, winFormArgs.CompanyId, winFormArgs.AppserverUrl, plantID: winFormArgs.PlantId, launchFormOptions:winFormArgs.LaunchOptions);
                    break;
            }
        }
    }
}
