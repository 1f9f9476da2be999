/*
 * Shows an arrow image that pages a ScrollViewer through AnimatedScroll. The image hides itself
 * when there is nothing left to scroll in its direction. The direction is set by whichever of
 * ScrollUp or ScrollRight was assigned last, because PropertyChanged records Vertical or
 * Horizontal in _scrollDirection. Update recomputes the image's visibility from the viewer's
 * offsets. Click, which runs for a mouse click or a swipe gesture, moves one page the matching
 * way.
 */
namespace IceShell
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ScrollImage.xaml
    /// </summary>
    public partial class ScrollImage : UserControl, IClickableObject
    {
        #region Dependency Properties
        /// <summary>
        /// These are registered as attached properties, so they can be set from markup. All three
        /// route changes through PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.RegisterAttached(
            "ScrollViewer",
            typeof(ScrollViewer),
            typeof(ScrollImage),
            new FrameworkPropertyMetadata((ScrollViewer)null, new PropertyChangedCallback(PropertyChanged)));

        public static readonly DependencyProperty ScrollUpProperty =
            DependencyProperty.RegisterAttached(
             "ScrollUp",
             typeof(bool?),
             typeof(ScrollImage),
             new FrameworkPropertyMetadata((bool?)null, new PropertyChangedCallback(PropertyChanged)));

        public static readonly DependencyProperty ScrollRightProperty =
            DependencyProperty.RegisterAttached(
             "ScrollRight",
             typeof(bool?),
             typeof(ScrollImage),
             new FrameworkPropertyMetadata((bool?)null, new PropertyChangedCallback(PropertyChanged)));
        #endregion

        /// <summary>
        /// Holds Vertical, Horizontal, or null. While it is null, Update hides the image and Click
        /// does nothing.
        /// </summary>
        private string _scrollDirection;

        private const string Vertical = "Vertical";
        private const string Horizontal = "Horizontal";

        /// <summary>
        /// The pager that actually moves the ScrollViewer. It is replaced each time the
        /// ScrollViewer changes.
        /// </summary>
        private AnimatedScroll scrollPage;

        private double _scrollPad;

        private IceShell.Apps.Controls.Touch.GestureTrackerManager _gestureMgr;

        public ScrollImage()
        {
            this.InitializeComponent();

            this.DataContext = this;

            _scrollPad = 50;

            _gestureMgr = new IceShell.Apps.Controls.Touch.GestureTrackerManager(this);
            // A swipe gesture is handled exactly like a click.
            _gestureMgr.Swipe += new IceShell.Apps.Controls.Touch.GestureFinishedEventHandler(ScrollImageCtrl_Tap);
        }

        public bool? ScrollUp
        {
            get { return (bool?)GetValue(ScrollUpProperty); }
            set { SetValue(ScrollUpProperty, value); }
        }

        public bool? ScrollRight
        {
            get { return (bool?)GetValue(ScrollRightProperty); }
            set { SetValue(ScrollRightProperty, value); }
        }

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
            set 
            {
                SetValue(ScrollViewerProperty, value);
                // The pager is rebuilt whenever the scroller is assigned. Click needs it; values
                // set directly on the dependency property rebuild it in PropertyChanged.
                scrollPage = new AnimatedScroll(value, 0.1, 50);
            }
        }

        public double ScrollPad
        {
            set { _scrollPad = value; }
        }

        /// <summary>
        /// Nothing happens until a ScrollViewer is set. After that, the result decides whether the
        /// image is Visible or Collapsed.
        /// </summary>
        public void Update()
        {
            if (ScrollViewer == null)
            { return; }

            bool result;

            if (_scrollDirection == Vertical)
            {
                // Upward: the image shows once the rounded offset is above 0, so an offset of 0.4
                // still hides it. Downward: the image shows while offset plus viewport is less
                // than the extent, for example 100 + 300 < 500.
                result = ScrollUp == true ? ScrollViewer.ScrollableHeight > 0 && Math.Round(ScrollViewer.VerticalOffset) > 0 :
                                            ScrollViewer.ScrollableHeight > 0 && ScrollViewer.VerticalOffset + ScrollViewer.ViewportHeight < ScrollViewer.ExtentHeight;
            }
            else if (_scrollDirection == Horizontal)
            {
                // Only an explicit false selects the left-side test, based on the rounded
                // horizontal offset. true and null use the right-side test.
                result = ScrollRight == false ? ScrollViewer.ScrollableWidth > 0 && Math.Round(ScrollViewer.HorizontalOffset) > 0 :
                                            ScrollViewer.ScrollableWidth > 0 && ScrollViewer.HorizontalOffset + ScrollViewer.ViewportWidth < ScrollViewer.ExtentWidth;
            }
            else
            {
                result = false;
            }
 
            Visibility = result ? Visibility.Visible : Visibility.Collapsed;
        }

        public void Click(InputEventArgs e)
        {
            // Only input that lands on the Image element scrolls. Input on the rest of the control
            // is ignored.
            if (e.OriginalSource is Image)
            {
                if (ScrollViewer != null)
                {
                    if (_scrollDirection == Vertical)
                    {
                        // true pages up, while false or null pages down.
                        if (ScrollUp == true)
                        {
                            scrollPage.Up();
                        }
                        else
                        {
                            scrollPage.Down();
                        }
                    }

                    if (_scrollDirection == Horizontal)
                    {
                        // true pages right, while false or null pages left.
                        if (ScrollRight == true)
                        {
                            scrollPage.Right();
                        }
                        else
                        {
                            scrollPage.Left();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the arrow as a plain click target with no dragging and no scroller inside it.
        /// </summary>
        public bool IsDraggable()
        {
            return false;
        }

        public bool HasInnerScroller()
        {
            return false;
        }

        public bool IsInnerScroller(ScrollViewer scroller)
        {
            return false;
        }

        private static void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScrollImage owner = sender as ScrollImage;

            switch (e.Property.Name)
            {
                case "ScrollUp":
                    // Setting ScrollUp fixes the direction as vertical. Setting ScrollRight
                    // afterwards would switch it to horizontal.
                    owner._scrollDirection = Vertical;
                    break;

                case "ScrollRight":
                    owner._scrollDirection = Horizontal;
                    break;

                case "ScrollViewer":
                    // The pager is rebuilt here too, so a ScrollViewer bound in markup, which
                    // bypasses the CLR setter, still gets a pager.
                    if (owner != null)
                    {
                        owner.scrollPage = new AnimatedScroll(e.NewValue as ScrollViewer, 0.1, 50);
                    }
                    break;
            }
        }

        private void ScrollImageCtrl_Click(object sender, MouseButtonEventArgs e)
        {
            Click(e);
        }

        private void ScrollImageCtrl_Tap(object sender, InputEventArgs e)
        {
            Click(e);
        }
    }
}
