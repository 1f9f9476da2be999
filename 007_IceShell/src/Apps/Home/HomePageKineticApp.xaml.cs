using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ice.Lib.Framework;
using EO.WebBrowser;
using System.Web;
using System.Windows.Forms;
using Ice.Lib.Framework.Bridge;
using IceShell.Resources;
using Ice.Lib.Framework.Bridge.ClientBehavior;
using Ice.Lib.UI;
using Ice.Config;
using Ice.Lib;
using IceShell.Apps.DataDiscovery;
using IceShell.Apps.Help;

namespace IceShell.Apps.Home
{
	/// <summary>
	/// Interaction logic for HomePageKineticApp.xaml
	/// </summary>
	public partial class HomePageKineticApp : BaseApp, IHWnd, HomePageWeb.IWebHomePage
	{
		public const string KEY = "homekinetic";
		public override string Key
		{
			get { return KEY; }
		}

		public override RenderTargetBitmap Snapshot
		{
			get { return null; }
		}

		public override string Title
		{
			get { return string.Empty; }
		}

		public override bool AllowUserClose
		{
			get { return false; } //It is too dangerous to allow users to close Home page since ShellApp has special behavior concerning it, so do not allow it
		}

		private const string homeShellSource = "homeshell";

		private readonly WebView eoWebView;
		private readonly WebBridgeCommunicator webBridgeCommunicator;
		private SessionManager sessionMgr;
		private Ice.Core.Session subscribedSession;

		private Ice.Core.Session currentSession => sessionMgr.SessionCache.CurrentSession; // need to get current session; the session instance changes with change of user

		public HomePageKineticApp(string additionalKey = null)
		{
			InitializeComponent();

			WebControl.SetUserAgentInHeader = false;
			eoWebView = WebControl.EOBrowserControl.WebView;

			WebControl.LoadCompleted += WebControl_LoadCompleted;
			WebControl.LoadFailed += WebControl_LoadFailed;
			WebControl.NeedClientCertificate += WebControl_NeedClientCertificate;
			WebControl.HandleDestroyed += WebControl_HandleDestroyed;
			WebControl.NewWindowOpened += WebControl_NewWindowOpened;
			
			sessionMgr = SessionMgr;
			RegisterSessionManagerEvents();

			webBridgeCommunicator = AppCommunicator.CreateWebBridgeCommunicator(currentSession, WebControl, true, true);
			webBridgeCommunicator.ClientBehaviorProvider.ClientActionRequired += ClientBehaviorProvider_ClientActionRequired;
			webBridgeCommunicator.ClientBehaviorProvider.GlobalClientActionRequired += ClientBehaviorProvider_GlobalClientActionRequired;
			webBridgeCommunicator.ClientBehaviorProvider.ClientDataRequested += ClientBehaviorProvider_ClientDataRequested;

			LoadUrl(additionalKey);
		}

		public override void AppClosing()
		{
			if (WebControl != null)
			{
				WebControl.LoadCompleted -= WebControl_LoadCompleted;
				WebControl.LoadFailed -= WebControl_LoadFailed;
				WebControl.NeedClientCertificate -= WebControl_NeedClientCertificate;
				WebControl.HandleDestroyed -= WebControl_HandleDestroyed;
				WebControl.NewWindowOpened -= WebControl_NewWindowOpened;
				WebControl.Dispose();
				WebControl = null;
			}

			if (webBridgeCommunicator != null)
			{
				webBridgeCommunicator.ClientBehaviorProvider.ClientActionRequired -= ClientBehaviorProvider_ClientActionRequired;
				webBridgeCommunicator.ClientBehaviorProvider.GlobalClientActionRequired -= ClientBehaviorProvider_GlobalClientActionRequired;
				webBridgeCommunicator.ClientBehaviorProvider.ClientDataRequested -= ClientBehaviorProvider_ClientDataRequested;
				webBridgeCommunicator.Dispose();
			}
			
			UnregisterSessionManagerEvents();

			base.AppClosing();
		}

		public string GetCurrentRoute()
		{
			return GetCurrentRoute(eoWebView.Url);
		}

