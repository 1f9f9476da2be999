using static Ice.Core.Session;
using Ice.Lib;
using IceShell.Apps.Home;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Diagnostics;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Web;
using W = System.Windows;
using WF = System.Windows.Forms;
using EO.WebBrowser;
using EO.WinForm;
using Resx = IceShell.Resources.Strings;

namespace IceShell.Apps.HomePageWeb
{
    /// <summary>
    /// Interaction logic for HomePageWebApp.xaml
    /// </summary>
    public partial class HomePageWebApp : BaseApp, IHWnd, IWebHomePage
    {
        public const string KEY = "homeweb";
        /// <summary>
        /// The home page cannot be closed by the user.
        /// </summary>
        public override bool AllowUserClose { get { return false; } }
        public override string Key { get { return KEY; } }

        private HomeShellCommunicator homeShellCommunicator;
        private int loadCounter = 0;
        private bool loaded = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public HomePageWebApp()
        {
            InitializeComponent();
            this.WebControl.WebView.LoadCompleted += WebView_LoadCompleted;
            this.WebControl.WebView.LoadFailed += WebView_LoadFailed;
            this.WebControl.WebView.NeedClientCertificate += WebView_NeedClientCertificate;
            this.WebControl.WebView.NewWindow += WebView_NewWindow;
            this.homeShellCommunicator = new HomeShellCommunicator(this, SessionMgr, this);
            // Loading starts only after the load handlers are attached, so a fast completion is
            // not missed.
            LoadUrl();
        }

        /// <summary>
        /// Home page fully loaded handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void HomePageWebApp_Loaded(object sender, RoutedEventArgs e)
        {
            // All three start together after 500 ms and run in the order they were scheduled.
            UIHelper.SetTimeout(500, ShellApp.AfterLoadHomePage);
            // NOTE: Wait till HomePage app is fully loaded so that crashes on startup will indicate the right app.
            UIHelper.SetTimeout(500, SessionMgr.LaunchStartupManager);
            UIHelper.SetTimeout(500, ShellApp.LaunchWinForms);
        }

        /// <summary>
        /// Loads the home page Url into the WebView
        /// </summary>
        private void LoadUrl()
        {
            try
            {
                this.WebControl.WebView.LoadUrl(GetHomepageUrl(SessionMgr));
            }
            catch
            {
                //Note: Exception thrown by WebControl webview intermittently for unknown reason.
            }
        }

        /// <summary>
        /// Gets the home page url
        /// </summary>
        /// <param name="sessionManager">Session manager</param>
        /// <returns>Url to home page</returns>
        private static string GetHomepageUrl(SessionManager sessionManager)
        {
            var builder = new UriBuilder(sessionManager.HomePageUrl + "/#/embed");
            // Parsing an empty string gives the collection type whose ToString URL-encodes names
            // and values. A plain NameValueCollection would not be encoded that way.
            var queryParameters = HttpUtility.ParseQueryString(string.Empty);
            SetAuthorizationTokenParameter(queryParameters, sessionManager);
            SetLicenceTypeParameter(queryParameters);
            return builder.Uri.ToString() + "?" + queryParameters.ToString();
        }

        private static void SetLicenceTypeParameter(NameValueCollection queryParameters)
        {
            string licenceType = null;
            LicenseType currentLicenseType = SessionMgr.LicenseType;
            if (currentLicenseType == LicenseType.Kinetic)
            {
                licenceType = "TE";
            }
            else if (currentLicenseType == LicenseType.CSM)
            {
                licenceType = "CRM";
            }

            // License types other than Kinetic and CSM add no licenseType parameter.
            if (licenceType != null)
            {
                queryParameters["licenseType"] = licenceType;
            }
        }

        private static void SetAuthorizationTokenParameter(NameValueCollection queryParameters, SessionManager sessionManager)
        {
            LoginTokenInformation loginTokenInformation = sessionManager.HomePageTokenInfo;
            // The token travels in the URL, so it appears wherever the full URL is shown or
            // logged.
            queryParameters["token"] = loginTokenInformation.TokenValue;
        }

