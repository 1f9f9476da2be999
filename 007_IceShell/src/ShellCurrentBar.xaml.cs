/*
 * Keeps a horizontal strip of tiles, one per open app keyed by the app's Key, and tracks one of
 * them as CurrentTile. Lookups for Remove, Hide, Show, the next/previous methods and the tooltip
 * go through GetTileIndex, a linear scan of the Tiles panel. Most selection changes go through
 * SelectTile, which clears the old tile's flag, asks the hosting Shell to show the app and then
 * records the new current tile. Remove picks a replacement before it notifies the Shell and
 * TileRemoved listeners, and only then drops the tile from the panel. Taps, mouse clicks and
 * ScrollChanged all end in resetButtons, which sets the scroll arrows from the scroller's offset.
 */
using IceShell.Apps.Controls;
using IceShell.Apps.Controls.Touch;
using Ice.Lib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System;
using System.Windows.Threading;

namespace IceShell
{
    /// <summary>
    /// Interaction logic for ShellCurrentBar.xaml
    /// </summary>
    public partial class ShellCurrentBar : UserControl
    {
        /// <summary>
        /// Raises the Tap events that ShellCurrentBar_Tap uses for the left and right scroll
        /// buttons.
        /// </summary>
        private GestureTrackerManager gestureMgr;
        private bool isOpen = false;
        /// <summary>
        /// True only while a scroll call is running, so that resetButtons skips any ScrollChanged
        /// raised during that call.
        /// </summary>
        private bool scrolling = false;
        private AnimatedScroll scrollPage;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ShellCurrentBar()
        {
            InitializeComponent();

            // Does the paging for the scroll buttons; the two numbers are passed through
            // unchanged.
            scrollPage  = new AnimatedScroll(AppsScroller, 0.1, 50);
            gestureMgr = new GestureTrackerManager(this);
            gestureMgr.Tap += new GestureFinishedEventHandler(ShellCurrentBar_Tap);

            // The palette handler is attached only if a shell exists when the bar is built, so a
            // shell set later does not get this subscription.
            if (UIHelper.ShellApp != null)
            {
                UIHelper.ShellApp.ColorPaletteChanged += ShellApp_ColorPaletteChanged;
            }
            // Loads the arrow images once now; after that only the palette event reloads them.
            this.SetupArrowImage();
        }

        #endregion

        #region Events/Event Handlers

        public event EventHandler<CurrentBarTileArgs> TileAdded;
        public event EventHandler<CurrentBarTileArgs> TileRemoved;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the tile at the given index.
        /// </summary>
        public ShellCurrentAppBarTile this[int index]
        {
            get
            {
                // Casts each child, so every child of Tiles must be a ShellCurrentAppBarTile; Add
                // is the only method here that adds children.
                return (ShellCurrentAppBarTile)Tiles.Children[index];
            }
        }

        /// <summary>
        /// Property indicates whether a tile is being closed or not.
        /// This is used to stop scrolling while removing items.
        /// </summary>
        public bool IsRemoving
        {
            // Set to true for the whole body of Remove, from after the lookup to the end.
            get; set;
        }

        /// <summary>
        /// The shell that hosts the apps.
        /// </summary>
        public Shell ShellApp
        {
            get; set;
        }

        /// <summary>
        /// The currently selected/displayed tile.
        /// </summary>
        public ShellCurrentAppBarTile CurrentTile
        {
            get; private set;
        }

