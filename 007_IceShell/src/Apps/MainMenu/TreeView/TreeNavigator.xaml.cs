using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using IceShell.Apps.Controls.Touch;
using IceShell.Apps.MainMenu.Dialogs;
using IceShell.Resources;

namespace IceShell.Apps.MainMenu.TreeView
{
    /// <summary>
    /// TreeNavigator.xaml 
    /// </summary>
    public partial class TreeNavigator : BaseMenuNavigator
    {
        /// <summary>
        /// List of all companies
        /// </summary>
        private ObservableCollection<MenuViewModel> _rootMenu;
        /// <summary>
        /// Key (i.e.: the ID of the menu) of the last selected menu node.
        /// This is the menu ID of the node that was last clicked.
        /// </summary>
        private string _selectedNodeKey;

        /// <summary>
        /// Menu Object of the last selected node. This is the 
        /// contained MenuViewModel object of the node that was last clicked.
        /// </summary>
        private MenuViewModel _selectedNode;

        /// <summary>
        /// Current Root Node of Company Menu
        /// </summary>
        /// <remarks>
        /// This node represents a company ID and will ALWAYS
        /// be loaded.  Switching Job Roles will cause the contents of this
        /// node to change.
        /// </remarks>
        private MenuViewModel _currentCompanyMenu;

        /// <summary>
        /// Current Root Node of Plant Menu
        /// </summary>
        private MenuViewModel _currentPlantMenu;

        /// <summary>
        /// zoom level constant double value
        /// </summary>
        private double _zoomLevel;

        /// <summary>
        /// Touch event handler/conditioner
        /// </summary>
        private GestureTrackerManager _gestureMgr;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNavigator"/> class.
        /// </summary>
        public TreeNavigator()
        {
            // The collection starts with one null slot so the tree has an item before the data
            // manager arrives; the first data manager assignment clears it.
            _rootMenu = new ObservableCollection<MenuViewModel>(new MenuViewModel[1]);
            InitializeComponent();
            DataContext = this;
            // Created after InitializeComponent because MenuTree exists only once the XAML has
            // been loaded.
            _gestureMgr = new GestureTrackerManager(MenuTree);
            _gestureMgr.Tap += new GestureFinishedEventHandler(MenuTree_Tap);
        }

        /// <summary>
        /// Gets or sets the menu data manager.
        /// </summary>
        protected override MenuDataManager MenuDataManager
        {
            set
            {
                // Only the first assignment is taken; later ones are ignored, so the company nodes
                // and root menus are built once per navigator.
                if (_menuDataManager != null)
                {
                    return;
                }

                base.MenuDataManager = value;

                // Company nodes must exist before the root menu is set, since the next step looks
                // up the session's company among them.
                this._loadCompanyNodes(true);
                this._setCompanyAndPlantRootMenu();
            }
        }

        /// <summary>
        /// Tree Node => CompanyID => HasChildren => AppServer, Company, Plant etc.
        /// </summary>
        public ObservableCollection<MenuViewModel> CompanyNodes
        {
            get
            { 
                return _rootMenu;
            }
        }

        /// <summary>
        /// Gets the current menu root.
        /// </summary>
        private MenuViewModel CurrentMenuRoot
        {
            get
            {
                // A plant node, when one matches the session, takes over from the company node as
                // the root that holds the menu tree.
                if (_currentPlantMenu != null)
                {
                    return _currentPlantMenu;
                }

                return this._currentCompanyMenu;
            }
        }