		internal static string GetCurrentRoute(string url)
		{
			var urlParts = url.Split(new[] {"/#/"}, StringSplitOptions.RemoveEmptyEntries).ToList();

			if (urlParts.Count > 1)
			{
				urlParts.RemoveAt(0);
				var hashCurrentRoute = string.Join("/#/", urlParts);
				var queryComponents = hashCurrentRoute.Split(new[] {"?"}, StringSplitOptions.RemoveEmptyEntries).ToList();
				hashCurrentRoute = "/#/" + queryComponents[0];
				if (queryComponents.Count > 1)
				{
					queryComponents.RemoveAt(0);
					var queryComponent = string.Join("", queryComponents);
					var queryString = HttpUtility.ParseQueryString(queryComponent);
					queryString.Remove("channelId");
					if (queryString.Count > 0)
					{
						hashCurrentRoute += string.Format("?{0}", queryString);
					}
				}
				return hashCurrentRoute;
			}

			return string.Empty;
		}

		void ClientBehaviorProvider_ClientDataRequested(object sender, ClientDataArgs args)
		{
			switch (args.ClientDataRequest.action)
			{
				case "homeshell.GetAboutLinkText":
					args.ClientDataResponse = HelpAboutCaption.GetAboutLinkText(currentSession.ProductName, currentSession.MobileConnect);
					return;

				case "homeshell.GetStartupActiveFormsSaveType":
					args.ClientDataResponse = Enum.GetName(typeof(StartupActiveFormsSaveType), StartupActiveFormsManager.SaveType);
					return;
				case "homeshell.ChangeSpecificUser":
					args.ClientDataResponse = sessionMgr.ChangeSpecificUser(this, (ChangeSpecificUserArgs) args.ClientDataRequest.args);
					return;
			}
		}

		void ClientBehaviorProvider_GlobalClientActionRequired(object sender, ActionMessage clientAction)
		{
			ClientBehaviorProvider_ClientActionRequired(sender, clientAction);
		}

		void ClientBehaviorProvider_ClientActionRequired(object sender, ActionMessage clientAction)
		{
			if (clientAction.source != homeShellSource)
			{
				return;
			}

			switch (clientAction.action)
			{
				case "homeshell.SaveActiveForms":
					StartupActiveFormsManager.SaveActiveForms(sessionMgr.SessionCache, true);
					break;

				case "homeshell.PurgeActiveForms":
					StartupActiveFormsManager.PurgeActiveForms(currentSession);
					break;

				case "homeshell.ChangeSolution":
					sessionMgr.ChangeSolution();
					break;

				case "homeshell.ShowTracingOptions":
					TracingOptions.ShowTracingOptions(new Form(), currentSession);
					break;

				case "homeshell.SetDeveloperMode":
					sessionMgr.DeveloperMode = (bool) clientAction.args;
					break;

				case "homeshell.ChangeSession":
					var newSessionArgs = (ChangeSessionArgs) clientAction.args;
					sessionMgr.ChangeSession(this, currentSession.AppServer, newSessionArgs.newCompanyId, newSessionArgs.newPlantId);
					break;

				case "homeshell.ChangeLanguage":
					sessionMgr.ChangeLanguage((string) clientAction.args);
					break;

				case "homeshell.ChangeWorkstation":
					var args = (ChangeWorkstationArgs) clientAction.args;
					sessionMgr.ChangeWorkstation(args.newWorkstationId, args.newWorkstationDesc);
					break;
				case "homeshell.SetEmployee":
					sessionMgr.SetEmployee((string) clientAction.args);
					break;
				case "homeshell.ChangeUser":
					sessionMgr.ChangeUser(null, null);
					break;

				case "homeshell.OpenTipsDialog":
					sessionMgr.openTipsDialog(); 
					break;

				case "homeshell.NotifySubAppFail":
					if (sessionMgr.MenuLauncher.MESMenu)
					{
						LormevexMessageBox.Show(Strings.MESMenuNotSupported);

						ShellApp.CloseMenuUI();
					}
					else
					{
						sessionMgr.SubAppId = null;
						
						sessionMgr.LayoutManager.UserOptionsManager.LoadUserOptions(currentSession);
					}
					break;
				case "homeshell.LaunchEducationCoursesUI":
					var educationUIArgs = (LaunchEducationCoursesUIArgs)clientAction.args;
					Ice.BO.MenuDataSet menuDataSet = new Ice.BO.MenuDataSet();

					Ice.Lib.UI.EducationHelper.Launch(educationUIArgs.Session, menuDataSet.Menu);
					break;

				case "homeshell.LaunchFile":
					var filePath = (string)clientAction.args;
					var fullPath = CommandLineHelper.GetFileFromCommandLine(filePath);
					var fileExists = fullPath != "";

					if (fileExists)
					{
						if (File.Exists(fullPath))
						{
							var file = new FileInfo(fullPath);
							if (file.Extension == ".exe")
							{
								CommandLineHelper.StartCommandLine(filePath);
							}
							else
							{
								var process = new Process {StartInfo = {FileName = fullPath}};
								process.Start();
							}
						}
						else if (Directory.Exists(fullPath))
						{
							try
							{
								var process = new Process {StartInfo = new ProcessStartInfo("explorer.exe", fullPath)};
								process.Start();
							}
							catch (Exception cofEx)
							{
								LormevexMessageBox.Show(Strings.CouldNotOpenFolder(fullPath));
								Ice.Lib.TraceProvider.TraceCatchException(cofEx);
							}
						}
						else
						{
							LormevexMessageBox.Show(Strings.FileDoesNotExists(fullPath));
						}
					}
					break;

				case "homeshell.LoadWpfApp":
					var wpfArgs = (LoadWpfAppArgs) clientAction.args;
					switch (wpfArgs.appType)
					{
						case "help":
							ShellApp.Load("help", null, true);
							break;
						case "menu":
							ShellApp.Load("menu", null, true);
							break;
						case "search":
							ShellApp.SearchPanel.Open(this);
							break;
						case "settings":
							ShellApp.Load("settings", null, true);
							break;
						case "datadiscovery":
							BaseApp discoveryApp = ShellApp.Load("datadiscovery", wpfArgs.url, true);
							if (discoveryApp != null && wpfArgs.tileGuid != null)
							{
								((DataDiscoveryApp)discoveryApp).CurrentTileGuid = wpfArgs.tileGuid;
							}
							break;
					}
					break;

				case "homeshell.OpenHome":
					ShellApp.Load(Key, null, true);
					break;
                case "homeshell.CloseClient":
			       if (ShellApp != null)
			            {
				            ShellApp.CloseMenuUI();
			            }
			           break;
				case "homeshell.launchWinForm":
					var launchFormArgs = (LaunchWinFormArgs)clientAction.args;
					WinFormsManager.LaunchWinFormHostApp(
						this, 
						launchFormArgs.MenuRow, 
						true,
						launchFormArgs.CompanyId, 
						launchFormArgs.AppserverUrl, 
						null,
						launchFormArgs.PlantId,
						launchFormArgs.LaunchOptions,
						launchFormArgs.Session);
					break;
			}
		}

