/*
 * Lays out a group of home-page tiles on a canvas grid and handles activating, reordering and
 * file-drop additions for that group. Placement records each occupied cell as a "column|row"
 * string in takenTiles, fills columns from left to right and grows columnCnt, from which the
 * canvas width is derived. Redraw clears that state and places every tile again, collecting size
 * and position changes into one storyboard. Activation through hold or right-click sets the home
 * page's ActiveItem and swaps the app bar context buttons. Infragistics drag events move groups
 * within GroupsCanvas and store the new order through the Adapter, and dropped files become link
 * tiles inserted before the hovered tile.
 */
#pragma warning disable CS1591

namespace IceShell.Apps.Home
{
    public partial class TileGroup : BaseTile, IDraggableWhenActive
    {
        #region Fields

        Shell shell;
        HomePageApp homePageApp;
        IceShell.Apps.Controls.Touch.GestureTrackerManager _gestureMgr;
        int id;
        /// <summary>
        /// Occupied grid cells, each stored as "column|row"; a tile spanning two columns and two
        /// rows from the origin adds "0|0", "0|1", "1|0" and "1|1".
        /// </summary>
        System.Collections.Generic.List<string> takenTiles = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Number of columns in use so far; placement only ever raises it, and Redraw resets it to
        /// 1 before re-placing.
        /// </summary>
        int columnCnt = 1;

        /// <summary>
        /// Drop target currently pushed down by a top margin during an Infragistics group drag, so
        /// its margin can be reset when the drag leaves or ends.
        /// </summary>
        System.Windows.FrameworkElement currentTarget;

        #endregion

        #region Constructors

        public TileGroup(int groupID, Shell shellApp, HomePageApp homeApp)
        {
            InitializeComponent();

            this.id = groupID;
            this.shell = shellApp;
            this.homePageApp = homeApp;

            // Height is fixed at MAX_TILE_HEIGHT cells plus the spacers between them; for three
            // rows this would be three TILE_SIZE plus two TILE_SPACER.
            this.TilesCanvas.Height = (Tile.MAX_TILE_HEIGHT * Tile.TILE_SIZE) + ((Tile.MAX_TILE_HEIGHT - 1) * Tile.TILE_SPACER);

            _gestureMgr = new IceShell.Apps.Controls.Touch.GestureTrackerManager(this);
            // A hold anywhere in this group is routed to TileGroup_Hold, which filters out holds
            // that land on child tiles.
            _gestureMgr.Hold += new IceShell.Apps.Controls.Touch.GestureFinishedEventHandler(TileGroup_Hold);
        }

        #endregion

        #region Properties

        public int GroupID
        {
            get { return id; }
        }

        public string Title
        {
            get { return TitleText.Text; }
            set { TitleText.Text = value; }
        }