        /// <summary>
        /// _setCompanyAndPlantRootMenu
        /// </summary>
        private void _setCompanyAndPlantRootMenu()
        {
            string appserverURL = _sessionMgr.SessionCache.CurrentSession.AppServer;
            string companyID = _sessionMgr.SessionCache.CurrentSession.CompanyID;
            string plantID = _sessionMgr.SessionCache.CurrentSession.PlantID;

            string key = _getCompanyKey(appserverURL, companyID);
            // Plants are loaded only when the session's company changes, so switching plants
            // within one company reuses the existing children.
            if (_currentCompanyMenu == null || key != _currentCompanyMenu.Key)
            {
                // SingleOrDefault throws if two companies share a key that differs only in case,
                // and returns null if the session company is not listed. Then there is no node to
                // hold the root menu, and nothing is set.
                MenuViewModel menuSelected  = this._rootMenu.Where(r => r.Key.Equals(this._getCompanyKey(appserverURL, companyID), StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                this._currentCompanyMenu = menuSelected;
                if (this._currentCompanyMenu == null)
                {
                    this._currentPlantMenu = null;
                    return;
                }
                this._loadPlantNodes(appserverURL, companyID, this._currentCompanyMenu);
            }

            //It is possible that a company does not have any
            //plants set up. So check this before trying to retrieve
            //the plant menu object.
            if (this._currentCompanyMenu.HasChildren)
            {
                this._currentPlantMenu = this._currentCompanyMenu.Children.Where(r => r.Key.Equals(this._getPlantKey(appserverURL, companyID, plantID), StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
            }
            else
            {
                this._currentPlantMenu = null;
            }

            // The root menu is attached to only one node: the plant when the session has one,
            // otherwise the company with its plant cleared.
            Menu rootMenu = this._menuDataManager.GetRootMenu();
            if (this._currentPlantMenu != null)
            {
                this._currentPlantMenu.MenuNodeInfo.Menu = rootMenu;
            }
            else
            {
                this._currentCompanyMenu.MenuNodeInfo.NodeContext.PlantID = null;
                this._currentCompanyMenu.MenuNodeInfo.Menu = rootMenu;
            }
        }

        /// <summary>
        /// _setCompanyContextFromSession
        /// </summary>
        /// <param name="changeSelect"> bool </param>
        private void _setCompanyContextFromSession(bool changeSelect)
        {
            // Both flags are taken before the root menu is rebuilt, so they describe the context
            // as it was before the session changed.
            bool isCompanyContext = this._currentCompanyMenu != null && this._currentCompanyMenu.Key.Equals(this._getCompanyKey(_sessionMgr.SessionCache.CurrentSession.AppServer, _sessionMgr.SessionCache.CurrentSession.CompanyID), StringComparison.OrdinalIgnoreCase);
            bool isPlantContext = this._currentPlantMenu != null && this._currentPlantMenu.Key.Equals(this._getPlantKey(_sessionMgr.SessionCache.CurrentSession.AppServer, _sessionMgr.SessionCache.CurrentSession.CompanyID, _sessionMgr.SessionCache.CurrentSession.PlantID), StringComparison.OrdinalIgnoreCase);

            // Nothing is rebuilt when the tree already matches the session's company and plant.
            if (isCompanyContext && isPlantContext)
            {
                return;
            }

            this._setCompanyAndPlantRootMenu();
            if (this._currentCompanyMenu == null)
            {
                return;
            }

            if (!isPlantContext && this._currentPlantMenu != null)
            {
                this._selectedNodeKey = this._currentPlantMenu.Key;
                this._selectedNode = this._currentCompanyMenu.ShowChild(this._currentCompanyMenu, this._selectedNodeKey, changeSelect);
                // Assigning HasChildren to itself raises its change notification again so the
                // node's expander is redrawn.
                this._currentPlantMenu.HasChildren = this._currentPlantMenu.HasChildren;
            }
            else if (!isCompanyContext)
            {
                this._selectedNodeKey = this._currentCompanyMenu.Key;
                this._selectedNode = this._currentCompanyMenu.ShowChild(this._currentCompanyMenu, this._selectedNodeKey, changeSelect);
                this._currentCompanyMenu.HasChildren = this._currentCompanyMenu.HasChildren;
            }
        }

        /// <summary>
        /// _loadCompanyNodes
        /// </summary>
        /// <param name="resetTree">bool</param>
        private void _loadCompanyNodes(bool resetTree)
        {
            if (resetTree)
            {
                this._rootMenu.Clear();
            }

            foreach (CompanyData company in this._menuDataManager.Companies)
            {
                // The company node carries the company's current plant in its context, so choosing
                // it switches the session to that plant.
                TreeNodeInfo treeNodeInfo = new TreeNodeInfo(new NodeContext(company.AppserverUrl, company.CompanyID, company.CurPlant));
                treeNodeInfo.Type = NodeTypes.Company;

                // The final true makes the node start with a placeholder child, which lets it show
                // an expander before its plants are loaded.
                MenuViewModel companyMenu = new MenuViewModel(this._getCompanyKey(company.AppserverUrl, company.CompanyID), company.Name, this, treeNodeInfo, null, true);
                companyMenu.Image = GetTreeViewImagePath(NodeTypes.Company);
                this._rootMenu.Add(companyMenu);
            }
        }

        /// <summary>
        /// _loadPlantNodes
        /// </summary>
        /// <param name="appServerUrl">string</param>
        /// <param name="companyID">string</param>
        /// <param name="companyNode">MenuViewModel</param>
        private void _loadPlantNodes(string appServerUrl, string companyID, MenuViewModel companyNode)
        {
            ObservableCollection<PlantData> plants = this._menuDataManager.GetPlantsForCompany(companyID);
            // A company with no plants keeps its placeholder child.
            if (plants.Count == 0)
            {
                return;
            }

            // Plants are added only while the placeholder is still there, so a second call cannot
            // add them twice.
            if (companyNode.HasDummyChild)
            {
                companyNode.RemoveDummyChild();

                foreach (PlantData plant in plants)
                {
                    TreeNodeInfo treeNodeInfo = new TreeNodeInfo(new NodeContext(plant.AppserverUrl, plant.Company, plant.Plant));
                    treeNodeInfo.Type = NodeTypes.Plant;

                    MenuViewModel plantMenu = new MenuViewModel(this._getPlantKey(plant.AppserverUrl, plant.Company, plant.Plant), plant.Name, this, treeNodeInfo, null, false);
                    plantMenu.Image = GetTreeViewImagePath(NodeTypes.Plant);
                    companyNode.Children.Add(plantMenu);
                }
            }
        }

        /// <summary>
        /// manage show child on load complete
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void MenuTree_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._selectedNodeKey != null && this._currentCompanyMenu != null)
            {
                // A remembered key that is not found under the current root falls back to the
                // company node.
                this._selectedNode = CurrentMenuRoot.ShowChild(CurrentMenuRoot, this._selectedNodeKey, true);

                if (this._selectedNode == null)
                {
                    this._selectedNodeKey = this._currentCompanyMenu.Key;
                    this._selectedNode = this._currentCompanyMenu.ShowChild(this._currentCompanyMenu, this._selectedNodeKey, true);
                }

                // When a plant is the root, the company must be expanded too, or the plant would
                // stay hidden.
                if (this.CurrentMenuRoot != this._currentCompanyMenu)
                {
                    this._currentCompanyMenu.Expanded = true;
                }
            }

            // Zoom 1.0 is the XAML default, so only a different saved level needs the animation.
            if (BaseApp.SessionMgr.MenuTreeZoomLevel != 1.0)
            {
                GotoZoomState(BaseApp.SessionMgr.MenuTreeZoomLevel);
            }
        }

        /// <summary>
        /// Select a menu item in the app, but do not show it's contents.
        /// </summary>
        /// <param name="menuID"></param>
        /// <param name="showChild">Whether to also expand the node filled with the contents of the menu</param>
        internal override void SelectMenu(string menuID, bool showChild = false)
        {
            // Choosing the node that is already selected does nothing, even when showChild is
            // requested.
            if (this._selectedNodeKey != null && this._selectedNodeKey == menuID)
            {
                return;
            }

            if (menuID == null)
            {
                this._selectedNodeKey = this._currentCompanyMenu.Key;
            }
            else
            {
                this._selectedNodeKey = menuID;
            }

            if (showChild)
            {
                this._selectedNode = CurrentMenuRoot.ShowChild(CurrentMenuRoot, this._selectedNodeKey, true);
            }
        }

        /// <summary>
        /// GotoZoomLevel
        /// Zoom the menu by manipulating the Zoom Level
        /// using the Storybaord Value defined for this purpose
        /// </summary>
        /// <param name="zoomState"></param>
        internal void GotoZoomState(double zoomState)
        {
            // The new level is recorded before the storyboard runs; a repeat call with the same
            // level skips the animation.
            if (_zoomLevel == zoomState)
            {
                return;
            }

            _zoomLevel = zoomState;

            Storyboard sb = this.FindResource("sbZoom") as Storyboard;
            if (sb != null)
            {
                ((DoubleAnimationUsingKeyFrames)sb.Children[0]).KeyFrames[0].Value = zoomState; // SetValue in code behind.
                ((DoubleAnimationUsingKeyFrames)sb.Children[1]).KeyFrames[0].Value = zoomState; // SetValue in code behind.
                sb.Begin();
            }
        }

        /// <summary>
        /// NavigateTo
        /// </summary>
        /// <param name="currMenu"></param>
        internal void NavigateTo(Menu currMenu)
        {
            _contentsView.Refresh(currMenu);
        }

        /// <summary>
        /// Called after a menu item has been selected, but before any changes have
        /// been made (to the source).
        /// </summary>
        /// <param name="menu">Menu View Model that was selected</param>
        /// <returns>Whether to propagate the change or not</returns>
        internal bool OnBeforeMenuItemSelected(MenuViewModel menu)
        {
            // The session is changed only when the node belongs to another company or plant; when
            // the change is refused, the earlier node is selected again on a later dispatcher pass
            // so it lands after the current selection has finished.
            if (!this.isSameCompanyAndPlant(menu)
                && !_sessionMgr.ChangeSession(
                    this,
                    menu.MenuNodeInfo.NodeContext.AppServerURL,
                    menu.MenuNodeInfo.NodeContext.CompanyID,
                    menu.MenuNodeInfo.NodeContext.PlantID))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this._selectedNode.Selected = true;
                }));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the selection of a tree node.
        /// </summary>
        /// <param name="menu">Menu View Model that was selected</param>
        internal void OnMenuItemSelected(MenuViewModel menu)
        {
            // Deselection also arrives here and is ignored.
            if (menu.Selected)
            {
                this._selectedNodeKey = menu.Key;
                this._selectedNode = menu;

                if (!this.isSameCompanyAndPlant(menu))
                {
                    // The session has already been switched by OnBeforeMenuItemSelected; this
                    // brings the tree's company and plant roots into line with it.
                    this._setCompanyContextFromSession(false);
                }

                Menu newMenu = null;
                //Treat the click of a company/plant node the same as one of
                //it's non-folder children (Show it's subfolders in the contentsView)
                if (menu.MenuNodeInfo.Type == NodeTypes.Company ||
                    menu.MenuNodeInfo.Type == NodeTypes.Plant)
                {
                    newMenu = this.CurrentMenuRoot.MenuNodeInfo.Menu;

                    this._selectedNodeKey = this.CurrentMenuRoot.Key;
                    this._selectedNode = this.CurrentMenuRoot;
                }
                else
                {
                    newMenu = menu.MenuNodeInfo.Menu;
                }

                NavigateTo(newMenu);
                List<MenuViewModel> menuHierachy = menu.GetHierarchy(null);
                // The breadcrumb is rebuilt in full, one entry per node in the hierarchy returned
                // for the clicked node.
                _contentsView.zoomBreadcrumb.Clear();

                foreach (MenuViewModel m in menuHierachy)
                {
                    _contentsView.zoomBreadcrumb.AddBreadcrumb(m.MenuNodeInfo.MenuID ?? m.Key, m.Text, m);
                }

                menu.Expanded = true;
            }
        }