		private void RegisterSessionManagerEvents()
		{
			sessionMgr.HistoryItemsChanged += HistoryItemsChanged;
			sessionMgr.LayoutManager.ReloadLayoutOnHomepage += LayoutManager_ReloadLayoutOnHomepage;
			sessionMgr.LayoutManager.ReloadUserOptionsOnHomepage += LayoutManager_ReloadUserOptionsOnHomepage;
			sessionMgr.PreferencesChanged += PreferencesChanged;
			sessionMgr.SessionValuesChanged += SessionMgr_SessionValuesChanged;
			sessionMgr.NewDiscoveryViewIdAvailable += SessionMgr_NewDiscoveryViewIdAvailable;
			sessionMgr.SessionCache.CurrentSessionChanged += SessionCache_CurrentSessionChanged;
			subscribedSession = sessionMgr.SessionCache.CurrentSession;
			subscribedSession.SessionChanged += CurrentSession_SessionChanged;
		}

		private void SessionCache_CurrentSessionChanged(object sender, Ice.Lib.UI.SessionChangedEventArgs args)
		{
			AppCommunicator.UpdateProvidersForNewSession(webBridgeCommunicator, args.NewSession);
			if (subscribedSession != null)
				subscribedSession.SessionChanged -= CurrentSession_SessionChanged;
			subscribedSession = args.NewSession;
			if (subscribedSession != null)
				subscribedSession.SessionChanged += CurrentSession_SessionChanged;
		}

		private void CurrentSession_SessionChanged(object sender, Ice.Core.Session.SessionChangedItem changedItem)
		{
			if (changedItem == Ice.Core.Session.SessionChangedItem.SecurityToken)
				AppCommunicator.ResetAllTokenProviders();
		}

