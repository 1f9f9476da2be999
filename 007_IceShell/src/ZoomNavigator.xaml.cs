/*
 * Shows the menu folder tree as a row of ZoomBar columns in ZoomGrid, one per level, with a
 * breadcrumb trail mirroring them. SelectMenu rebuilds the whole chain for a menu ID by searching
 * from the root menu. Clicking a folder adds a bar, and clicking a breadcrumb removes the bars to
 * its right. Scrolling is animated through CurrentHorizontalOffset, whose change callback scrolls
 * the parent ScrollViewer. A removed bar stays in the lists until its scroll animation completes.
 * Each bar's 1-based Index must match its position in zoomBars and ZoomGrid.Children, because
 * removal indexes both lists with Index - 1. The last menu visited is remembered per server and
 * company pair.
 */
namespace IceShell
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for ZoomNavigator.xaml
    /// </summary>
    public partial class ZoomNavigator : BaseMenuNavigator
    {
        /// <summary>
        /// A ScrollViewer's offset can only be changed through ScrollToHorizontalOffset. This
        /// property gives the storyboard something to animate, and OnHorizontalChanged passes each
        /// value on.
        /// </summary>
        public static DependencyProperty CurrentHorizontalOffsetProperty =
            DependencyProperty.Register("CurrentHorizontalOffsetOffset", typeof(Double), typeof(ZoomNavigator), new PropertyMetadata(OnHorizontalChanged));

        // Track the Location of Blades added by users
        int zoomBarIndex;

        // store windows in order of add
        List<ZoomBar> zoomBars;

        // Track the Active Window
        ZoomBar _currentActiveBar;

        // reference to Parent ScrollViewer
        ScrollViewer _parentScroller;

        // suspends Navigation while panning lets the CrumbNav Click event call navigation
        bool _suspendNavigation;

        // figure out where we were when a user switches companies
        Hashtable _companyLastMenuVisited;
        /// <summary>
        /// The key for the session the navigator is currently showing. It is stored in
        /// _companyLastMenuVisited when the session changes.
        /// </summary>
        string _currentCompanyKey;

        public ZoomNavigator()
        {
            // Indexes start at 1. Each new bar takes this value, and removal then uses Index - 1
            // as its list position.
            zoomBarIndex = 1;
            zoomBars = new List<ZoomBar>();

            InitializeComponent();

            _companyLastMenuVisited = new Hashtable();
        }

        /// <summary>
        /// Returns null when there is no active bar or the active bar has no selected folder.
        /// </summary>
        protected override string GetLastSelectedMenu()
        {
            if (_currentActiveBar == null || _currentActiveBar.ActiveFolderMenu == null)
            {
                return null;
            }
            else
            {
                return _currentActiveBar.ActiveFolderMenu.MenuID;
            }
        }

        internal override ViewContents GetContentsView()
        {
            return _parentApp.zoomContents;
        }

        internal override void Init(MainMenuApp parentApp, SessionManager sessionMgr, MenuDataManager menuDataMgr, string initMenuID, string currentContentsView)
        {
            // A repeat Init only switches the contents view and reselects the menu, so the
            // existing bars are reused.
            if (_init)
            {
                GetContentsView().CurrentView = currentContentsView;
                SelectMenu(initMenuID);

                return;
            }

            // The key is set before anything else, so the first session change has a key to store
            // the last menu under.
            _currentCompanyKey = _getCompanyKey(
                sessionMgr.SessionCache.CurrentSession.AppServer,
                sessionMgr.SessionCache.CurrentSession.CompanyID);

            base.Init(parentApp, sessionMgr, menuDataMgr, initMenuID, currentContentsView);

            // The scroller is only known from here on. Before this, every scroll and removal step
            // guarded by it is skipped.
            _parentScroller = _parentApp.MenuScroller;

            SelectMenu(initMenuID);
        }

        internal override void SelectMenu(string menuID, bool showChild = false)
        {
            // Selecting the folder that is already active does nothing.
            if (_currentActiveBar != null && _currentActiveBar.ActiveFolderMenu != null && _currentActiveBar.ActiveFolderMenu.MenuID == menuID)
            {
                return;
            }

            // With no menu ID, a bar for the top-level folders is appended.
            if (menuID == null)
            {
                AddZoomBar(null);
                return;
            }

            // Clears all bars and breadcrumbs so that the chain can be rebuilt from the root.
            Reset();

            // BuildBreadcrumbCollection
            List<Menu[]> hierarchy = new List<Menu[]>();

            //from root menu recurse through menu hierarchy
            // when found add parent and it's child to collection
            ShowChild(ref hierarchy, _menuDataManager.GetRootMenu(), menuID);

            // if hierarchy is empty we didn't find it so we open the top level.
            if (hierarchy.Count == 0)
            {
                AddZoomBar(null);
                return;
            }

            // Navigation is held off for every bar but the last, so the contents view refreshes
            // only once, for the final folder.
            _suspendNavigation = true;

            for (int i = 0; i < hierarchy.Count; i++)
            {
                Menu[] menus = hierarchy[i];
                if (i == hierarchy.Count - 1)
                {
                    _suspendNavigation = false;
                }

                AddZoomBar(menus[0].MenuID, menus[1]);
            }
        }

        private void Reset()
        {
            ZoomGrid.Children.Clear();
            zoomBars.Clear();
            _breadcrumbNav.Clear();
            zoomBarIndex = 1;
        }

        /// <summary>
        /// A depth-first search. Each level on the path inserts its (parent, child) pair at index 0
        /// as the recursion unwinds, so the list ends up in root-first order. If the target is the
        /// root itself, the root is returned with an empty list.
        /// </summary>
        internal Menu ShowChild(ref List<Menu[]> hierarchy, Menu parentMenu, string childMenuID)
        {
            if (parentMenu == null || parentMenu.MenuID == childMenuID)
            {
                return parentMenu;
            }

            foreach (Menu child in parentMenu.Children)
            {
                Menu foundMenu = ShowChild(ref hierarchy, child, childMenuID);
                if (foundMenu != null)
                {
                    hierarchy.Insert(0, new Menu[] { parentMenu, child });
                    return foundMenu;
                }
            }

            return null;
        }

        protected override void _contentsView_ContentsMenuClicked(object sender, Menu menuClicked, Menu parentMenu)
        {
            // Folders open a new bar on the right. Any other item is handed to the base navigator.
            if (menuClicked.IsFolder)
            {
                AddZoomBar(parentMenu.MenuID, menuClicked);
            }
            else
            {
                base._contentsView_ContentsMenuClicked(sender, menuClicked, parentMenu);
            }
        }

        protected override void breadcrumbNav_BreadcrumbClicked(object sender, string ID, object brTag)
        {
            // The ID is the menu ID recorded for a breadcrumb in AddZoomBar, and it identifies the
            // bar showing that folder.
            ZoomBar zoomBar = zoomBars.Where(m => m.ActiveFolderMenu.MenuID == ID).SingleOrDefault();

            ActivateBar(zoomBar);
            NavigateTo(zoomBar.ActiveFolderMenu);
        }

        protected override void SessionMgr_CurrentSessionChanged(object sender, EventArgs e)
        {
            // cache where we were.
            string lastCompanyMenuVisited = GetLastSelectedMenu();
            // The old session's position is saved under the old key before the key is replaced.
            if (_companyLastMenuVisited.ContainsKey(_currentCompanyKey))
            {
                _companyLastMenuVisited[_currentCompanyKey] = lastCompanyMenuVisited;
            }
            else
            {
                _companyLastMenuVisited.Add(_currentCompanyKey, lastCompanyMenuVisited);
            }

            // set where to go after toggle
            _currentCompanyKey = _getCompanyKey(
                _sessionMgr.SessionCache.CurrentSession.AppServer,
                _sessionMgr.SessionCache.CurrentSession.CompanyID);

            // A company seen before reopens where it was left. A new company starts from a reset
            // top-level bar.
            if (_companyLastMenuVisited.ContainsKey(_currentCompanyKey))
            {
                // we have visited this company before go where we were
                SelectMenu(_companyLastMenuVisited[_currentCompanyKey] as string);
            }
            else
            {
                // first time in company force systems management.
                Reset();
                SelectMenu(null);
            }
        }

        public void AddZoomBar(string parentMenuID, Menu menuFolderToSelect = null)
        {
            // The new bar takes the next index, which ties it to the column and list position it
            // is about to occupy.
            ZoomBar zoomBar = new ZoomBar(_menuDataManager.GetMenuFoldersForParent(parentMenuID), parentMenuID, zoomBarIndex, this);

            ZoomGrid.Children.Add(zoomBar);
            Grid.SetRow(zoomBar, 0);
            // Each bar goes one column to the right of the previous children.
            Grid.SetColumn(zoomBar, ZoomGrid.Children.Count - 1);

            // setup prior bar to handle selection changes
            if (_currentActiveBar != null)
            {
                _currentActiveBar.IsActiveBar = false;
                _currentActiveBar = null;
            }

            // scroll once there is more than the first bar
            if (_parentScroller != null && zoomBar.Index > 1)
            {
                // The target is computed before the new bar is added to zoomBars. For example,
                // adding bar 3 scrolls to 2 * 300 = 600.
                AnimateScroll(zoomBars.Count * 300, null);
            }

            // size & select the new bar
            zoomBar.IsActiveBar = true;
            _currentActiveBar = zoomBar;
            zoomBars.Add(zoomBar);

            // The handler is attached before SelectItem runs, so a selection made here can reach
            // NavigateTo. SelectMenu's _suspendNavigation limits that to the last bar.
            zoomBar.ActiveMenuFolderChanged += new ZoomBar.ActiveMenuFolderChangedEventHandler(Zoombar_ActiveMenuFolderChanged);

            if (menuFolderToSelect == null)
            {
                zoomBar.SelectItem(0);
            }
            else
            {
                zoomBar.SelectItem(menuFolderToSelect);
            }

            // A bar with no active folder, such as one whose folder list is empty, gets no
            // breadcrumb.
            if (zoomBar.ActiveFolderMenu != null)
            {
                _breadcrumbNav.AddBreadcrumb(zoomBar.ActiveFolderMenu.MenuID, zoomBar.ActiveFolderMenu.MenuDesc, zoomBar.ActiveFolderMenu);
            }

            zoomBarIndex++;
        }

        public void RemoveZoomBar(ZoomBar barToRemove)
        {
            // The breadcrumb goes at once. The bar itself is removed only when the scroll
            // animation completes.
            if (zoomBars.Count == 0)
            {
                return;
            }

            // remove the crumb
            _breadcrumbNav.RemoveBreadcrumb(barToRemove.ActiveFolderMenu.MenuID);

            // Start animation for scrolling to the left
            if (_parentScroller != null)
            {
                // Scrolls left by the bar's width. For example, offset 900 with a 300-wide bar
                // animates to 600.
                AnimateScroll(_parentScroller.HorizontalOffset - barToRemove.ActualWidth, barToRemove);
            }
        }

        private void AnimateScroll(double ScrollOffset, ZoomBar barToRemove)
        {
            Storyboard sb = new Storyboard();

            DoubleAnimation offsetAni = new DoubleAnimation();
            // Takes 300 ms, or 0 ms when menu animation is off.
            offsetAni.Duration = TimeSpan.FromMilliseconds(UIHelper.ShowMenuAnimation ? 300 : 0);

            offsetAni.From = _parentScroller.HorizontalOffset;
            offsetAni.To = ScrollOffset;

            // remove zoom bar after move is complete
            offsetAni.Completed += (s, _) => scrollAni_Completed(barToRemove);

            Storyboard.SetTarget(offsetAni, this);
            Storyboard.SetTargetProperty(offsetAni, new PropertyPath(ZoomNavigator.CurrentHorizontalOffsetProperty));
            sb.Children.Add(offsetAni);
            // Compose lets several removals started in a row by ActivateBar run together instead
            // of cancelling each other.
            sb.Begin(this, HandoffBehavior.Compose);

            if (barToRemove != null)
            {
                // The bar's collapse animation runs alongside the scroll.
                VisualStateManager.GoToElementState(barToRemove.ZoomBarGrid, "CollapsedState", true);
            }
        }

        private void scrollAni_Completed(ZoomBar barToRemove)
        {
            if (barToRemove == null)
            {
                return;
            }

            barToRemove.ActiveMenuFolderChanged -= new ZoomBar.ActiveMenuFolderChangedEventHandler(Zoombar_ActiveMenuFolderChanged);

            // Index - 1 is the bar's position in both lists. ActivateBar removes the highest index
            // first, so later positions are already gone by the time this runs.
            ZoomGrid.Children.RemoveAt(barToRemove.Index - 1);
            zoomBars.RemoveAt((barToRemove.Index - 1));

            // update current to last bar
            zoomBarIndex = zoomBars.Last().Index + 1;
            _currentActiveBar = zoomBars.Last();
            _currentActiveBar.IsActiveBar = true;

            barToRemove = null;
        }

        private void Zoombar_ActiveMenuFolderChanged(object sender, Menu previousMenu, Menu activeMenu)
        {
            NavigateTo(activeMenu);

            // When previousMenu is null, the contents only navigate. Otherwise the current
            // breadcrumb is replaced with the newly active folder.
            if (previousMenu != null)
            {
                _breadcrumbNav.CurrentLocation = new BreadcrumbItem(activeMenu.MenuID, activeMenu.MenuDesc, activeMenu);
            }
        }

        internal void NavigateTo(Menu currMenu)
        {
            // While SelectMenu is rebuilding bars, the contents view is not refreshed.
            if (_suspendNavigation)
            {
                return;
            }

            _contentsView.Refresh(currMenu);
        }

        /// <summary>
        /// zoomBar.Index is 1-based, so as a list position it points just past zoomBar. For
        /// example, with 4 bars and bar 2 clicked, i goes 3 then 2, removing bars 4 and 3.
        /// </summary>
        internal void ActivateBar(ZoomBar zoomBar)
        {
            // start at the end and work forwards to 1 off current bar
            // which is bar after zoomBar
            for (int i = zoomBars.Count - 1; i >= zoomBar.Index; i--)
            {
                RemoveZoomBar(zoomBars[i]);
            }

            // make bar active
            _currentActiveBar = zoomBar;
            _currentActiveBar.IsActiveBar = true;
        }

        public double CurrentHorizontalOffset
        {
            get
            {
                return (double)this.GetValue(CurrentHorizontalOffsetProperty);
            }

            set
            {
                this.SetValue(CurrentHorizontalOffsetProperty, value);
            }
        }

        /// <summary>
        /// Each animated value scrolls the parent ScrollViewer to that horizontal offset.
        /// </summary>
        static void OnHorizontalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomNavigator)._parentScroller.ScrollToHorizontalOffset((double)e.NewValue);
        }
    }
}