        /// <summary>
        /// just checking same session or not
        /// </summary>
        /// <param name="menuObj"></param>
        /// <returns></returns>
        private bool isSameCompanyAndPlant(MenuViewModel menuObj)
        {
            // A plant node is compared with the company root when the tree has no plant root;
            // folder nodes are compared field by field with the session.
            if ((menuObj.MenuNodeInfo.Type == NodeTypes.Company) ||
                (menuObj.MenuNodeInfo.Type == NodeTypes.Plant && this._currentPlantMenu == null))
            {
                if (menuObj.Key != this._currentCompanyMenu.Key)
                {
                    return false;
                }
            }
            else if (menuObj.MenuNodeInfo.Type == NodeTypes.Plant && this._currentPlantMenu != null)
            {
                if (menuObj.Key != this._currentPlantMenu.Key)
                {
                    return false;
                }
            }
            else if ((menuObj.MenuNodeInfo.NodeContext.AppServerURL != _sessionMgr.SessionCache.CurrentSession.AppServer) ||
                     (menuObj.MenuNodeInfo.NodeContext.CompanyID != _sessionMgr.SessionCache.CurrentSession.CompanyID) ||
                     (menuObj.MenuNodeInfo.NodeContext.PlantID != _sessionMgr.SessionCache.CurrentSession.PlantID))
            {
                return false;
            }

            return true;
        }

