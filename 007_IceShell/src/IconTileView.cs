/*
 * Holds a vertically scrolling panel of IconTiles, plus a cluster mode that shows three fixed
 * ClusterTile slots filled from the first three icons added. AddIcon builds each tile at the
 * current tileSize and appends it to TileWrapPanel, and the Menu overload fills in the title,
 * image and tag from a menu entry. The up and down buttons drive an AnimatedScroll over Scroller,
 * and resetButtons shows or hides them from the scroll offset and the content height; the
 * scrolling flag keeps it from running while a scroll call is in progress. HasInnerScroller,
 * IsInnerScroller and IsScrolling let drag-drop code ask whether Scroller can still move and, when
 * a drag starts on it, switch it to kinetic scrolling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IceShell.Apps.Controls;
using System.Windows.Media.Animation;
using Infragistics.DragDrop;
using IceShell.Apps.Controls.Touch;


namespace IceShell
{
    /// <summary>
    /// Interaction logic for IconTileView.xaml
    /// </summary>
    public partial class IconTileView : UserControl, IClickableObject
    {
        /// <summary>
        /// Tiles are 65 by 65 unless TileSize is set first; the size is read only when a tile is
        /// added.
        /// </summary>
        private Size tileSize = new Size(65, 65);
        private AnimatedScroll scrollPage;
        private bool scrolling = false;
        private bool ignoreScroll = false;
        public IconTileView()
        {
            InitializeComponent();
            initScroller();
        }
        private void initScroller()
        {
            // ScrollingComplete is hooked so the buttons are evaluated again when the scroller
            // reports that it has finished.
            scrollPage = new AnimatedScroll(this.Scroller, 0.1, 5);
            scrollPage.ScrollingComplete += new EventHandler(scrollPage_ScrollingDone);
        }
        public Size TileSize
        {
            set
            {
                // Tiles already added keep their old size; only later AddIcon calls use the new
                // value.
                tileSize = value;
            }
        }
        public bool IsCluster
        {
            set
            {
                if (value)
                {
                    // Hidden rather than Collapsed, so both panels still take part in layout
                    // whichever one is shown.
                    TileWrapGrid.Visibility = System.Windows.Visibility.Hidden;
                    SmallTilePanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SmallTilePanel.Visibility = System.Windows.Visibility.Hidden;
                    TileWrapGrid.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        public IconTile AddIcon(string title, string imageName, object tag)
        {
            IconTile tile = new IconTile();
            tile.Width = tileSize.Width;
            tile.Height = tileSize.Height;
            tile.Activates = false;
            tile.Cursor = Cursors.Hand;

            tile.Title = title;
            tile.Image = imageName;
            tile.Tag = tag;
            tile.Margin = new Thickness(2);

            TileWrapPanel.Children.Add(tile);
            // The count is read after the add, so the first icon gives 1 and fills ClusterTile1.
            // The second and third fill slots 2 and 3, and the fourth and later appear only in the
            // wrap panel.
            if (TileWrapPanel.Children.Count == 1)
            {
                ClusterTile1.Title = title;
                ClusterTile1.Image = imageName;
                ClusterTile1.Tag = tag;
                ClusterTile1.Cursor = Cursors.Hand;
            }
            if (TileWrapPanel.Children.Count == 2)
            {
                ClusterTile2.Title = title;
                ClusterTile2.Image = imageName;
                ClusterTile2.Tag = tag;
                ClusterTile2.Cursor = Cursors.Hand;

            }
            if (TileWrapPanel.Children.Count == 3)
            {
                ClusterTile3.Title = title;
                ClusterTile3.Image = imageName;
                ClusterTile3.Tag = tag;
                ClusterTile3.Cursor = Cursors.Hand;

            }
            return tile;
        }
        public IconTile AddIcon(Menu form)
        {
            // The menu entry itself becomes the tile's Tag, so a click handler can read it back
            // from the tile.
            return AddIcon(form.MenuDesc, Menu.GetMenuImage32ResourceName(form.GetMenuFormType()), form);
        }
        private void BottomScrollButton_Click(object sender, MouseButtonEventArgs e)
        {
            // While scrolling is true, ScrollChanged events raised by Down skip resetButtons. The
            // buttons are reset once afterwards, and Handled stops the release from bubbling to
            // parent elements.
            this.scrolling = true;
            scrollPage.Down();
            this.scrolling = false;
            resetButtons();
            e.Handled = true;
        }

        private void TopScrollButton_Click(object sender, MouseButtonEventArgs e)
        {
            this.scrolling = true;
            scrollPage.Up();
            this.scrolling = false;
            resetButtons();
            e.Handled = true;
        }
        public void ScrollToTop()
        {

            scrolling = true;
            scrollPage.ScrollToTop();
            scrolling = false;
            resetButtons();
        }

        private void resetButtons()
        {
            if (scrolling)
                return;
            // If the content fits inside the scroller, both buttons are hidden whatever the
            // offset.
            if (TileWrapPanel.ActualHeight > this.Scroller.ActualHeight)
            {
                TopScrollButton.Visibility = System.Windows.Visibility.Visible;
                BottomScrollButton.Visibility = System.Windows.Visibility.Visible;
                // The top button hides within 5 pixels of the top, so an offset of 3 already
                // counts as the top.
                if (Scroller.VerticalOffset <= 5)
                {
                    TopScrollButton.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    TopScrollButton.Visibility = System.Windows.Visibility.Visible;
                }

                // There is a 2-pixel margin: offset 300 plus viewport 200 gives 500, which is more
                // than 501 minus 2, so the bottom button hides for a 501-pixel panel.
                if (Scroller.VerticalOffset + Scroller.ViewportHeight > TileWrapPanel.ActualHeight - 2)
                {
                    BottomScrollButton.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    BottomScrollButton.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                this.TopScrollButton.Visibility = System.Windows.Visibility.Hidden;
                this.BottomScrollButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

            resetButtons();

        }
        void scrollPage_ScrollingDone(object sender, EventArgs e)
        {
            // When ignoreScroll is set, one completion skips the reset, and the flag is cleared
            // either way.
            if (!ignoreScroll)
                resetButtons();
            ignoreScroll = false;
        }

        #region IClickableObject Members

        /// <summary>
        /// The view does nothing when clicked; clicks are handled by the individual tiles'
        /// IconTileClick events.
        /// </summary>
        public void Click(InputEventArgs e)
        {

        }

        #endregion

        #region IClickableObject Members


        public bool IsDraggable()
        {
            return false;
        }

        #endregion

        #region IDraggable Members

        public bool HasInnerScroller()
        {
            // top means content is hidden above and bot means content remains below; with extent
            // 500, viewport 200 and offset 0, top is false and bot is true.
            bool top = this.Scroller.ScrollableHeight > 0 && this.Scroller.VerticalOffset > 0;
            bool bot = this.Scroller.ScrollableHeight > 0 && this.Scroller.VerticalOffset + this.Scroller.ViewportHeight < this.Scroller.ExtentHeight;
            if (top || bot)
                return true;
            else
                return false;
        }

        public bool IsInnerScroller(System.Windows.Controls.ScrollViewer scroller)
        {
            // Scrollers are matched by Name, so any ScrollViewer with the same Name counts as this
            // one.
            if (scroller.Name == this.Scroller.Name)
                return true;
            return false;
        }

        public bool IsScrolling(DragDropStartEventArgs e)
        {
            // Kinetic scrolling is turned on and the mouse is captured only when the drag starts
            // on this Scroller; a null argument or any other source returns false with nothing
            // changed.
            if (e != null)
            {
                if (e.OriginalDragSource is ScrollViewer)
                {
                    ScrollViewer viewer = e.OriginalDragSource as ScrollViewer;
                    if (viewer.Name == this.Scroller.Name)
                    {
                        KineticBehavior.SetHandleKineticScrolling(Scroller, true);
                        Scroller.CaptureMouse();
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