        public override bool Activated
        {
            get
            {
                return base.Activated;
            }
            set
            {
                // ActiveItem is updated here, before the base value changes, so the home page
                // knows which item owns the highlight.
                if (value)
                {
                    this.homePageApp.ActiveItem = this;
                    Highlight.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.homePageApp.ActiveItem = null;
                    Highlight.Visibility = System.Windows.Visibility.Collapsed;
                }

                // ActiveCheck is looked up by name and only adjusted when that element exists in
                // the loaded template.
                System.Windows.Controls.Canvas grip = (System.Windows.Controls.Canvas)this.FindName("ActiveCheck");
                if (grip != null)
                {
                    grip.Margin = new System.Windows.Thickness(0, 3, 0, 0);
                }

                // The base value must be stored before drawContextButtons runs, because that
                // method reads this.Activated to decide which buttons to show.
                base.Activated = value;

                this.drawContextButtons();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// When active, builds the group's context buttons from the home page and opens the shell
        /// app bar with them; when inactive, clears ActiveItem and lets the home page restore its
        /// own context buttons.
        /// </summary>
        void drawContextButtons()
        {
            if (this.Activated)
            {
                System.Collections.Generic.IEnumerable<ImageButton> contextItems = ShellAppBarContextButtonBuilder.BuildTileGroupContextItems(this.homePageApp);
                this.homePageApp.ActiveItem = this;
                shell.OpenAppBar();
                shell.AppBar.SetContextButtons(contextItems);
            }
            else
            {
                this.homePageApp.ActiveItem = null;
                this.homePageApp.SetupContextItems();
            }
        }

        /// <summary>
        /// Places the tile straight away without animation, because a null storyboard makes
        /// placeTile set size and position directly. takenTiles is not cleared, so the tile goes
        /// into the first free cells after the existing ones.
        /// </summary>
        public void AddTile(Tile tile)
        {
            tile.ShellApp = this.shell;
            tile.Group = this;
            this.placeTile(tile, null);

            // Width follows the same cells-plus-spacers rule as the height; with columnCnt 3 it is
            // 3 TILE_SIZE plus 2 TILE_SPACER.
            this.TilesCanvas.Width = (this.columnCnt * Tile.TILE_SIZE) + ((this.columnCnt - 1) * Tile.TILE_SPACER);
            this.TilesCanvas.Children.Add(tile);
        }

        /// <summary>
        /// Re-runs placement for every tile in the order FindVisualChildren returns them, so
        /// reordering the canvas children changes the layout.
        /// </summary>
        public void Redraw()
        {
            // Occupancy and column count must be cleared first, or every tile would be treated as
            // colliding with its own old cells.
            this.takenTiles.Clear();
            this.columnCnt = 1;

            System.Windows.Media.Animation.Storyboard storyboard = new System.Windows.Media.Animation.Storyboard();

            foreach (Tile tile in UIHelper.FindVisualChildren<Tile>(this.TilesCanvas, true))
            {
                this.placeTile(tile, storyboard);
            }

            // All tile animations collected during placement start together and run for 0.25
            // seconds.
            storyboard.Begin();

            double newWidth = (this.columnCnt * Tile.TILE_SIZE) + ((this.columnCnt - 1) * Tile.TILE_SPACER);
            // The canvas width is animated only when the new column count actually changes it.
            if (newWidth != this.TilesCanvas.ActualWidth)
            {
                UIHelper.ResizeElement(this.TilesCanvas, 0.25, newWidth);
            }

            this.TilesCanvas.Width = (this.columnCnt * Tile.TILE_SIZE) + ((this.columnCnt - 1) * Tile.TILE_SPACER);
        }

        /// <summary>
        /// Scans columns from 0 upward and, in each column, rows from the top, taking the first
        /// starting cell whose whole footprint is free. Candidate cells go into a local list and
        /// are added to takenTiles only once the whole footprint fits. Returns the storyboard it
        /// was given, which is null for immediate placement.
        /// </summary>
        System.Windows.Media.Animation.Storyboard placeTile(Tile tile, System.Windows.Media.Animation.Storyboard storyboard)
        {
            TileSize currSize = tile.CurrentSize;
            // Heights above MAX_TILE_HEIGHT are clamped so the tile still fits the fixed canvas
            // height.
            int tileHeight = (currSize.UnitsDown > Tile.MAX_TILE_HEIGHT) ? Tile.MAX_TILE_HEIGHT : currSize.UnitsDown;

            bool tileDone = false;
            int c = 0;
            // The loop ends only once the tile is placed; each pass that fails moves on to the
            // next column.
            while (!tileDone)
            {
                for (int r = 0; r <= Tile.MAX_TILE_HEIGHT - 1; r++) //this is rows
                {
                    // Stops once the tile would run past the last row; a tile two rows high only
                    // starts in rows 0 through MAX_TILE_HEIGHT minus 2.
                    if ((Tile.MAX_TILE_HEIGHT - tileHeight) < r)
                    {
                        break;
                    }
                    // The list is new for each row tried, so cells from a rejected attempt never
                    // reach takenTiles.
                    System.Collections.Generic.List<string> theseTakenTiles = new System.Collections.Generic.List<string>();
                    if (!this.takenTiles.Contains(c.ToString() + "|" + r.ToString()))
                    {
                        if (c + 1 > this.columnCnt)
                        {
                            this.columnCnt = c + 1;
                        }

                        theseTakenTiles.Add(c.ToString() + "|" + r.ToString());
                        tileDone = true;
                        // Checks the rows below the starting cell in the same column; the first
                        // taken cell rejects this start.
                        for (int i = 1; i <= (tileHeight - 1); i++)
                        {
                            if (this.takenTiles.Contains(c.ToString() + "|" + (r + i).ToString()))
                            {
                                tileDone = false;
                                break;
                            }
                            else
                            {
                                theseTakenTiles.Add(c.ToString() + "|" + (r + i).ToString());
                            }
                        }
                        if (tileDone)
                        {
                            // Checks every row of each extra column that the tile would cover.
                            for (int d = 1; d <= (currSize.UnitsAcross - 1); d++)
                            {
                                if (this.takenTiles.Contains((d + c).ToString() + "|" + r.ToString()))
                                {
                                    tileDone = false;
                                    break;
                                }
                                if ((d + c + 1) > this.columnCnt)
                                {
                                    this.columnCnt = d + c + 1;
                                }
                                theseTakenTiles.Add((d + c).ToString() + "|" + r.ToString());
                                for (int i = 1; i <= (tileHeight - 1); i++)
                                {
                                    if (this.takenTiles.Contains((d + c).ToString() + "|" + (r + i).ToString()))
                                    {
                                        tileDone = false;
                                        break;
                                    }
                                    theseTakenTiles.Add((d + c).ToString() + "|" + (r + i).ToString());
                                }
                                if (!tileDone)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // A tile one row high that did not fit in this column from row 1 onward may
                    // instead go at the right end of that row, as long as it stays within the
                    // widest row.
                    if (!tileDone && r > 0 && currSize.UnitsDown == 1)
                    {
                        int newCol;
                        // Cells gathered by the failed vertical attempt are discarded, so only the
                        // horizontal footprint is committed.
                        theseTakenTiles.Clear();
                        tileDone = this.addTileHorizontallyToRight(tile, theseTakenTiles, r, out newCol);
                        if (tileDone)
                        {
                            // The horizontal placement can choose a column other than the one
                            // being scanned, so c is replaced before the position is computed.
                            c = newCol;
                        }
                    }

                    if (tileDone)
                    {
                        this.takenTiles.AddRange(theseTakenTiles);
                        // The row, the column, the clamped height and the width in cells are
                        // converted to a pixel size and a canvas point.
                        TilePosition tilePos = new TilePosition(r, c, tileHeight, currSize.UnitsAcross);
                        // With no storyboard, the tile takes its final size and position
                        // immediately and the row loop ends.
                        if (storyboard == null)
                        {
                            tile.Width = tilePos.TileSize.Width;
                            tile.Height = tilePos.TileSize.Height;

                            System.Windows.Controls.Canvas.SetLeft(tile, tilePos.TilePoint.X);
                            System.Windows.Controls.Canvas.SetTop(tile, tilePos.TilePoint.Y);
                            break;
                        }

                        // Each of width, height, left and top gets its own 0.25-second animation,
                        // and only when its current value differs from the target.
                        if (tile.Width != tilePos.TileSize.Width)
                        {
                            System.Windows.Media.Animation.DoubleAnimation widthAnimation = new System.Windows.Media.Animation.DoubleAnimation();
                            widthAnimation.From = tile.Width;
                            widthAnimation.To = tilePos.TileSize.Width;
                            widthAnimation.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(0.25));
                            storyboard.Children.Add(widthAnimation);
                            System.Windows.Media.Animation.Storyboard.SetTarget(widthAnimation, tile);
                            System.Windows.Media.Animation.Storyboard.SetTargetProperty(widthAnimation, new System.Windows.PropertyPath(System.Windows.FrameworkElement.WidthProperty));
                        }

                        if (tile.Height != tilePos.TileSize.Height)
                        {
                            System.Windows.Media.Animation.DoubleAnimation heightAnimation = new System.Windows.Media.Animation.DoubleAnimation();
                            heightAnimation.From = tile.Height;
                            heightAnimation.To = tilePos.TileSize.Height;
                            heightAnimation.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(0.25));
                            storyboard.Children.Add(heightAnimation);
                            System.Windows.Media.Animation.Storyboard.SetTarget(heightAnimation, tile);
                            System.Windows.Media.Animation.Storyboard.SetTargetProperty(heightAnimation, new System.Windows.PropertyPath(System.Windows.FrameworkElement.HeightProperty));
                        }

                        if (System.Windows.Controls.Canvas.GetLeft(tile) != tilePos.TilePoint.X)
                        {
                            System.Windows.Media.Animation.DoubleAnimation leftAnimation = new System.Windows.Media.Animation.DoubleAnimation();
                            leftAnimation.From = System.Windows.Controls.Canvas.GetLeft(tile);
                            leftAnimation.To = tilePos.TilePoint.X;
                            leftAnimation.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(0.25));
                            storyboard.Children.Add(leftAnimation);
                            System.Windows.Media.Animation.Storyboard.SetTarget(leftAnimation, tile);
                            System.Windows.Media.Animation.Storyboard.SetTargetProperty(leftAnimation, new System.Windows.PropertyPath(System.Windows.Controls.Canvas.LeftProperty));
                        }

                        if (System.Windows.Controls.Canvas.GetTop(tile) != tilePos.TilePoint.Y)
                        {
                            System.Windows.Media.Animation.DoubleAnimation topAnimation = new System.Windows.Media.Animation.DoubleAnimation();
                            topAnimation.From = System.Windows.Controls.Canvas.GetTop(tile);
                            topAnimation.To = tilePos.TilePoint.Y;
                            topAnimation.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(0.25));
                            storyboard.Children.Add(topAnimation);
                            System.Windows.Media.Animation.Storyboard.SetTarget(topAnimation, tile);
                            System.Windows.Media.Animation.Storyboard.SetTargetProperty(topAnimation, new System.Windows.PropertyPath(System.Windows.Controls.Canvas.TopProperty));
                        }

                        // Leaves the row loop. tileDone is now true, so the outer loop ends after
                        // c is incremented.
                        break;
                    }
                }
                c++;
            }

            return storyboard;
        }

        /// <summary>
        /// Puts a tile at the next column of the given row, using as that column the count of cells
        /// already taken in the row. It refuses when the tile would reach beyond the widest row or
        /// when any cell it needs is taken. Cells go into tempTakenTiles for the caller to commit,
        /// and the chosen column is returned through the out parameter.
        /// </summary>
        bool addTileHorizontallyToRight(Tile tile, System.Collections.Generic.List<string> tempTakenTiles, int row, out int column)
        {
            int largestColumn = 0;
            column = 0;
            int intCollectionIndex;

            System.Collections.Generic.Dictionary<int, int> amountPerColumn = new System.Collections.Generic.Dictionary<int, int>();
            // Counts taken cells per row, because the number parsed after '|' is the row part of
            // each key.
            foreach (string takenTile in this.takenTiles)
            {
                if (int.TryParse(takenTile.Substring(takenTile.IndexOf('|') + 1), out intCollectionIndex))
                {
                    if (amountPerColumn.ContainsKey(intCollectionIndex))
                    {
                        amountPerColumn[intCollectionIndex] += 1;
                    }
                    else
                    {
                        amountPerColumn.Add(intCollectionIndex, 1);
                    }
                }
            }
            // A row with no taken cells leaves column at 0.
            if (amountPerColumn.ContainsKey(row))
            {
                column = amountPerColumn[row];
            }
            foreach (System.Collections.Generic.KeyValuePair<int, int> kvp in amountPerColumn)
            {
                if (kvp.Value > largestColumn)
                {
                    largestColumn = kvp.Value;
                }
            }

            // Example: row 1 holds one cell and the widest row holds three, so a tile two cells
            // across gets 2 + 1 <= 3 and tries cells "1|1" and "2|1".
            if ((tile.CurrentSize.UnitsAcross + column) <= largestColumn && !this.takenTiles.Contains(column.ToString() + "|" + row.ToString()))
            {
                tempTakenTiles.Add(column.ToString() + "|" + row.ToString());

                for (int i = 1; i <= (tile.CurrentSize.UnitsAcross - 1); i++)
                {
                    if (this.takenTiles.Contains((i + column).ToString() + "|" + row.ToString()))
                    {
                        return false;
                    }
                    if ((i + column + 1) > this.columnCnt)
                    {
                        this.columnCnt = i + column + 1;
                    }

                    tempTakenTiles.Add((i + column).ToString() + "|" + row.ToString());
                }

                return true;
            }
            return false;
        }

        #endregion

        #region Touch/Gesture Events

        /// <summary>
        /// Only holds on the group's own background, title, highlight or canvas toggle activation;
        /// holds on tiles have other original sources and are ignored.
        /// </summary>
        void TileGroup_Hold(object sender, System.Windows.Input.InputEventArgs e)
        {
            System.Windows.FrameworkElement element = (System.Windows.FrameworkElement)e.OriginalSource;
            if (element == this.LayoutRoot ||
                 element == this.TitleText ||
                 element == this.Highlight ||
                 element == this.TilesCanvas)
            {
                this.activateTileGroup(this.LayoutRoot, e);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Toggles activation. When another item is active, that item is deactivated first, so only
        /// one item is active at a time. The event is marked handled so no further handlers process
        /// it.
        /// </summary>
        void activateTileGroup(object sender, System.Windows.Input.InputEventArgs e)
        {
            if (this.homePageApp.ActiveItem == this)
            {
                this.Activated = false;
            }
            else
            {
                if (this.homePageApp.ActiveItem != null)
                {
                    this.homePageApp.ActiveItem.Activated = false;
                }
                this.Activated = true;
            }
            e.Handled = true;
        }

        private void LayoutRoot_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.activateTileGroup(sender, e);
        }

        /// <summary>
        /// A group can be dragged only while it is activated; otherwise the drag is cancelled
        /// before it starts.
        /// </summary>
        void DragSource_DragStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            if (!this.Activated)
            {
                e.Cancel = true;
            }
            else
            {
                e.DragSource.Opacity = 0.6;
                this.homePageApp.StartDrag();
            }
        }

        /// <summary>
        /// Restores the dragged group's opacity and the margin of the last highlighted target, then
        /// tells the home page that dragging has ended.
        /// </summary>
        void DragSource_DragEnd(object sender, Infragistics.DragDrop.DragDropEventArgs e)
        {
            e.DragSource.Opacity = 1;
            if (this.currentTarget != null)
            {
                UIHelper.ChangeMargin(this.currentTarget, 0.15, new System.Windows.Thickness(0));
                this.currentTarget = null;
            }

            this.homePageApp.EndDrag();
        }

        void DragSource_DragLeave(object sender, Infragistics.DragDrop.DragDropEventArgs e)
        {
            // Leaving the dragged group itself does nothing, since it is never highlighted as a
            // target.
            if (e.DragSource != e.DropTarget)
            {
                if (this.currentTarget != null)
                {
                    UIHelper.ChangeMargin(this.currentTarget, 0.15, new System.Windows.Thickness(0));
                }

                this.currentTarget = null;
            }
        }

        void DragSource_DragOver(object sender, Infragistics.DragDrop.DragDropMoveEventArgs e)
        {
        }

        void DragSource_Drop(object sender, Infragistics.DragDrop.DropEventArgs e)
        {
            // Dropping a group onto itself changes nothing.
            if (e.DragSource != e.DropTarget)
            {
                TileGroup tileGroup = (TileGroup)e.DragSource;
                bool change = false;
                if (e.DropTarget is TileGroup)
                {
                    TileGroup targetGroup = (TileGroup)e.DropTarget;
                    int targetIndex = this.homePageApp.GroupsCanvas.Children.IndexOf(targetGroup);
                    int currentIndex = this.homePageApp.GroupsCanvas.Children.IndexOf(tileGroup);
                    // A group that already sits directly before the target is left where it is.
                    if ((targetIndex - 1) != currentIndex)
                    {
                        // The target's index is read again after the removal, so the dragged group
                        // always lands directly in front of the target. Example: with [A,B,C,D]
                        // and A dropped on C, removing A gives [B,C,D], C is at 1, and the result
                        // is [B,A,C,D].
                        this.homePageApp.GroupsCanvas.Children.Remove(tileGroup);
                        this.homePageApp.GroupsCanvas.Children.Insert(this.homePageApp.GroupsCanvas.Children.IndexOf(targetGroup), tileGroup);
                        change = true;
                    }
                }
                else if (e.DropTarget is System.Windows.Controls.StackPanel && ((System.Windows.Controls.StackPanel)e.DropTarget).Name == "Spacer")
                {
                    // Dropping on the Spacer panel moves the group to the end unless it is already
                    // last.
                    if (this.homePageApp.GroupsCanvas.Children.IndexOf(tileGroup) != (this.homePageApp.GroupsCanvas.Children.Count - 1))
                    {
                        this.homePageApp.GroupsCanvas.Children.Remove(tileGroup);
                        this.homePageApp.GroupsCanvas.Children.Add(tileGroup);
                        change = true;
                    }
                }

                if (change)
                {
                    // After a move the home page is laid out again, and each group's index in
                    // visual order is stored as its sequence.
                    this.homePageApp.Redraw();
                    System.Collections.Generic.List<TileGroup> groups = UIHelper.FindVisualChildren<TileGroup>(this.homePageApp.GroupsCanvas, false);
                    for (int i = 0; i <= groups.Count - 1; i++)
                    {
                        this.homePageApp.Adapter.SetTileGroupSequence(groups[i].GroupID, i);
                    }
                }
            }

        }

        /// <summary>
        /// Pushes a newly entered TileGroup target down by 15 to show where the drop would go. Any
        /// other target is still recorded, so its margin is reset when the drag leaves or ends.
        /// </summary>
        void DragSource_DragEnter(object sender, Infragistics.DragDrop.DragDropCancelEventArgs e)
        {
            if (e.DragSource != e.DropTarget)
            {
                if (this.currentTarget == null || this.currentTarget != e.DropTarget)
                {
                    if (e.DropTarget is TileGroup)
                    {
                        UIHelper.ChangeMargin((System.Windows.FrameworkElement)e.DropTarget, 0.15, new System.Windows.Thickness(0, 15, 0, 0));
                    }
                }

                this.currentTarget = (System.Windows.FrameworkElement)e.DropTarget;
            }
        }

        private void TilesCanvas_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Layout runs only once the home page has loaded, so size changes during start-up do
            // not trigger a full redraw.
            if (this.homePageApp.IsLoaded)
            {
                this.homePageApp.Redraw();
            }
        }