        /// <summary>
        /// Show the webcontrol if page is fully loaded
        /// </summary>
        private void ShowWebControl()
        {
            // Each call starts its own timer. The timer stops only on the tick that finds loaded
            // set.
            var t = new DispatcherTimer();
            t.Interval = TimeSpan.FromMilliseconds(300);
            t.Tick += (s, a) =>
            {
                if (this.loaded)
                {
                    t.Stop();
                    // In WPF a NaN width or height means automatic size, so clearing the margin
                    // and size lets the control fill its container.
                    this.WebControl.Margin = new Thickness(0, 0, 0, 0);
                    this.WebControl.Width = double.NaN;
                    this.WebControl.Height = double.NaN;

                    ShellApp.HideSpinner(true);
                }
                else
                {
                    // Shows the page once its URL ends with "home", or after ten misses. At 300 ms
                    // per tick the counter reaches 10 on the tenth tick, the eleventh sets loaded
                    // and the twelfth reveals the control, about 3.6 s in all. loaded and
                    // loadCounter are shared by every timer this method starts and are never
                    // reset, so after the first reveal a later load is shown on its first tick.
                    if (this.WebControl.WebView.Url.ToLower().EndsWith("home") || this.loadCounter == 10)
                    {
                        this.loaded = true;
                    }
                    else
                    {
                        this.loadCounter++;
                    }
                }
            };
            t.Start();
        }

        #region WebView Events/Handlers

        private void WebView_NeedClientCertificate(object sender, NeedClientCertificateEventArgs e)
        {
            // No client certificate is ever offered. The request proceeds without one.
            e.ContinueWithoutCertificate();
        }

        /// <summary>
        /// Page load completed handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebView_LoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            ShowWebControl();
        }

        private void WebView_LoadFailed(object sender, LoadFailedEventArgs e)
        {
            // After reporting the failure the control is still revealed, so the spinner is hidden.
            LormevexMessageBox.Show(Resx.EHP_LoginErr_Basic(e.ErrorMessage));
            ShowWebControl();
        }

        /// <summary>
        /// Created popup window for homepage
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event arguments</param>
        private void WebView_NewWindow(object sender, NewWindowEventArgs e)
        {
            // A popup with a target URL opens in the external browser. One without a URL is hosted
            // here, using the WebView supplied by the event.
            if (!string.IsNullOrEmpty(e.TargetUrl))
            {
                UIHelper.OpenWebAddressExternally(e.TargetUrl);
            }
            else
            {
                // Accepted must be set, or the new WebView supplied by the event is not kept.
                e.Accepted = true;

                var webControl = new WebControl();
                var popupForm = new System.Windows.Forms.Form();

                // A size the page did not request falls back to the main control's current
                // rendered size.
                double newWindowWidth = !e.Width.HasValue ? this.WebControl.RenderSize.Width : e.Width.Value;
                double newWindowHeight = !e.Height.HasValue ? this.WebControl.RenderSize.Height : e.Height.Value;

                // Convert.ToInt32 rounds half to even, so a width of 800.5 becomes 800.
                popupForm.ClientSize = new System.Drawing.Size(Convert.ToInt32(newWindowWidth), Convert.ToInt32(newWindowHeight));
                popupForm.Controls.Add(webControl);
                popupForm.FormClosed += PopupForm_Closed;
                webControl.Dock = DockStyle.Fill;
                webControl.WebView = e.WebView;//attach our WebView to the WebControl 

                // Popups opened from a popup take the same path.
                webControl.WebView.NewWindow += WebView_NewWindow;
                popupForm.Show();
            }
        }

        private void PopupForm_Closed(object sender, EventArgs e)
        {
            ((WebControl)((WF.Form)sender).Controls[0]).WebView.Destroy();
        }
        #endregion

        #region IWebHomePage
        /// <summary>
        /// Send message to the HomePage to change company context
        /// </summary>
        /// <param name="newCompanyId">new company Id (Name)</param>
        /// <param name="newCompanyName">new company name (Description)</param>
        /// <param name="newPlantId">new plant Id</param>
        /// <param name="newPlantName">new desceiption</param>
        public void ChangeCompanyOnHomePage(string newCompanyId, string newCompanyName, string newPlantId, string newPlantName)
        {
            this.homeShellCommunicator.ChangeCompanyOnHomePage(newCompanyId, newCompanyName, newPlantId, newPlantName);
        }

