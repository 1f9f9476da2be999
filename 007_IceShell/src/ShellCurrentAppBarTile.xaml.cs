/*
 * Shows one running app in the app bar as a clickable, draggable tile with the app's snapshot and
 * title, and reports clicks through two events. Gesture-tracker taps and mouse clicks both go
 * through Click, which hit-tests the close image to choose between CloseButtonClick and AppClick.
 * The constructor links the app back to its tile through CurrentBarTile. Selected and Hidden
 * change only the tile border's background and visibility.
 */
using IceShell.Apps.Controls.Touch;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IceShell
{
    /// <summary>
    /// Represents the tiles within the app bar.
    /// <para>BaseApp by default but can act like a ContextApp if clicked on.</para>
    /// </summary>
    public partial class ShellCurrentAppBarTile : UserControl, IClickableObject, IDraggableObject
    {
        /// <summary>
        /// Created in the constructor for this tile; its Tap event is the touch path into Click.
        /// </summary>
        GestureTrackerManager gestureMgr;
        bool selected;
        bool hidden;
        BaseApp appInstance;
        RenderTargetBitmap tileImage;
        public event EventHandler AppClick;
        public event EventHandler CloseButtonClick;

        public ShellCurrentAppBarTile(BaseApp appInstance, RenderTargetBitmap bmp)
        {
            InitializeComponent();
            this.appInstance = appInstance;
            // Gives the app a reference back to this tile. A null app throws here, so appInstance
            // is never null after construction.
            this.appInstance.CurrentBarTile = this;
            this.AppImage.Source = bmp;
            Title.Text = appInstance.Title;
            // The app keyed "home" gets no visible close image, so its tile offers no close
            // action.
            if (this.appInstance.Key == "home")
            {
                this.CloseImage.Visibility = Visibility.Hidden;
            }

            gestureMgr = new GestureTrackerManager(this);
            gestureMgr.Tap += new GestureFinishedEventHandler(AppBarTile_Tap);
        }

        void AppBarTile_Tap(object sender, InputEventArgs e)
        {
            this.Click(e);
            e.Handled = true;
        }

        void AppBarTile_Click(object sender, MouseButtonEventArgs e)
        {
            this.Click(e);
            e.Handled = true;
        }

        /// <summary>
        /// The input position is measured relative to CloseImage. A hit on it raises
        /// CloseButtonClick and any other point raises AppClick. Either event is skipped when
        /// nothing is subscribed.
        /// </summary>
        public void Click(InputEventArgs e)
        {
            // Close button was pressed
            if (VisualTreeHelper.HitTest(this.CloseImage, e.GetPosition(this.CloseImage)) != null)
            {
                if (this.CloseButtonClick != null)
                    this.CloseButtonClick(this, EventArgs.Empty);
            }
            else
            {
                if (this.AppClick != null)
                    this.AppClick(this, EventArgs.Empty);
            }
        }

        public bool Selected
        {
            get { return this.selected; }
            set
            {
                this.selected = value;
                if (this.selected == true)
                {
                    // Uses a resource reference rather than a copied brush, so the highlight
                    // follows later changes to the HighlightColor resource.
                    TileBorder.SetResourceReference(BackgroundProperty, "HighlightColor");
                }
                else
                    this.TileBorder.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        public bool Hidden
        {
            get { return this.hidden; }
            set
            {
                // Hides only the border; Visibility.Hidden keeps its layout space, so the tile
                // still occupies its slot.
                if (value == true)
                    this.TileBorder.Visibility = Visibility.Hidden;
                else
                    this.TileBorder.Visibility = Visibility.Visible;

                this.hidden = value;
            }
        }

        /// <summary>
        /// The Shell instance of the Launcher App of this shell app bar tile.
        /// </summary>
        public BaseApp AppInstance
        {
            get { return this.appInstance; }
        }

        public RenderTargetBitmap Image
        {
            get
            {
                // Until an image is set, reads fall back to the app's current Snapshot; after a
                // set, the stored bitmap is returned.
                if (this.tileImage == null && this.AppInstance != null)
                    return this.AppInstance.Snapshot;
                return this.tileImage;
            }
            set
            {
                this.AppImage.Source = value;
                this.tileImage = value;
            }
        }

        #region IDraggableObject Members

        public bool IsDraggable()
        {
            return true;
        }

        public bool HasInnerScroller()
        {
            return false;
        }

        public bool IsInnerScroller(ScrollViewer scroller)
        {
            return false;
        }

        #endregion

        public void Reset()
        {
            // Goes through the Image setter, so the current snapshot becomes the stored image and
            // the getter stops falling back.
            this.Image = this.AppInstance.Snapshot;
            this.Title.Text = this.AppInstance.Title;
        }
    }
}