        internal string GetCurrentCompany()
        {
            return this._menuDataManager.GetCompanyName(this._sessionMgr.CurrentCompanyID);
        }

        /// <summary>
        /// Gets the last selected menu ID.
        /// </summary>
        /// <returns></returns>
        protected override string GetLastSelectedMenu()
        {
            // The company root counts as no selection, so null is returned rather than its key.
            if (_selectedNodeKey == _currentCompanyMenu.Key)
            {
                return null;
            }

            return _selectedNodeKey;
        }

        /// <summary>
        /// Gets the contents view area.
        /// </summary>
        /// <returns></returns>
        internal override ViewContents GetContentsView()
        {
            return this._parentApp.treeContents;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="parentApp"></param>
        /// <param name="sessionMgr"></param>
        /// <param name="menuDataMgr"></param>
        /// <param name="initMenuID"></param>
        /// <param name="currentContentsView"></param>
        internal override void Init(MainMenuApp parentApp, SessionManager sessionMgr, MenuDataManager menuDataMgr, string initMenuID, string currentContentsView)
        {
            // A repeat Init only restores the view, selection and zoom; the base setup runs once.
            if (_init)
            {
                this.GetContentsView().CurrentView = currentContentsView;
                this.SelectMenu(initMenuID, true);

                if (this._zoomLevel != BaseApp.SessionMgr.MenuTreeZoomLevel)
                {
                    this.GotoZoomState(BaseApp.SessionMgr.MenuTreeZoomLevel);
                }

                return;
            }
            base.Init(parentApp, sessionMgr, menuDataMgr, initMenuID, currentContentsView);

            this.SelectMenu(initMenuID, false);
        }

        /// <summary>
        /// Called when a menu item is selected in the contentsview area.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="menuClicked">Menu</param>
        /// <param name="parentMenu">Menu</param>
        protected override void _contentsView_ContentsMenuClicked(object sender, Menu menuClicked, Menu parentMenu)
        {
            // Folders open in the tree, which then drives the contents view; a folder click with
            // no selected node does nothing.
            if (menuClicked.IsFolder && _selectedNode != null)
            {
                this._selectedNode.ShowChild(_selectedNode, menuClicked.MenuID, true);
            }
            else if (!menuClicked.IsFolder)
            {
                base._contentsView_ContentsMenuClicked(sender, menuClicked, parentMenu);
            }
        }

        /// <summary>
        /// SetBrMenuObject
        /// </summary>
        protected override void breadcrumbNav_BreadcrumbClicked(object sender, string ID, object brTag)
        {
            MenuViewModel menu = brTag as MenuViewModel;
            menu.Selected = true;

            this.NavigateTo(menu.MenuNodeInfo.Menu ?? this.CurrentMenuRoot.MenuNodeInfo.Menu);
        }

        /// <summary>
        /// SessionMgr_CurrentSessionChanged
        /// </summary>
        protected override void SessionMgr_CurrentSessionChanged(object sender, EventArgs e)
        {
            // A change raised by this navigator has already moved the selection, so only the root
            // menus are rebuilt; a change from elsewhere also moves the selection.
            if (sender != this)
            {
                this._setCompanyContextFromSession(true);
            }
            else
            {
                this._setCompanyAndPlantRootMenu();
            }
        }

        #region Touch and navigation handlers

        private void MenuTree_Tap(object sender, InputEventArgs e)
        {
            // A tap reaches this handler on an inner element, so the enclosing TreeViewItem is
            // looked up from it before focusing.
            TreeViewItem item = UIHelper.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject, true);
            if (item != null)
            {
                item.Focus();
            }
        }

