using System;
using System.Windows.Controls;

namespace IceShell
{
    /// <summary>
    /// Base of the main menu's navigators (zoom bars and tree). It joins a navigator to its main
    /// menu app, the session manager, the menu data and the contents view with its breadcrumb:
    /// clicks in the contents view launch programs, breadcrumb clicks and session changes are
    /// handed to the navigator.
    /// </summary>
    public class BaseMenuNavigator : UserControl, IDisposable
    {
        protected bool _init;
        protected MainMenuApp _parentApp;
        protected SessionManager _sessionMgr;
        protected MenuDataManager _menuDataManager;
        protected ViewContents _contentsView;
        protected BreadcrumbNavigator _breadcrumbNav;

        /// <summary>
        /// The view this navigator shows ("ZoomView" or "TreeView").
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// True while this navigator is the one shown by the main menu.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// The menu folder selected last, or null at the top level.
        /// </summary>
        public string CurrentMenuID
        {
            get { return GetLastSelectedMenu(); }
        }

        protected virtual MenuDataManager MenuDataManager
        {
            get { return _menuDataManager; }
            set { _menuDataManager = value; }
        }

        /// <summary>
        /// Joins the navigator to its app and data; runs its setup once.
        /// </summary>
        internal virtual void Init(MainMenuApp parentApp, SessionManager sessionMgr, MenuDataManager menuDataMgr, string initMenuID, string currentContentsView)
        {
            _parentApp = parentApp;
            _sessionMgr = sessionMgr;

            _contentsView = GetContentsView();
            _contentsView.CurrentView = currentContentsView;
            _contentsView.ContentsMenuClicked += _contentsView_ContentsMenuClicked;

            _breadcrumbNav = _contentsView.zoomBreadcrumb;
            _breadcrumbNav.BreadcrumbClicked += breadcrumbNav_BreadcrumbClicked;

            MenuDataManager = menuDataMgr;

            _sessionMgr.CurrentSessionChanged += SessionMgr_CurrentSessionChanged;
            _init = true;
        }

        internal virtual ViewContents GetContentsView()
        {
            return null;
        }

        internal virtual void SelectMenu(string menuID, bool showChild = false)
        {
        }

        protected virtual string GetLastSelectedMenu()
        {
            return null;
        }

        /// <summary>
        /// A program clicked in the contents view is launched in the shell.
        /// </summary>
        protected virtual void _contentsView_ContentsMenuClicked(object sender, Menu menuClicked, Menu parentMenu)
        {
            if (menuClicked == null || menuClicked.IsFolder)
            {
                return;
            }

            WinFormsManager.LaunchWinFormHostApp(_parentApp, menuClicked.MenuRow, true, null, null, null, null, null, null);
        }

        protected virtual void breadcrumbNav_BreadcrumbClicked(object sender, string ID, object brTag)
        {
        }

        protected virtual void SessionMgr_CurrentSessionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lets go of the contents view, breadcrumb and session manager events.
        /// </summary>
        public void Dispose()
        {
            if (!_init)
            {
                return;
            }

            _contentsView.ContentsMenuClicked -= _contentsView_ContentsMenuClicked;
            _breadcrumbNav.BreadcrumbClicked -= breadcrumbNav_BreadcrumbClicked;
            _sessionMgr.CurrentSessionChanged -= SessionMgr_CurrentSessionChanged;
            _init = false;
        }

        /// <summary>
        /// Key of a company node: its app server and company.
        /// </summary>
        protected string _getCompanyKey(string appServer, string companyID)
        {
            return appServer + "|" + companyID;
        }

        /// <summary>
        /// Key of a plant node: its app server, company and plant.
        /// </summary>
        protected string _getPlantKey(string appServer, string companyID, string plantID)
        {
            return appServer + "|" + companyID + "|" + plantID;
        }
    }
}
