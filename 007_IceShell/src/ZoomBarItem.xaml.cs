/*
 * Renders one folder entry of a ZoomBar with a title and image, and turns a mouse click or touch
 * tap into a ZoomMenuFolderClicked event carrying the item's tag. Its Active dependency property
 * is toggled by the owning bar to mark the selected folder. When menu animation is off, it zeroes
 * the durations of its storyboard timelines as they change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IceShell.Apps.Controls.Touch;
using static IceShell.Apps.Controls.Touch.GestureTrackerManager;

namespace IceShell
{
    public partial class ZoomBarItem : UserControl, IClickableObject
    {
        public delegate void ZoomMenuFolderClickedHandler(object sender, string menuTag);
        public event ZoomMenuFolderClickedHandler ZoomMenuFolderClicked;

        /// <summary>
        /// Registered as an attached property defaulting to false; the Active wrapper reads and
        /// writes it on this item.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty = DependencyProperty.RegisterAttached("Active", typeof(bool), typeof(ZoomBarItem), new FrameworkPropertyMetadata(false));

        GestureTrackerManager _gestureMgr;

        public ZoomBarItem()
        {
            // Setting DataContext before InitializeComponent makes source-less bindings in the
            // XAML resolve against this item.
            this.DataContext = this;

            InitializeComponent();

            // Touch taps arrive through the gesture tracker and mouse clicks through
            // ZoomBarItem_Click; both end in Click.
            _gestureMgr = new GestureTrackerManager(this);
            _gestureMgr.Tap += ZoomBarItem_Tap;
        }

        public string Image
        {
            set { MenuImage.Image = value; }
        }

        public string Title
        {
            set { MenuTitle.Text = value; }
        }

        public bool Active
        {
            get { return (bool)GetValue(ActiveProperty); }
            set { SetValue(ActiveProperty, value); }
        }

        private void ZoomBarItem_Click(object sender, MouseButtonEventArgs e)
        {
            Click(e);
        }

        private void ZoomBarItem_Tap(object sender, InputEventArgs e)
        {
            Click(e);
        }

        #region IClickableObject

        public void Click(InputEventArgs e)
        {
            if (ZoomMenuFolderClicked != null)
            {
                // The tag is passed only if it is a string; any other tag arrives as null.
                ZoomMenuFolderClicked(this, this.Tag as string);
            }
        }

        /// <summary>
        /// Used to determine if the menu user control is draggable.
        /// </summary>
        public bool IsDraggable()
        {
            return false;
        }

        #region IHasInnerScroller Members

        public bool HasInnerScroller()
        {
            return false;
        }

        public bool IsInnerScroller(ScrollViewer scroller)
        {
            return false;
        }

        #endregion

        #endregion

        private void Storyboard_OnChanged(object sender, EventArgs e)
        {
            // With animation on, timelines keep their authored durations.
            if (UIHelper.ShowMenuAnimation)
                return;

            // Change duration to zero deep within the generated storyboards to make animation effectively off.
            // Storyboards are being generated and run, so only way to do this is after storyboard changes.
            if(sender is TimelineCollection collection)
            {
                foreach (Timeline t in (TimelineCollection)sender)
                {
                    // Sealed or frozen timelines are skipped because changing them throws; those
                    // already at zero are left alone.
                    if (!t.IsSealed && !t.IsFrozen && t.Duration != TimeSpan.FromMilliseconds(0))
                    {
                        t.Duration = TimeSpan.FromMilliseconds(0);
                    }
                }
            }
        }
    }
}