        private void MenuTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (MenuTree.SelectedItem != null)
            {
                ScrollViewer scroll = MenuTree.GetScrollViewer();
                var tvi = MenuTree.ItemContainerGenerator.ContainerFromItem(MenuTree.SelectedItem) as TreeViewItem;

                if (tvi != null)
                {
                    // A container that is not in the visual tree cannot be transformed to the
                    // scroll viewer, so it is skipped.
                    if (tvi.Parent != null || VisualTreeHelper.GetParent(tvi) != null)
                    {
                        try
                        {
                            Point p = tvi.TransformToAncestor(scroll).Transform(new Point(0, 0));
                            scroll.ScrollToVerticalOffset(p.Y);
                        }
                        catch (Exception)
                        {
                            // scrolling is best effort - ignore
                        }
                    }
                }
            }
        }

        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            var tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                tvi.BringIntoView();
                tvi.Focus();
                // Marked handled so the Selected event does not bubble on to parent items, which
                // would otherwise scroll and focus as well.
                e.Handled = true;
            }
        }
        #endregion Touch and navigation handlers

        /// <summary>
        /// Gets the image path for the given node type.
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        internal static string GetTreeViewImagePath(NodeTypes nodeType)
        {
            switch (nodeType)
            {
                case NodeTypes.Company:
                    return UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Company-16.png", Controls.ColorTheme.MenuBgColorName, false);
                    
                case NodeTypes.Plant:
                    return UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Plant-16.png", Controls.ColorTheme.MenuBgColorName, false);
                    
                default:
                    return UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Folder-16.png", Controls.ColorTheme.MenuBgColorName, false);
                    
            }
        }

        /// <summary>
        /// Traverses the nodes and marks proper images
        /// </summary>
        internal void TraverseAllNodeImages()
        {
            if (_rootMenu != null)
            {
                TraverseAllNodeImages(_rootMenu);
            }
        }

        /// <summary>
        /// Traverses the node at the specified level.
        /// </summary>
        /// <param name="menuLevel"></param>
        private void TraverseAllNodeImages(ObservableCollection<MenuViewModel> menuLevel)
        {
            foreach (MenuViewModel item in menuLevel)
            {
                if (item != null)
                {
                    // Nodes without node info get the folder image.
                    item.Image = GetTreeViewImagePath(item.MenuNodeInfo == null ? NodeTypes.Folder : item.MenuNodeInfo.Type);
                    if (item.Children != null)
                    {
                        TraverseAllNodeImages(item.Children);
                    }
                }
            }
        }

        /// <summary>
        /// Control the animation and transitions within the Framework.
        /// </summary>
        private void Storyboard_OnChanged(object sender, EventArgs e)
        {
            // With menu animation enabled, the 0.2 second key frames are left as they are.
            if (UIHelper.ShowMenuAnimation)
            {
                return;
            }

            if (sender is TimelineCollection)
            {
                foreach (Timeline timeline in sender as TimelineCollection)
                {
                    // A sealed or frozen timeline cannot be modified, so setting its Duration
                    // would throw.
                    if ((!timeline.IsSealed) && (!timeline.IsFrozen) &&
                        (timeline.Duration != TimeSpan.FromMilliseconds(0)))
                    {
                        // A zero duration makes the zoom apply at once when menu animation is off.
                        timeline.Duration = TimeSpan.FromMilliseconds(0);
                    }
                }
            }
        }
    }
}