        /// <summary>
        /// Returns whether the current bar is open or not.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
            set
            {
                this.isOpen = value;
                // While the bar is open, the "closed" arrow is the one shown, and the reverse
                // while it is shut.
                if (this.isOpen)
                {
                    this.SlideClosedImage.Visibility = System.Windows.Visibility.Visible;
                    this.SlideOpenImage.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.SlideClosedImage.Visibility = System.Windows.Visibility.Collapsed;
                    this.SlideOpenImage.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Returns how many apps are open.
        /// </summary>
        public int CurrentAppsCount
        {
            get
            {
                return this.Tiles.Children.Count;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether an app with a given key is currently opened.
        /// </summary>
        public bool IsAppOpen(string key)
        {
            // Compares keys with string ==, so the match is exact and case-sensitive.
            return (this.GetTileByKey(key) != null);
        }

        public void CloseAll()
        {
            // Works from the last tile back, and each pass runs a full Remove with reselection.
            // The loop ends only when Remove has taken a tile out, which it does for each key
            // still in the panel.
            while (this.Tiles.Children.Count > 0)
            {
                this.Remove(this[this.Tiles.Children.Count - 1].AppInstance.Key, true);
            }
        }

        /// <summary>
        /// Obtains the tile of the app with the given key.
        /// </summary>
        public ShellCurrentAppBarTile GetTileByKey(string key)
        {
            int index = this.GetTileIndex(key);
            if (index >= 0)
            {
                return this[index];
            }
            return null;
        }

        public ShellCurrentAppBarTile GetNextTile()
        {
            // Needs a CurrentTile; this overload reads its key without a null check.
            return this.GetNextTile(this.CurrentTile.AppInstance.Key);
        }
        public ShellCurrentAppBarTile GetNextTile(string key)
        {
            // Wraps around. With 3 tiles, index 2 gives 0 and index 1 gives 2. A key that is not
            // found also gives index 0, so the method expects at least one tile.
            int currentIndex = this.GetTileIndex(key), otherIndex;
            if (currentIndex < 0)
            {
                otherIndex = 0;
            }
            else if (currentIndex == (this.Tiles.Children.Count - 1))
            {
                otherIndex = 0;
            }
            else
            {
                otherIndex = currentIndex + 1;
            }
            return this[otherIndex];
        }

        public ShellCurrentAppBarTile GetPreviousTile()
        {
            return this.GetPreviousTile(this.CurrentTile.AppInstance.Key);
        }
        public ShellCurrentAppBarTile GetPreviousTile(string key)
        {
            int currentIndex = this.GetTileIndex(key), otherIndex;
            // Index 0 and a key that is not found (-1) both wrap to the last tile. With 3 tiles,
            // index 0 gives 2 and index 2 gives 1.
            if (currentIndex <= 0)
            {
                otherIndex = this.Tiles.Children.Count - 1;
            }
            else
            {
                otherIndex = currentIndex - 1;
            }
            return this[otherIndex];
        }

        public void SelectNextTile()
        {
            this.SelectNextTile(this.CurrentTile.AppInstance.Key);
        }
        public void SelectNextTile(string key)
        {
            this.SelectTile(this.GetNextTile(key));
        }

        public void SelectPreviousTile()
        {
            this.SelectPreviousTile(this.CurrentTile.AppInstance.Key);
        }
        public void SelectPreviousTile(string key)
        {
            this.SelectTile(this.GetPreviousTile(key));
        }

        public void ResetCurrent()
        {
            // Does nothing when no tile has been selected yet or the bar has been emptied.
            if (this.CurrentTile != null)
            {
                this.CurrentTile.Reset();
            }
        }
        public void CloseCurrent()
        {
            if (this.CurrentTile != null)
            {
                this.Remove(this.CurrentTile.AppInstance.Key, true);
            }
        }

        /// <summary>
        /// Remove a Current App item.
        /// </summary>
        /// <param name="key">The Key of the App Instance</param>
        /// <param name="selectAnotherApp">
        /// Whether to select another app or not.
        /// Set this to false when you already have another app open that is about to be selected.
        /// </param>
        public void Remove(string key, bool selectAnotherApp = true)
        {
            ShellCurrentAppBarTile tile = this.GetTileByKey(key);
            if (tile == null)
            {
                return;
            }

            // Reselection runs first, while the removed tile is still in the panel, so the scan
            // below can use its position.
            this.IsRemoving = true;
            if ((tile == this.CurrentTile) &&
                (selectAnotherApp))
            {
                // A Windows app gives focus back to the Shell's current shell app instead of a
                // neighbouring tile.
                if ((tile.AppInstance.IsWinApp) &&
                    (this.ShellApp != null) &&
                    (this.ShellApp.CurrentShellApp != null))
                {
                    // If it's a windows app and there's a shell app further down the stack, select that.
                    this.SelectTile(this.ShellApp.CurrentShellApp.Key);
                }
                else
                {
                    // Example with tiles A(shell) B(win) C(shell) D(win) E(shell). Removing C
                    // skips D and selects E. Removing E finds nothing after it, so lastShellApp
                    // holds C, the last non-Windows tile before E, and C is selected.
                    bool foundIndex = false, newIndexSelected = false;
                    ShellCurrentAppBarTile lastShellApp = null;
                    foreach (ShellCurrentAppBarTile otherTile in this.Tiles.Children)
                    {
                        if (otherTile.AppInstance.Key == key)
                        {
                            // Found the one we're deleting
                            foundIndex = true;
                        }
                        else
                        {
                            if (foundIndex)
                            {
                                // This one follows the one we're deleting, so it is the candidate to select.
                                if (otherTile.AppInstance.IsWinApp)
                                {
                                    // We DO NOT want to select the next app if it is a windows form
                                    // because that would cause a different app to jump in front of their active form. 
                                    continue;
                                }
                                else
                                {
                                    // We found the app, so set this that we found it so 
                                    // we can break from the loop.
                                    newIndexSelected = true;
                                    this.SelectTile(otherTile);
                                    break;
                                }
                            }
                            else
                            {
                                // Last found shell app before the one to be closed.
                                if (!otherTile.AppInstance.IsWinApp)
                                {
                                    lastShellApp = otherTile; 
                                }
                            }
                        }
                    }
                    // If no tile qualifies on either side, for example when every other tile is a
                    // Windows app, the selection is left unchanged.
                    if ((lastShellApp != null) &&
                        (!newIndexSelected))
                    {
                        this.SelectTile(lastShellApp);
                    }
                }
            }

            BaseApp app = tile.AppInstance;
            if (this.ShellApp != null)
            {
                this.ShellApp.Remove(app);
            }
            // Listeners run before the tile leaves the panel, so IsAppOpen and GetTileByKey still
            // find it during the event.
            this.TileRemoved?.Invoke(this, new CurrentBarTileArgs(app));

            // Remove the tile from the bar
            foreach (ShellCurrentAppBarTile t in this.Tiles.Children)
            {
                if (t.AppInstance.Key == key)
                {
                    this.Tiles.Children.Remove(t);
                    break;
                }
            }
            // CurrentTile is cleared only when no tiles remain; otherwise it keeps whatever the
            // reselection above left in it.
            if (this.Tiles.Children.Count == 0)
            {
                this.CurrentTile = null;
            }
            this.IsRemoving = false;
        }

        /// <summary>
        /// Will hide a Current App item.
        /// </summary>
        /// <param name="key">The key of the tile being hidden.</param>
        public void Hide(string key)
        {
            ShellCurrentAppBarTile tile = this.GetTileByKey(key);
            if (tile != null)
            {
                tile.Hidden = true;
                // Nothing moves when CurrentTile is null. The selection moves only for a hidden Windows
                // app that is also the current tile.
                if ((this.CurrentTile != null) &&
                    (this.CurrentTile.AppInstance.Key == tile.AppInstance.Key) &&
                    (tile.AppInstance.IsWinApp) &&
                    (this.ShellApp != null) &&
                    (this.ShellApp.CurrentShellApp != null))
                {
                    this.SelectTile(this.ShellApp.CurrentShellApp.Key);
                }
            }
        }

        public void Show(string key)
        {
            ShellCurrentAppBarTile tile = this.GetTileByKey(key);
            if (tile != null)
            {
                // Unhides the tile and always makes it current and shown, even if another tile was
                // current.
                tile.Hidden = false;
                this.SelectTile(tile);
            }
        }

        /// <summary>
        /// Selects a Tile to bring to the forefront.
        /// </summary>
        /// <param name="key">The key of the tile being selected.</param>
        public void SelectTile(string key)
        {
            ShellCurrentAppBarTile tile = this.GetTileByKey(key);
            if (tile != null)
            {
                this.SelectTile(tile);
            }
        }

        /// <summary>
        /// Order matters: the old tile is unflagged before the new one is flagged and shown.
        /// CurrentTile is updated last, so Shell.Show runs while CurrentTile still holds the
        /// previous tile.
        /// </summary>
        private void SelectTile(ShellCurrentAppBarTile tile)
        {
            if (this.CurrentTile != null)
            {
                this.CurrentTile.Selected = false;
            }
            tile.Selected = true;
            if (this.ShellApp != null)
            {
                this.ShellApp.Show(tile.AppInstance);
            }
            this.CurrentTile = tile;
        }

        /// <summary>
        ///     Adds an app tile to the shell bar.
        /// </summary>     
        public void Add(BaseApp app, bool selected)
        {
            // Adding an existing key creates no second tile and raises no TileAdded event; only
            // the selection step below still runs.
            ShellCurrentAppBarTile tile = this.GetTileByKey(app.Key);
            if (tile == null)
            {
                tile = new ShellCurrentAppBarTile(app, app.Snapshot);
                ColumnDefinition spacer = new ColumnDefinition();
                spacer.Width = GridLength.Auto;

                tile.AppClick += tile_Click;
                tile.CloseButtonClick += tile_CloseButtonClick;
                this.Tiles.Children.Add(tile);

                this.TileAdded?.Invoke(this, new CurrentBarTileArgs(app));
            }

            // Selecting here only moves the Selected flags and CurrentTile; unlike SelectTile, it
            // does not call ShellApp.Show.
            if (selected)
            {
                if (this.CurrentTile != null)
                {
                    this.CurrentTile.Selected = false;
                }
                tile.Selected = true;
                this.CurrentTile = tile;
            }
        }

        #endregion

        #region Event Handlers and Helpers

        /// <summary>
        /// This routine is used to switch the Arrow images when the color palette changes. 
        /// </summary>
        private void ShellApp_ColorPaletteChanged(object sender, EventArgs e)
        {
            this.SetupArrowImage();
        }

        #region Private Methods
        /// <summary>
        /// Show a tooltip over the provided tile. 
        /// Provide a null tile to hide the tooltip.
        /// </summary>
        public void ShowTooltipForTile(ShellCurrentAppBarTile tile, TooltipControl toolTipControl, Action configureTooltipControl = null)
        {
            // A null tile only hides the tooltip, without redrawing it, and leaves the current
            // tile as it is.
            if (tile == null)
            {
                toolTipControl.Hide(false);
                return;
            }
            this.ResetCurrent();

            string count = string.Empty;
            int index = this.GetTileIndex(tile.AppInstance.Key);
            if (index >= 0)
            {
                // Shows the tile's 1-based position out of the total; the second of five tiles
                // reads "2/5". The count stays empty if the key is not in the bar.
                count = (index + 1).ToString() + "/" + this.CurrentAppsCount.ToString();
            }
            toolTipControl.UpdateTooltip(tile.Image, tile.AppInstance.Title, count);
            // Stores the key so that code reacting to the tooltip can find the tile again through
            // GetTileByKey or SelectTile.
            toolTipControl.Tag = tile.AppInstance.Key;
            if (configureTooltipControl != null)
            {
                configureTooltipControl();
            }
            toolTipControl.Show();
        }

        private void tile_Click(object sender, EventArgs e)
        {
            ShellCurrentAppBarTile tile = sender as ShellCurrentAppBarTile;
            if (tile != null)
            {
                this.SelectTile(tile);
                // Selecting from the bar also toggles the bar through the Shell, so ShellApp must
                // be set before tiles can be clicked.
                this.ShellApp.ToggleCurrentBar();
            }
        }

        private void tile_CloseButtonClick(object sender, EventArgs e)
        {
            ShellCurrentAppBarTile tile = sender as ShellCurrentAppBarTile;
            if (tile != null)
            {
                this.Remove(tile.AppInstance.Key, true);
            }
        }

        private void ShellCurrentBar_Tap(object sender, InputEventArgs e)
        {
            if (e.OriginalSource == this.LeftScrollButton)
            {
                // The flag is cleared before resetButtons runs, so the final refresh always
                // happens.
                this.scrolling = true;
                this.scrollPage.Left();
                this.scrolling = false;
                this.resetButtons();
                e.Handled = true;
            }
            else if (e.OriginalSource == this.RightScrollButton)
            {
                this.scrolling = true;
                this.scrollPage.Right();
                this.scrolling = false;
                this.resetButtons();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The mouse path does the same work as the tap path for the right button.
        /// </summary>
        private void RightScrollButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.scrolling = true;
            this.scrollPage.Right();
            this.scrolling = false;
            this.resetButtons();
            e.Handled = true;
        }

        private void LeftScrollButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.scrolling = true;
            this.scrollPage.Left();
            this.scrolling = false;
            this.resetButtons();
            e.Handled = true;
        }

        private void resetButtons()
        {
            if (this.scrolling)
            {
                return;
            }

            // The arrows appear only when the tiles are wider than the scroller; otherwise they
            // are Hidden, which keeps their layout space.
            if (this.Tiles.ActualWidth > this.AppsScroller.ActualWidth)
            {
                LeftScrollButton.Visibility = RightScrollButton.Visibility = System.Windows.Visibility.Visible;

                // Uses a 5-pixel tolerance. With the tiles 800 wide and a viewport of 500, an
                // offset of 4 disables Left, and an offset of 296 gives 796 > 795, which disables
                // Right.
                if (this.AppsScroller.HorizontalOffset <= 5)
                {
                    LeftScrollButton.Opacity = 0.3;
                    LeftScrollButton.IsEnabled = false;
                }
                else
                {
                    LeftScrollButton.Opacity = 0.9;
                    LeftScrollButton.IsEnabled = true;
                }

                if ((this.AppsScroller.HorizontalOffset + this.AppsScroller.ViewportWidth) > (this.Tiles.ActualWidth - 5))
                {
                    RightScrollButton.Opacity = 0.3;
                    RightScrollButton.IsEnabled = false;
                }
                else
                {
                    RightScrollButton.Opacity = 0.9;
                    RightScrollButton.IsEnabled = true;
                }
            }
            else
            {
                LeftScrollButton.Visibility = RightScrollButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void AppsScroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.resetButtons();
        }

        #endregion

        private int GetTileIndex(string key)
        {
            // Returns the first match; Add never inserts a second tile with the same key.
            for (int t = 0; t < this.Tiles.Children.Count; t++)
            {
                if (this[t].AppInstance.Key == key)
                {
                    return t;
                }
            }
            return -1;
        }

        internal void SetupArrowImage()
        {
            // The image is resolved from the ShellBarsColor palette entry, so this must run again
            // after each palette change.
            string imagePath = UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Scroll-ArrowUp-19.png",
                                                                         "ShellBarsColor", false);
            // Both arrow images share one source; the XAML side must set any difference in
            // direction between them.
            this.SlideOpenImage.Source = new BitmapImage(new Uri(imagePath));
            this.SlideClosedImage.Source = new BitmapImage(new Uri(imagePath));
        }
        #endregion
    }
}