		private void UnregisterSessionManagerEvents()
		{
			if (sessionMgr != null)
			{
				sessionMgr.HistoryItemsChanged -= HistoryItemsChanged;
				sessionMgr.LayoutManager.ReloadLayoutOnHomepage -= LayoutManager_ReloadLayoutOnHomepage;
				sessionMgr.LayoutManager.ReloadUserOptionsOnHomepage -= LayoutManager_ReloadUserOptionsOnHomepage;
				sessionMgr.PreferencesChanged -= PreferencesChanged;
				sessionMgr.SessionValuesChanged -= SessionMgr_SessionValuesChanged;
				sessionMgr.NewDiscoveryViewIdAvailable -= SessionMgr_NewDiscoveryViewIdAvailable;
				sessionMgr.SessionCache.CurrentSessionChanged -= SessionCache_CurrentSessionChanged;
				if (subscribedSession != null)
					subscribedSession.SessionChanged -= CurrentSession_SessionChanged;
				subscribedSession = null;
			}
		}

		private void WebControl_NeedClientCertificate(object sender, NeedClientCertificateEventArgs e)
		{
			e.ContinueWithoutCertificate();
		}

		private void HomePageKineticApp_Loaded(object sender, RoutedEventArgs e)
		{
			UIHelper.SetTimeout(500, ShellApp.AfterLoadHomePage);
			UIHelper.SetTimeout(500, BaseApp.SessionMgr.LaunchStartupManager);
			UIHelper.SetTimeout(500, ShellApp.LaunchWinForms);
		}

		private void WebControl_LoadCompleted(object sender, LoadCompletedEventArgs e)
		{
			ShowWebControl();
		}

		private void WebControl_LoadFailed(object sender, LoadFailedEventArgs e)
		{
			Ice.Lib.LormevexMessageBox.Show(Strings.EHP_LoginErr_Basic(e.ErrorMessage));
			ShowWebControl();
		}

		private void WebControl_HandleDestroyed(object sender, EventArgs e)
		{
			PostMessageToHomePage("homeClosing", "{}");
		}

		private void WebControl_NewWindowOpened(object sender, NewWindowEventArgs e)
		{
			//Open new browser window outside the application
			UIHelper.OpenWebAddressExternally(e.TargetUrl);
		}

		private void PostMessageToHomePage(string action, string args)
		{
			webBridgeCommunicator.PostMessageToApp(action, args, "shell");
		}

		private void LoadUrl(string additionalKey)
		{
			try
			{
				// Launch the homepage in .Net targeted browser. This browser will navigated through page momentarily.
				// Thus, we pass returnurl to bring it back to web homepage.
				WebControl.URL = GetHomepageUrl(BaseApp.SessionMgr, additionalKey);
			}
			catch (Exception)
			{
			}
		}

		private string GetHomepageUrl(SessionManager sessionManager, string additionalKey)
		{
			var propertyCharacter = "?";
			string homepageUrl;
			string embedPath = "/#/embed";

			if (!string.IsNullOrEmpty(additionalKey))
			{
				// We have an existing query string key, so use '&' for subsequent properties
				if (additionalKey.IndexOf("?", StringComparison.OrdinalIgnoreCase) > -1)
				{
					propertyCharacter = "&";
				}
				homepageUrl = sessionManager.HomePageUrl + additionalKey;
			}
			else
			{
				homepageUrl = sessionManager.HomePageUrl + embedPath;
			}

			if (sessionManager.AppMode != null)
			{
				homepageUrl += propertyCharacter + "mode=" + sessionManager.AppMode.ToLower();
				propertyCharacter = "&";
			}
			else if (sessionManager.SubAppId != null)
			{
				homepageUrl += propertyCharacter + "app=" + sessionManager.SubAppId.ToLower();
				propertyCharacter = "&";
			}
			if (SessionMgr.LayoutId != null)
			{
				homepageUrl += propertyCharacter + "layout=" + sessionManager.LayoutId;
				propertyCharacter = "&";
			}
			homepageUrl += propertyCharacter + "channelid=" + webBridgeCommunicator.ChannelId;

			var uri = new UriBuilder(homepageUrl);

			return uri.ToString();
		}

		private void ShowWebControl()
		{
			WebBridgeHost.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
			WebBridgeHost.Width = Double.NaN;
			WebBridgeHost.Height = Double.NaN;
			ShellApp.HideSpinner(true);
		}

		public void ChangeCompanyOnHomePage(string newCompanyId, string newCompanyName, string newPlantId, string newPlantName)
		{
			var newSessionInfoJSON =
				("{" +
					"newCompanyId: '" + newCompanyId + "'," +
					"newCompanyName: '" + newCompanyName + "'," +
					"newSiteId: '" + newPlantId + "'," +
					"newSiteName: '" + newPlantName + "'" +
				"}");

			PostMessageToHomePage("companyChanged", newSessionInfoJSON);
		}