        #endregion

        #region File Drop

        /// <summary>
        /// Stores the tiles' order as it now stands among the canvas children, which is also the
        /// order Redraw places them in.
        /// </summary>
        public void Resequence()
        {
            System.Collections.Generic.List<Tile> tiles = UIHelper.FindVisualChildren<Tile>(this.TilesCanvas, true);
            this.homePageApp.Adapter.ResequenceTiles(tiles);
        }

        /// <summary>
        /// Tile under an external file drag, shown pushed down by a top margin; dropped files are
        /// inserted before it.
        /// </summary>
        Tile dragTargetTile;
        private void OutsideApp_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // The drop indicator is cleared first, whether or not the data holds files.
            if (this.dragTargetTile != null)
            {
                UIHelper.ChangeMargin(this.dragTargetTile, 0.15, new System.Windows.Thickness(0, 0, 0, 0));
            }
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                string[] files = e.Data.GetData(System.Windows.DataFormats.FileDrop, true) as string[];

                foreach (string file in files)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(file);
                    // The extension is lower-cased so that matching does not depend on case.
                    string extension = info.Extension.ToLower();

                    Ice.BO.HomePageDataSet.HomeTileRow row;

                    // A .url file becomes a tile with colour "FaveColor3" and link type "U",
                    // titled and targeted from the parsed link file.
                    if (extension == ".url")
                    {
                        LinkFileInfo linkInfo = new LinkFileInfo(file);
                        row = this.homePageApp.Adapter.AddLinkTile(this.GroupID, "FaveColor3", new TileSize(1, 1), new TileSize(1, 1), linkInfo.Title, linkInfo.Path, "U", "D", "", System.Guid.Empty, -1, null, null, null);
                    }
                    else
                    {
                        string title = "";
                        string linkPath = file;
                        string bgType = "D";
                        string bgImagePath = "";

                        // A .lnk shortcut is resolved to its target, and the extension is taken
                        // from the target, so a shortcut to an image becomes an image tile.
                        if (extension == ".lnk")
                        {
                            LinkFileInfo linkInfo = new LinkFileInfo(file);
                            title = linkInfo.Title;
                            linkPath = linkInfo.Path;

                            info = new System.IO.FileInfo(linkPath);
                            extension = info.Extension.ToLower();
                        }

                        if (extension == ".jpg" ||
                            extension == ".gif" ||
                            extension == ".png" ||
                            extension == ".bmp" ||
                            extension == ".tif")
                        {
                            // Image files get background type "I" and use the file itself as the
                            // background image; their title stays empty unless a shortcut supplied
                            // one.
                            bgType = "I";
                            bgImagePath = linkPath;
                        }
                        else if (title == "")
                        {
                            title = info.Name;
                        }
                        row = this.homePageApp.Adapter.AddLinkTile(this.GroupID, "FaveColor1", new TileSize(1, 1), new TileSize(1, 1), title, linkPath, "P", bgType, bgImagePath, System.Guid.Empty, -1, null, null, null);
                    }

