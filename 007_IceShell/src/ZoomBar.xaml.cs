/*
 * Shows one column of menu folders as a stack of ZoomBarItem rows and tracks which folder is
 * active. The constructor builds one auto-height grid row per Menu, tagging each item with its
 * MenuID. Clicking an item first asks the ZoomNavigator to activate this bar if it isn't active.
 * ActivateItem then clears the previous item, marks the new one and raises ActiveMenuFolderChanged
 * with the old and new Menu. SelectItem reaches the same path by index or by Menu. On load the
 * items play a staggered opening animation, and each layout pass links the first inner
 * ScrollViewer to the up and down scroll indicators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace IceShell
{
	/// <summary>
	/// Interaction logic for ZoomBar.xaml
	/// </summary>
    public partial class ZoomBar : UserControl, IClickableObject
    {
        private string _parentMenuID;
        /// <summary>
        /// Set from the chosen item's tag in ActivateItem; null until the first activation.
        /// </summary>
        private string _activeMenuFolderID;
        private List<Menu> _myMenuFolderList;
        private List<ZoomBarItem> _zoomItems;
        private int _myIndex;
        private ZoomNavigator _navigator;
        private bool _isActiveBar;

        private ZoomBarItem _activeZoomBarItem;

        public event ActiveMenuFolderChangedEventHandler ActiveMenuFolderChanged;

        public ZoomBar(List<Menu> MenuFolderList, string parentMenuID, int index, ZoomNavigator navManager)
        {
            _zoomItems = new List<ZoomBarItem>();
            _parentMenuID = parentMenuID;
            _myIndex = index;
            _navigator = navManager;

            // Both InitializeComponent and the list assignment must run before BuildZoomBar, which
            // iterates the list and fills the XAML-defined ZoomBarGrid.
            InitializeComponent();

            _myMenuFolderList = MenuFolderList;

            BuildZoomBar();
        }

        #region Methods

        public int Index { get { return _myIndex; } }

        public bool IsActiveBar { get { return _isActiveBar; } set { _isActiveBar = value; } }

        public ZoomBarItem ActiveZoomBarItem { get { return _activeZoomBarItem; } }

        /// <summary>
        /// Null when no menu matches the active ID; SingleOrDefault throws if two menus share that
        /// ID.
        /// </summary>
        public Menu ActiveFolderMenu
        {
            get
            {
                var query = from m in _myMenuFolderList
                            where m.MenuID == _activeMenuFolderID
                            select m;

                return query.SingleOrDefault();
            }
        }

        private void BuildZoomBar()
        {
            foreach (Menu m in _myMenuFolderList)
            {
                ZoomBarItem zoomItem = new ZoomBarItem();
                zoomItem.Title = m.MenuDesc;
                zoomItem.Tag = m.MenuID;
                zoomItem.ZoomMenuFolderClicked += new ZoomBarItem.ZoomMenuFolderClickedHandler(menuFolderItem_ZoomMenuFolderClicked);

                // Each item gets its own auto-sized row, so the row order follows the menu list
                // and matches positions in _zoomItems.
                ZoomBarGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                _ = ZoomBarGrid.Children.Add(zoomItem);
                Grid.SetRow(zoomItem, ZoomBarGrid.RowDefinitions.Count - 1);
                Grid.SetColumn(zoomItem, 0);

                _zoomItems.Add(zoomItem);
            }
        }

        private void menuFolderItem_ZoomMenuFolderClicked(object sender, string menuTag)
        {
            // An item clicked in an inactive bar first hands activation to the navigator; the item
            // is activated either way.
            if (IsActiveBar == false)
                _navigator.ActivateBar(this);

            ActivateItem((ZoomBarItem)sender);
        }

        private void ActivateItem(ZoomBarItem item)
        {
            // Captured before the active ID changes so the event can report the folder being left.
            Menu previousMenuFolder = ActiveFolderMenu;

            if (_activeMenuFolderID != null)
            {
                // Without a cached item reference, the item to clear is found by matching its tag
                // to the active ID.
                if (_activeZoomBarItem == null)
                {
                    var query = from m in _zoomItems
                                where m.Tag.ToString() == this._activeMenuFolderID
                                select m;

                    ZoomBarItem foundItem = query.SingleOrDefault();
                    foundItem.Active = false;
                }
                else
                {
                    _activeZoomBarItem.Active = false;
                }
            }

            _activeMenuFolderID = item.Tag as string;

            item.Active = true;
            _activeZoomBarItem = item;

            var menuFolderQuery = from m in _myMenuFolderList
                                  where m.MenuID == _activeMenuFolderID
                                  select m;

            Menu activeMenu = menuFolderQuery.SingleOrDefault();

            // Raised on every activation, including re-selecting the current item, where previous
            // and active are the same Menu.
            if (ActiveMenuFolderChanged != null)
                ActiveMenuFolderChanged(this, previousMenuFolder, activeMenu);
        }

        internal void SelectItem(int index)
        {
            // Out-of-range indexes are ignored, so selecting index 0 on an empty bar does nothing.
            if ((index >= 0) && (index < _zoomItems.Count))
            {
                ActivateItem(_zoomItems[index]);
            }
        }

        internal void RunAnimation()
        {
            double translateX = 0;

            for (int i = 0; i < _zoomItems.Count; i++)
            {
                ZoomBarItem item = _zoomItems[i];
                // Offsets accumulate by i times the first item's height, giving start positions 0,
                // -h, -3h, -6h; with h = 40 the fourth item starts at -240.
                if (i > 0)
                    translateX += _zoomItems[0].ActualHeight * i * -1;

                if (item.FindResource("sbOpen") is Storyboard storyboard)
                {
                    (storyboard.Children[0] as DoubleAnimation).From = translateX;
                    // Begun as controllable so SkipToFill can jump to the end state when menu
                    // animation is off.
                    storyboard.Begin(item, HandoffBehavior.SnapshotAndReplace, true);

                    if (!UIHelper.ShowMenuAnimation)
                        storyboard.SkipToFill();
                }
            }
        }

        internal void SelectItem(Menu menu)
        {
            if (_zoomItems.Count > 0)
            {
                var query = from m in _zoomItems
                            where m.Tag.ToString() == menu.MenuID
                            select m;

                ZoomBarItem foundItem = query.SingleOrDefault();

                ActivateItem(foundItem);
            }
        }

        #endregion

        #region IClickableObject

        public void Click(InputEventArgs e)
        {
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
            // Main menu scrollers scroll when the mouse wheel is moved vertically.
            bool hasScrollableContentVert = ZoomBarScroller.ScrollableHeight > 0 && ZoomBarScroller.VerticalOffset > 0;
            // Scrolling counts as available when content lies above or below the viewport; for
            // example, extent 500, viewport 200 and offset 0 leave room below, so this returns
            // true.
            bool hasScrollableContentDown = ZoomBarScroller.ScrollableHeight > 0 && ZoomBarScroller.VerticalOffset + ZoomBarScroller.ViewportHeight < ZoomBarScroller.ExtentHeight;
            if (!(hasScrollableContentVert || hasScrollableContentDown))
                return false;

            return true;
        }

        public bool IsInnerScroller(ScrollViewer scroller)
        {
            if (scroller.Name == "ZoomBarScroller")
                return true;
            else
                return false;
        }

        #endregion

        #endregion
        #region Event Handlers

        private ScrollViewer _Scroller;

        /// <summary>
        /// Handlers get the bar, the previously active Menu (null when none was active) and the
        /// newly active Menu.
        /// </summary>
        public delegate void ActiveMenuFolderChangedEventHandler(object sender, Menu previousMenu, Menu activeMenu);
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Items animate open first, then the active item, if any, is scrolled into view.
			RunAnimation();

			if (ActiveZoomBarItem != null) 
			{
				ActiveZoomBarItem.BringIntoView();	
			}
		}
		
		private void UserControl_LayoutUpdated(object sender, EventArgs e)
		{
			// The first ScrollViewer found is cached; until one exists the handler returns without
			// touching the indicators.
			if (_Scroller == null)
			{
                var viewers = UIHelper.FindVisualChildren<ScrollViewer>(this, true);

                if (viewers.Count == 0) return;


                 _Scroller = viewers[0];
			}

			// Both indicators are pointed at the cached scroller and refreshed on every layout
			// pass.
			imgScrollUp.ScrollViewer = imgScrollDown.ScrollViewer = _Scroller;

			imgScrollUp.Update();
			imgScrollDown.Update();
        }
        #endregion

       
    }
}