        /// <summary>
        /// Send javascript message to HomePage
        /// </summary>
        /// <param name="action">string action</param>
        /// <param name="args">string arguments</param>
        /// <returns>object returned</returns>
        public object PostMessageToHomePage(string action, string args)
        {
            // Only action is escaped. args is inserted raw and must already be a valid JavaScript
            // expression, such as a JSON object. The '*' target origin posts to the page whatever
            // its origin.
            var js = @"window.postMessage({source: 'shell',action: '" + HttpUtility.JavaScriptStringEncode(action) + "',args: " + args + "}, '*');";
            return this.WebControl.WebView.EvalScript(js);
        }

        /// <summary>
        /// Register a javascript function with EO
        /// </summary>
        /// <param name="jsFunctionName">name of function to register with window</param>
        /// <param name="handler">pointer to the function</param>
        public void RegisterJavascriptFunction(string jsFunctionName, EO.WebBrowser.JSExtInvokeHandler handler)
        {
            this.WebControl.WebView.RegisterJSExtensionFunction(jsFunctionName, handler);
        }

        public void RegisterJavascriptFunction(string jsFunctionName, Func<object, object[], object> handler)
        {
            this.WebControl.WebView.RegisterJSExtensionFunction(jsFunctionName, (sender, jsExtInvokeArgs) =>
                jsExtInvokeArgs.ReturnValue = handler(sender, (object[])jsExtInvokeArgs.Arguments));
        }

        /// <summary>
        /// Evaluate javascript code
        /// </summary>
        /// <param name="code">code to run as a string</param>
        /// <returns>object returned</returns>
        public object EvaluateJavascript(string code)
        {
            return this.WebControl.WebView.EvalScript(code);
        }

        /// <summary>
        /// Notify the Homepage that a Progress window has closed.
        /// </summary>
        /// <param name="menuID">the menuID</param>
        /// <param name="program">the program</param>
        public void NotifyFormClosed(string menuID, string program)
        {
            this.homeShellCommunicator.NotifyFormClosed(menuID, program);
        }

        /// <summary>
        /// Notify home page that favorites has changed
        /// </summary>
        public void NotifyFavoritesChanged()
        {
            this.homeShellCommunicator.NotifyFavoritesChanged();
        }

        /// <summary>
        /// Add a form tile
        /// </summary>
        /// <param name="groupID">ID of group</param>
        /// <param name="groupTitle">Title of group</param>
        /// <param name="color">color of tile</param>
        /// <param name="title">tile title</param>
        /// <param name="path">menu item path</param>
        public void AddFormLinkTile(int groupID, string groupTitle, string color, string title, string path, string appServer, string company, string plant, System.Guid imageRowId)
        {
            this.homeShellCommunicator.AddFormLinkTile(groupID, groupTitle, color, title, path, appServer, company, plant, imageRowId);
        }

        /// <summary>
        /// Get available group ids on home screen
        /// </summary>
        /// <param name="callback">callback action with groups and default group as parameters</param>
        public void RequestGroups(Action<Dictionary<int, string>, int?> callback)
        {
            this.homeShellCommunicator.RequestGroups(callback);
        }
        #endregion
        #region Snapshot
        /// <summary>
        /// Gets a snapshot of home page web view
        /// </summary>
        public override RenderTargetBitmap Snapshot
        {
            get { return UIHelper.CaptureBrowserBitmap(this.WebControl); }
        }

        /// <summary>
        /// Gets the Image control inside the ContentPanel
        /// </summary>
        public System.Windows.Controls.Image GetContentImage()
        {
            return this.ImageContentPanel;
        }

        /// <summary>
        /// Gets the Content Panel that may be snapshot
        /// </summary>
        /// <returns>Parent panel</returns>
        public Grid GetContentPanel()
        {
            return this.ContentPanel;
        }
        #endregion
    }
}