		public void NotifyFormClosed(string menuID, string program)
		{
			var args = "{" +
					"menuID: '" + menuID + "'," +
					"program: '" + program + "'" +
				   "}";
			PostMessageToHomePage("appFormClosed", args);
		}

		public void NotifyFavoritesChanged()
		{
			PostMessageToHomePage("favoritesChanged", "{}");
		}

     

		public void AddFormLinkTile(int groupID, string groupTitle, string color, string title, string path, string appServer, string company, string plant, Guid imageRowId)
		{
		}

		object HomePageWeb.IWebHomePage.PostMessageToHomePage(string action, string args)
		{
			PostMessageToHomePage(action, args);
			return null;
		}

		void HomePageWeb.IWebHomePage.RegisterJavascriptFunction(string jsFunctionName, EO.WebBrowser.JSExtInvokeHandler handler)
		{
			eoWebView.RegisterJSExtensionFunction(jsFunctionName, handler);
		}

		void HomePageWeb.IWebHomePage.RegisterJavascriptFunction(string jsFunctionName, Func<object, object[], object> handler)
		{
			eoWebView.RegisterJSExtensionFunction(jsFunctionName, (sender, jsExtInvokeArgs) =>
				jsExtInvokeArgs.ReturnValue = handler(sender, (object[])jsExtInvokeArgs.Arguments));
		}

		object HomePageWeb.IWebHomePage.EvaluateJavascript(string code)
		{
			return eoWebView.EvalScript(code);
		}

		public void RequestGroups(Action<Dictionary<int, string>, int?> callback)
		{
		}

		public Image GetContentImage()
		{
			return ImageContentPanel;
		}

		public Grid GetContentPanel()
		{
			return ContentPanel;
		}

		private void HistoryItemsChanged(object sender, HistoryChangeEventArgs e)
		{
			if (e.Action == HistoryAction.Clear)
			{
				PostMessageToHomePage("clearRecents", "{}");
			}
			else if (e.Action == HistoryAction.Reload)
			{
				PostMessageToHomePage("loadRecents", "{}");
			}
			else
			{
				var escapedDesc = e.MenuDescription?.Replace("\\", "\\\\").Replace("'", "\\'");
				var args =
					"{" +
						"MenuID: '" + e.MenuId + "'," +
						"MenuDesc: '" + escapedDesc + "'" +
					"}";
				PostMessageToHomePage("recentsChanged", args);
			}
		}

     

		private void LayoutManager_ReloadLayoutOnHomepage(object sender, bool replaceFavorites)
		{
			PostMessageToHomePage("reloadHomePageLayout", $"{{replaceFavorites: {(replaceFavorites ? "true" : "false") }}}");
		}

		private void LayoutManager_ReloadUserOptionsOnHomepage(object sender, EventArgs e)
		{
			PostMessageToHomePage("reloadUserOptions", "{}");
		}

		private void PreferencesChanged(object sender, EventArgs e)
		{
			var statusPanelItemVisibilityDeterminer = BaseApp.SessionMgr.CreateStatusPanelItemVisibilityDeterminer();
			
			var statusBarJSON =
				("{" +
				 "showLanguage: " + statusPanelItemVisibilityDeterminer.ShowLanguage.ToString().ToLower() + ", " +
				 "showAppServer: " + statusPanelItemVisibilityDeterminer.ShowServer.ToString().ToLower() + ", " +
				 "showSolution: " + statusPanelItemVisibilityDeterminer.ShowSolution.ToString().ToLower() + ", " +
				 "showUser: " + statusPanelItemVisibilityDeterminer.ShowUserId.ToString().ToLower() + ", " +
				 "showWorkstation: " + statusPanelItemVisibilityDeterminer.ShowWorkstation.ToString().ToLower() + ", " +
				 "}");

			PostMessageToHomePage("preferencesChanged", statusBarJSON);
		}

		private void SessionMgr_SessionValuesChanged(object sender, EventArgs e)
		{
			var sessionValues = webBridgeCommunicator.BuildSessionValuesJson();
			PostMessageToHomePage("refreshSessionValues", sessionValues);
		}

		private void SessionMgr_NewDiscoveryViewIdAvailable(object sender, NewDiscoveryViewEventArgs eventArgs)
		{
			var viewIdJSON =
				("{" +
				"NewViewId:'" + eventArgs.NewViewId + "', " +
				"TileGuid:'" + eventArgs.TileGuid + "'" +
				"}");

			PostMessageToHomePage("reloadDataDiscoveryTile", viewIdJSON);
		}
	}
}