                    Tile newTile = new Tile(this.homePageApp, row);
                    // AddTile places the new tile at the end first; when a tile was hovered, the
                    // new tile is then moved in front of it among the canvas children.
                    this.AddTile(newTile);
                    if (this.dragTargetTile != null)
                    {
                        this.TilesCanvas.Children.Remove(newTile);
                        this.TilesCanvas.Children.Insert(this.TilesCanvas.Children.IndexOf(this.dragTargetTile), newTile);
                    }
                }
                // After all files are added, the new child order is stored, the group is laid out
                // again in that order and the home page redraws.
                this.Resequence();
                this.Redraw();
                this.homePageApp.Redraw();
            }
            this.dragTargetTile = null;
        }

        /// <summary>
        /// Walks from the element under the pointer up the visual tree to the element raising the
        /// event, looking for a Tile to mark as the drop position. The mark moves only when the
        /// tile under the pointer changes. With no tile under the pointer, any mark is cleared.
        /// </summary>
        private void OutsideApp_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (e.OriginalSource is System.Windows.FrameworkElement)
            {
                for (System.Windows.FrameworkElement element = (System.Windows.FrameworkElement)e.OriginalSource; element != (System.Windows.FrameworkElement)e.Source; element = System.Windows.Media.VisualTreeHelper.GetParent(element) as System.Windows.FrameworkElement)
                {
                    if (element is Tile)
                    {
                        if (this.dragTargetTile != null && this.dragTargetTile != (Tile)element)
                        {
                            UIHelper.ChangeMargin(this.dragTargetTile, 0.15, new System.Windows.Thickness(0, 0, 0, 0));
                        }

                        if (this.dragTargetTile == null || this.dragTargetTile != (Tile)element)
                        {
                            this.dragTargetTile = (Tile)element;
                            UIHelper.ChangeMargin(this.dragTargetTile, 0.15, new System.Windows.Thickness(0, 10, 0, 0));
                        }
                        return;
                    }
                }

                if (this.dragTargetTile != null)
                {
                    UIHelper.ChangeMargin(this.dragTargetTile, 0.15, new System.Windows.Thickness(0, 0, 0, 0));
                }
                this.dragTargetTile = null;
            }
        }

        /// <summary>
        /// When a file drag leaves, the hovered tile's margin is reset and it is forgotten, so a
        /// later drop lands at the end.
        /// </summary>
        private void BaseTile_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            if (this.dragTargetTile != null)
            {
                UIHelper.ChangeMargin(this.dragTargetTile, 0.15, new System.Windows.Thickness(0, 0, 0, 0));
            }
            this.dragTargetTile = null;
        }

        #endregion
    }
}
