/*
 * A scrollable list control that fills ListGrid with ClickableControl rows, either from key/text
 * pairs (one grid row each, optionally with a bullet image) or from key/panel pairs stacked in a
 * single StackPanel. Each row's Tag holds its key; clickable lists raise ItemClick with that key,
 * while non-clickable lists forward the click to the owning tile. Up and down arrow buttons drive
 * an AnimatedScroll over Scroller, and ResetButtons shows or hides the arrows from the current
 * offset. When an animated scroll finishes, a row that is mostly but not fully visible is brought
 * into view, and ignoreScroll stops the next completion from repeating that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Infragistics.DragDrop;
using IceShell.Apps.Home;

namespace IceShell.Apps.Controls {
    /// <summary>
    /// Interaction logic for ScrollableList.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    public partial class ScrollableList : System.Windows.Controls.UserControl, IClickableObject {

        /// <summary>
        /// Animated scroller built in InitScroller; every constructor calls InitScroller, so it is
        /// set before any scroll button can be used.
        /// </summary>
        AnimatedScroll scrollPage;
        /// <summary>
        /// True only while Up, Down or ScrollToTop is running, so ResetButtons skips the
        /// ScrollChanged events raised during the call.
        /// </summary>
        bool scrolling = false;
        ListImageType imageType = ListImageType.None;
        /// <summary>
        /// Read by BuildList when wiring each row, so it must be set before BuildList runs.
        /// </summary>
        bool isClickable = false;
        /// <summary>
        /// Owning tile that receives clicks from non-clickable lists; only the full constructor
        /// sets it.
        /// </summary>
        Home.Tile theTile = null;
        /// <summary>
        /// Colour name used to resolve the arrow and bullet images and the text foreground; the
        /// parameterless and image-type constructors leave it null.
        /// </summary>
        string tileColor = null;
        /// <summary>
        /// Set just before a row is brought into view and cleared at the next scroll completion, so
        /// that completion skips the snap and the button reset.
        /// </summary>
        bool ignoreScroll = false;

        /// <summary>
        /// The argument is the clicked row's Tag as a string.
        /// </summary>
        public delegate void ItemClickEventHandler(string Key);
        public event ItemClickEventHandler ItemClick;

        public ScrollableList() {
            InitializeComponent();

            InitScroller();
        }

        /// <summary>
        /// tileColor is assigned before InitScroller because the arrow images are resolved with it.
        /// </summary>
        public ScrollableList(bool _isClickable, string tileColor) {
            InitializeComponent();

            this.tileColor = tileColor;
            this.isClickable = _isClickable;

            InitScroller();
        }

        public ScrollableList(ListImageType imageType) {
            InitializeComponent();

            this.imageType = imageType;

            InitScroller();
        }
        /// <summary>
        /// tileColor is set before InitScroller for the arrow images, and isClickable before
        /// BuildList, which reads it when wiring each row.
        /// </summary>
        public ScrollableList(Dictionary<string, string> list, ListImageType imageType, bool isClickable, Home.Tile tile, string tileColor) {
            theTile = tile;
            this.tileColor = tileColor;
            InitializeComponent();

            this.imageType = imageType;

			InitScroller();
			this.isClickable = isClickable;
			BuildList(list);
        }

        /// <summary>
        /// Counts the direct children of ListGrid, so in text mode with bullet images each entry
        /// adds two (image and row), and in panel mode the one StackPanel counts as one.
        /// </summary>
        public int ItemCount {
            get {
                if (ListGrid.Children != null) {
                    return ListGrid.Children.Count;
                }

                return 0;
            }
       }


        private void InitScroller() {

            scrollPage = new AnimatedScroll(Scroller, 0.1, 5.0);
            scrollPage.ScrollingComplete += new EventHandler(scrollPage_ScrollingDone);
            TopScrollImage.Source = new BitmapImage(new Uri(UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Scroll-ArrowUp-19.png", tileColor, false)));
            BottomScrollImage.Source = new BitmapImage(new Uri(UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Scroll-ArrowUp-19.png", tileColor, false)));

        }

        /// <summary>
        /// When a drag starts on this list's own ScrollViewer (matched by name), kinetic scrolling
        /// is switched on and the mouse captured, and true tells the caller to scroll rather than
        /// drag.
        /// </summary>
        public bool IsScrolling(DragDropStartEventArgs e) {
            bool handled = false;
            if (e != null && e.OriginalDragSource is ScrollViewer && ((ScrollViewer)e.OriginalDragSource).Name == this.Scroller.Name) {
                KineticBehavior.SetHandleKineticScrolling(this.Scroller, true);
                this.Scroller.CaptureMouse();
                handled = true;
            }

            return handled;
        }

        /// <summary>
        /// Hit-tests the pointer against the top arrow first and the bottom arrow only if the top
        /// one missed.
        /// </summary>
        public bool IsOverScroller(InputEventArgs e) {
            bool xret = false;
            xret = VisualTreeHelper.HitTest(this.TopScrollButton, e.GetPosition(TopScrollButton)) != null;

            if (!xret) {
                xret = VisualTreeHelper.HitTest(this.BottomScrollButton, e.GetPosition(BottomScrollButton)) != null;
            }
            return xret;


        }


        public void ClearItems() {
            if (this.ListGrid.Children != null) {
                this.ListGrid.Children.Clear();
            }

        }
        /// <summary>
        /// Reuses the first StackPanel found in ListGrid, or creates one in column 1, row 0 of a
        /// new auto-height row.
        /// </summary>
        public void BuildList(Dictionary<string, Panel> panels, bool addToTop) {
            Grid theGrid = this.ListGrid;
            StackPanel stack = null;

            foreach (UIElement e in this.ListGrid.Children) {
                if ((e as StackPanel) != null) {
                    stack = e as StackPanel;
                    break;
                }
            }
            if (stack == null) {
                stack = new StackPanel();
                RowDefinition newRow = new RowDefinition();
                newRow.Height = GridLength.Auto;
                theGrid.RowDefinitions.Add(newRow);
                stack.SetValue(Grid.ColumnProperty, 1);
                stack.SetValue(Grid.RowProperty, 0);

                theGrid.Children.Add(stack);
            }

            // An empty stack forces a full rebuild, so inserting at the top only happens when rows
            // already exist.
            if (stack.Children.Count == 0) {
                addToTop = false;
            }

            if (!addToTop) {
                stack.Children.Clear();
            }

            // Insertion index advances per panel so new rows keep dictionary order above the old
            // ones: existing [X, Y] plus panels A, B gives [A, B, X, Y].
            int shift = 0;
            foreach (KeyValuePair<string, Panel> p in panels) {
                ClickableControl c = new ClickableControl();
                c.Tag = p.Key;
                Panel controlPanel = p.Value;
                c.Content = controlPanel;
                if (addToTop) {
                    stack.Children.Insert(shift++, c);
                } else {
                    stack.Children.Add(c);
                }

                if (this.isClickable) {
                    c.ItemClick += new InputEventHandler(Item_Click);
                    // Hover highlighting is attached to the panel itself, not to the wrapping
                    // ClickableControl.
                    controlPanel.MouseEnter += new MouseEventHandler(Stack_MouseEnter);
                    controlPanel.MouseLeave += new MouseEventHandler(Stack_MouseLeave);
                } else {
                    c.ItemClick += new InputEventHandler(UnClickableItem_Click);
                }
            }

        }


        /// <summary>
        /// Each entry gets its own auto-height row; ndx is that row index, shared by the bullet
        /// image in column 0 and the clickable text in column 1.
        /// </summary>
        public void BuildList(Dictionary<string, string> list) {
            Grid theGrid = this.ListGrid;
            theGrid.Children.Clear();
            int ndx = 0;
            foreach (KeyValuePair<string, string> p in list) {
                string theText = ((string)p.Value);
                ClickableControl c = new ClickableControl();
                c.Tag = p.Key;
                RowDefinition newRow = new RowDefinition();
                newRow.Height = GridLength.Auto;
                theGrid.RowDefinitions.Add(newRow);
                if (this.imageType != ListImageType.None) {
                    Image i = new Image();
                    i.Width = 9;
                    i.Height = 9;
                    string img = "";
                    // Maps the image type to a 9x9 bullet file name; the path is then resolved for
                    // the tile colour.
                    switch (imageType) {
                        case ListImageType.App:
                            img = "List-Apps-9.png";
                            break;
                        case ListImageType.Check:
                            img = "List-Check-9.png";
                            break;
                        case ListImageType.Diamond:
                            img = "List-Diamond-9.png";
                            break;
                        case ListImageType.Bullet:
                            img = "List-Bullet-9.png";
                            break;
                    }
                    string imageFile = UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, img, this.tileColor, false);
                    i.Source = new BitmapImage(new Uri(imageFile));
                    i.SetValue(Grid.ColumnProperty, 0);
                    i.SetValue(Grid.RowProperty, ndx);
                    theGrid.Children.Add(i);
                }

                TextBlock t = new TextBlock();
                t.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                t.Text = theText;

                t.SetResourceReference(TextBlock.StyleProperty, "StandardTextBlock");
                // Text colour is the tile foreground taken from the session's last colour palette
                // for tileColor.
                t.Foreground = (Brush)BaseApp.SessionMgr.LastColorPalette.GetItem(this.tileColor).TileFg;
                t.TextWrapping = TextWrapping.Wrap;

                c.Content = t;
                c.SetValue(Grid.ColumnProperty, 1);
                c.SetValue(Grid.RowProperty, ndx++);

                theGrid.Children.Add(c);

                if (this.isClickable) {
                    c.ItemClick += new InputEventHandler(Item_Click);
                    t.MouseEnter += new MouseEventHandler(TextBlock_MouseEnter);
                    t.MouseLeave += new MouseEventHandler(TextBlock_MouseLeave);
                } else {
                    c.ItemClick += new InputEventHandler(UnClickableItem_Click);
                }
            }
        }


        /// <summary>
        /// Hit-tests at the pointer and climbs the logical Parent chain until a ClickableControl or
        /// this list is reached; returns that row's Tag as text, or null when nothing is hit, no
        /// row is found, or the row has no Tag.
        /// </summary>
        public string GetCurrentItemKey(InputEventArgs e) {
            string xret = null;
            HitTestResult h = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (h != null) {
                if (h.VisualHit != null) {
                    FrameworkElement oParent = (FrameworkElement)h.VisualHit;
                    while (oParent != this && oParent != null) {
                        if (oParent is ClickableControl) {
                            if (oParent.Tag == null) {
                                break;
                            }
                            xret = oParent.Tag.ToString();                            
                            break;
                        }
                        oParent = (FrameworkElement)oParent.Parent;
                    }
                }
            }
            return xret;
        }

        /// <summary>
        /// Same climb as GetCurrentItemKey, but falls back to the visual parent when an element has
        /// no logical Parent; originalEventSource receives the element first hit, even when no row
        /// is found.
        /// </summary>
        public ClickableControl GetCurrentItem(InputEventArgs e, out object originalEventSource) {
            ClickableControl xret = null;
            originalEventSource = null;
            HitTestResult h = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (h != null) {
                if (h.VisualHit != null) {
                    FrameworkElement oParent = (FrameworkElement)h.VisualHit;
                    if (oParent != null) {
                        originalEventSource = oParent;
                        while (oParent != this && oParent != null) {
                            if (oParent is ClickableControl) {
                                xret = oParent as ClickableControl;
                                break;
                            } else {
                                if (oParent.Parent != null) {
                                    oParent = (FrameworkElement)oParent.Parent;
                                } else {
                                    oParent = VisualTreeHelper.GetParent(oParent) as FrameworkElement;
                                }
                            }
                        }
                    }
                }
            }
            return xret;
        }

        private void BringCompleteControlIntoView() {

            foreach (UIElement e in this.ListGrid.Children) {
                ClickableControl c = e as ClickableControl;
                if (c != null) {
                    // Maps the row's bounds into Scroller coordinates and intersects them with the
                    // viewport; Rect.Intersect gives Rect.Empty when the two do not overlap.
                    Rect itemPosition = c.TransformToAncestor(this.Scroller).TransformBounds(new Rect(new Point(0.0, 0.0), c.RenderSize));
                    Rect partial = Rect.Intersect(new Rect(new Point(0.0, 0.0), this.Scroller.RenderSize), itemPosition);
                    if ((partial != Rect.Empty) && (Math.Round(partial.Height, 2) != itemPosition.Height || Math.Round(partial.Width, 2) != itemPosition.Width)) {
                        // Only a row cut at top or bottom (full width shown) with more than 75
                        // percent visible is snapped: a 40-high row showing 32 qualifies since 32
                        // > 30, one showing 28 does not. Only the first such row is handled.
                        if ((partial.Height != itemPosition.Height) && (partial.Width == itemPosition.Width) && ((partial.Height > (.75 * itemPosition.Height)))) {
                            ignoreScroll = true;
                            c.BringIntoView();
                            break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Non-clickable lists pass the click to the owning tile; theTile is only set by the full
        /// constructor, so with the other constructors the click is only marked handled.
        /// </summary>
        private void UnClickableItem_Click(object sender, InputEventArgs e) {
            if (this.theTile != null) {
                this.theTile.Click(e);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Raises ItemClick with the row's key and marks the input handled so it is not routed
        /// further.
        /// </summary>
        private void Item_Click(object sender, InputEventArgs e) {

            ClickableControl cc = ((ClickableControl)sender);
            if (ItemClick != null) {
                ItemClick(cc.Tag.ToString());
            }
            e.Handled = true;
        }

        private void Stack_MouseEnter(object sender, MouseEventArgs e) {
            ((Panel)sender).Background = (SolidColorBrush)this.FindResource("ListHighlight");
        }
        private void Stack_MouseLeave(object sender, MouseEventArgs e) {
            ((Panel)sender).Background = new SolidColorBrush(Colors.Transparent);
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e) {
            ((TextBlock)sender).Background = (SolidColorBrush)this.FindResource("ListHighlight");
        }
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e) {
            ((TextBlock)sender).Background = new SolidColorBrush(Colors.Transparent);
        }



        /// <summary>
        /// scrolling stays true during Down so ScrollChanged cannot recompute the arrows mid-call;
        /// ResetButtons then runs once with the flag cleared.
        /// </summary>
        private void BottomScrollButton_Click(object sender, MouseButtonEventArgs e) {
            scrolling = true;
            this.scrollPage.Down();
            scrolling = false;
            ResetButtons();
            e.Handled = true;
        }

        private void TopScrollButton_Click(object sender, MouseButtonEventArgs e) {
            scrolling = true;
            this.scrollPage.Up();
            scrolling = false;
            ResetButtons();
            e.Handled = true;
        }

        public void ScrollToTop() {
            scrolling = true;
            this.scrollPage.ScrollToTop();
            scrolling = false;
            ResetButtons();
        }

        /// <summary>
        /// Both arrows are hidden when the content fits. Otherwise the top arrow is hidden within 5
        /// units of the top, and the bottom arrow when offset plus viewport passes content height
        /// minus 2: content 300, viewport 100, offset 199 gives 299 &gt; 298, so it is hidden.
        /// </summary>
        private void ResetButtons() {
            if (this.scrolling == true) {
                return;
            }
           
            if (this.ListGrid.ActualHeight > this.Scroller.ActualHeight) {
                this.TopScrollButton.Visibility = Visibility.Visible;
                this.BottomScrollButton.Visibility = Visibility.Visible;
                if (this.Scroller.VerticalOffset <= 5) {
                    this.TopScrollButton.Visibility = Visibility.Hidden;
                } else {
                    this.TopScrollButton.Visibility = Visibility.Visible;
                }

                if ((this.Scroller.VerticalOffset + this.Scroller.ViewportHeight) > (this.ListGrid.ActualHeight - 2)) {
                    this.BottomScrollButton.Visibility = Visibility.Hidden;
                } else {
                    this.BottomScrollButton.Visibility = Visibility.Visible;
                }
            } else {
                this.TopScrollButton.Visibility = Visibility.Hidden;
                this.BottomScrollButton.Visibility = Visibility.Hidden;
            }
        }


        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            ResetButtons();
        }

        /// <summary>
        /// Each completed animated scroll snaps a partly visible row into view and refreshes the
        /// arrows, unless the previous snap set ignoreScroll; the flag is cleared either way.
        /// </summary>
        private void scrollPage_ScrollingDone(object sender, EventArgs e) {
            if (!ignoreScroll) {
                BringCompleteControlIntoView();
                ResetButtons();
            }
            ignoreScroll = false;
        }

        #region IClickableObject Members

        /// <summary>
        /// Left empty; row clicks reach listeners through each ClickableControl's ItemClick.
        /// </summary>
        public void Click(InputEventArgs e) {

        }

        public bool IsDraggable() {
            return false;
        }

        /// <summary>
        /// When ScrollableHeight is above zero, the offset is either above zero or leaves content
        /// below the viewport, so this returns true exactly when the list can scroll at all.
        /// </summary>
        public bool HasInnerScroller() {
            bool xret = false;
            bool bScrollUp = this.Scroller.ScrollableHeight > 0 && this.Scroller.VerticalOffset > 0;
            bool bScrollDown = this.Scroller.ScrollableHeight > 0 && (this.Scroller.VerticalOffset + this.Scroller.ViewportHeight) < this.Scroller.ExtentHeight;
            if (!bScrollUp && !bScrollDown) {
                return xret;
            }
            return true;
        }

        /// <summary>
        /// Matches by name; the list's own ScrollViewer is named Scroller.
        /// </summary>
        public bool IsInnerScroller(System.Windows.Controls.ScrollViewer scroller) {
            if (scroller.Name == "Scroller") {
                return true;
            }
            return false;
        }


        #endregion
    }
}
