/*
 * Bridges the embedded home-page browser and the desktop shell in both directions. At construction
 * it registers named JavaScript functions on the IWebHomePage, so page script can call the Shell*
 * handlers, and it subscribes to session-manager and layout-manager events. Handlers read their
 * inputs by position from an object array. Those with a void signature take JSExtInvokeArgs and
 * return nothing to the page. The others take object[] and hand back a value, often a hand-built
 * JSON string. In the other direction, the public methods and event handlers build small
 * object-literal strings and post them to the page under a message name. Two fields carry state
 * between calls: the login token and the tile-group callback, which RequestGroups sets and
 * ShellRefreshTileGroups consumes.
 */
using Ice.BO;
using Ice.Contracts;
using Ice.Contracts.BO;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.ExtendedProps;
using Ice.Lib.Framework;
using Ice.Lib.Framework.Bridge;
using Ice.Lib.Framework.Bridge.Launch;
using Ice.Lib.Framework.Bridge.TokenAndContext;
using static Ice.Lib.Framework.FormFunctions;
using Ice.Lib.HelpOverlay;
using Ice.Lib.ObjExecer;
using Ice.Lib.Social;
using Ice.Lib.Tracing;
using Ice.Lib.UI;
using Ice.UI.Adapters;
using Ice.UI.FormFunctions;
using Ice.UI.MenuUtility;
using IceShell.Apps;
using IceShell.Apps.DataDiscovery;
using IceShell.Apps.Help;
using IceShell.Apps.HomePageWeb;
using IceShell.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace IceShell.Apps.Home
{
    /// <summary>
    /// Object responsible for communicating from the Homepage Browser to WPF for things like create new menu item etc.
    /// </summary>
    public class HomeShellCommunicator
    {
        /// <summary>
        /// The app hosting the home page. It gives access to the Shell, acts as launch owner for
        /// hosted WinForms, and its Key is what the "home" case of ShellLoadApp reloads.
        /// </summary>
        private BaseApp ownerApp;

        /// <summary>
        /// Source of the current session, menu data, history and user options, and of every event
        /// this class subscribes to.
        /// </summary>
        private SessionManager sessionMgr;

        /// <summary>
        /// Starts as the home-page token from the session manager and is replaced whenever the page
        /// calls ShellGetNewLoginToken. The expiry and embedded-login handlers read whichever token
        /// is held at that moment.
        /// </summary>
        private LoginTokenInformation currentTokenInfo;

        /// <summary>
        /// Stays null until RequestGroups is called. While it is null, a page call to
        /// ShellRefreshTileGroups parses the groups and then discards them.
        /// </summary>
        private Action<Dictionary<int, string>, int?> refreshTileGroupsCallback;    // will contain the callback to call a function in the homepagebrowser using it's own webbrowser object

        /// <summary>
        /// Convenience property to get the shell app object.
        /// </summary>
        private Shell ShellApp => ownerApp.ShellApp;

        /// <summary>
        /// Each access builds a new sessionless provider from whatever session is current at that
        /// moment. After a company or site change, later calls therefore see the new context.
        /// </summary>
        private IContextProvider ContextProvider => AppCommunicator.CreateSessionlessProvider(sessionMgr.SessionCache.CurrentSession).ContextProvider;

        /// <summary>
        /// Built fresh on each access in the same way, so launches always go through the session
        /// that is current at call time.
        /// </summary>
        private ILaunchProvider LaunchProvider => AppCommunicator.CreateSessionlessProvider(sessionMgr.SessionCache.CurrentSession).LaunchProvider;

        /// <summary>
        /// Two-way channel to the page: registers callable functions, evaluates script, and posts
        /// named messages.
        /// </summary>
        private IWebHomePage webHomePage;

        /// <summary>
        /// Constructor for the HomeShellCommunicator.
        /// </summary>
        public HomeShellCommunicator(BaseApp ownerApp, SessionManager sessionMgr, IWebHomePage webHomePage)
        {
            this.ownerApp = ownerApp;
            this.sessionMgr = sessionMgr;
            this.webHomePage = webHomePage;

            // ShellGetEmbeddedLoginInfo reads TokenValue from this field without a null check, so
            // it depends on the value taken here until the page requests a new token.
            currentTokenInfo = sessionMgr.HomePageTokenInfo;
            // Registration happens before any event subscription, so the page functions exist
            // before the first outgoing message can be posted.
            RegisterJavascriptFunctions();

            // Each subscription gives the session manager a reference to this instance. Every
            // handler below turns its event into a message posted to the page.
            this.sessionMgr.HistoryItemsChanged += HistoryItemsChanged;
            this.sessionMgr.LayoutManager.ReloadLayoutOnHomepage += LayoutManager_ReloadLayoutOnHomepage;
            this.sessionMgr.LayoutManager.ReloadUserOptionsOnHomepage += LayoutManager_ReloadUserOptionsOnHomepage;
            sessionMgr.PreferencesChanged += PreferencesChanged;
            sessionMgr.SessionValuesChanged += SessionMgr_SessionValuesChanged;
            sessionMgr.NewDiscoveryViewIdAvailable += SessionMgr_NewDiscoveryViewIdAvailable;
        }

        /// <summary>
        /// The string is the name page script must call, and the delegate type decides whether the
        /// page gets a value back. Renaming a string here breaks every page call that uses the old
        /// name.
        /// </summary>
        private void RegisterJavascriptFunctions()
        {
            webHomePage.RegisterJavascriptFunction("ShellLaunchMenu", ShellLaunchMenu);
            webHomePage.RegisterJavascriptFunction("ShellLaunchAttachment", ShellLaunchAttachment);
            webHomePage.RegisterJavascriptFunction("ShellLaunchAttachmentWithData", ShellLaunchAttachmentWithData);
            webHomePage.RegisterJavascriptFunction("ShellLoadBrowser", ShellLoadBrowser);
            webHomePage.RegisterJavascriptFunction("ShellLoadApp", ShellLoadApp);
            webHomePage.RegisterJavascriptFunction("ShellLaunchFile", ShellLaunchFile);
            webHomePage.RegisterJavascriptFunction("ShellHandleMessage", ShellHandleMessage);
            webHomePage.RegisterJavascriptFunction("ShellSaveActiveForms", ShellSaveActiveForms);
            webHomePage.RegisterJavascriptFunction("ShellDeleteActiveForms", ShellDeleteActiveForms);
            webHomePage.RegisterJavascriptFunction("ShellSolutionTracking", ShellSolutionTracking);
            webHomePage.RegisterJavascriptFunction("ShellShowTracingOptions", ShellShowTracingOptions);
            webHomePage.RegisterJavascriptFunction("ShellSetDeveloperMode", ShellSetDeveloperMode);
            webHomePage.RegisterJavascriptFunction("ShellChangeCompany", ShellChangeCompany);
            webHomePage.RegisterJavascriptFunction("ShellChangeLanguage", ShellChangeLanguage);
            webHomePage.RegisterJavascriptFunction("ShellChangeWorkstation", ShellChangeWorkstation);
            webHomePage.RegisterJavascriptFunction("ShellSetEmployee", ShellSetEmployee);
            webHomePage.RegisterJavascriptFunction("ShellChangeUser", ShellChangeUser);
            webHomePage.RegisterJavascriptFunction("ShellRemoveFavoriteItem", ShellRemoveFavoriteItem);
            webHomePage.RegisterJavascriptFunction("ShellRemoveFavoriteGroup", ShellRemoveFavoriteGroup);
            webHomePage.RegisterJavascriptFunction("ShellRenameFavoriteGroup", ShellRenameFavoriteGroup);
            webHomePage.RegisterJavascriptFunction("ShellRenameFavoriteItem", ShellRenameFavoriteItem);
            webHomePage.RegisterJavascriptFunction("ShellUpdateFavoriteCompanySite", ShellUpdateFavoriteCompanySite);
            webHomePage.RegisterJavascriptFunction("ShellSetUserSetting", ShellSetUserSetting);
            webHomePage.RegisterJavascriptFunction("ShellCloseApp", ShellCloseApp);
            webHomePage.RegisterJavascriptFunction("ShellRefreshTileGroups", ShellRefreshTileGroups);
            webHomePage.RegisterJavascriptFunction("ShellShowHelp", ShellShowHelp);
            webHomePage.RegisterJavascriptFunction("ShellNotifySubAppFail", ShellNotifySubAppFail);
            webHomePage.RegisterJavascriptFunction("ShellPing", ShellPing);
            webHomePage.RegisterJavascriptFunction("ShellGetSessionInfo", ShellGetSessionInfo);
            webHomePage.RegisterJavascriptFunction("ShellGetRecents", ShellGetRecents);
            webHomePage.RegisterJavascriptFunction("ShellGetUserSetting", ShellGetUserSetting);
            webHomePage.RegisterJavascriptFunction("ShellGetNewLoginToken", ShellGetNewLoginToken);
            webHomePage.RegisterJavascriptFunction("ShellGetExpiresInForCurrentToken", ShellGetExpiresInForCurrentToken);
            webHomePage.RegisterJavascriptFunction("ShellLoginToSocial", ShellLoginToSocial);
            webHomePage.RegisterJavascriptFunction("ShellGetSocialFeed", ShellGetSocialFeed);
            webHomePage.RegisterJavascriptFunction("ShellGetSocialUserProfile", ShellGetSocialUserProfile);
            webHomePage.RegisterJavascriptFunction("ShellIsSSOLogin", ShellIsSSOLogin);
            webHomePage.RegisterJavascriptFunction("ShellIsAzureADLogin", ShellIsAzureADLogin);
            webHomePage.RegisterJavascriptFunction("ShellGetEmbeddedLoginInfo", ShellGetEmbeddedLoginInfo);
            webHomePage.RegisterJavascriptFunction("ShellOpenDataDiscoveryForEdit", ShellOpenDataDiscoveryForEdit);
            webHomePage.RegisterJavascriptFunction("ShellAddNewFavFolderAndItem", ShellAddNewFavFolderAndItem);
            webHomePage.RegisterJavascriptFunction("ShellAddNewFavItem", ShellAddNewFavItem);
            webHomePage.RegisterJavascriptFunction("ShellMoveFavoriteItem", ShellMoveFavoriteItem);
            webHomePage.RegisterJavascriptFunction("ShellGetHelpEdCoursesUrlFromAppsettings", ShellGetHelpEdCoursesUrlFromAppsettings);
            webHomePage.RegisterJavascriptFunction("ShellGetHelpAboutText", ShellGetHelpAboutText);
            webHomePage.RegisterJavascriptFunction("ShellGetStartupActiveFormsSaveType", ShellGetStartupActiveFormsSaveType);
            webHomePage.RegisterJavascriptFunction("ShellCurrentAuthenticationMode", ShellCurrentAuthenticationMode);
        }

        /// <summary>
        /// Mixes two sources: most fields come from the initial context of a fresh context
        /// provider, while languageVersion and designMode come from the Session object.
        /// ShellGetSessionInfo (page pull) and SessionMgr_SessionValuesChanged (shell push) both
        /// use it, so the page receives one shape either way. Note that the key language carries
        /// context.languageId.
        /// </summary>
        private string BuildSessionValuesJson()
        {
            Session session = sessionMgr.SessionCache.CurrentSession;
            IContextData context = ContextProvider.GetInitialContext();

            var properties = new
            {
                appServer = context.appServer,
                company = context.company,
                companyName = context.companyName,
                language = context.languageId,
                languageVersion = session.LanguageVersion,
                site = context.site,
                siteName = context.siteName,
                systemCode = context.systemCode,
                userEmail = context.userEmail,
                user = context.user,
                userName = context.userName,
                workstationDescription = context.workstationDescription,
                workstation = context.workstation,
                solutionID = context.solutionID,
                designMode = session.DesignMode,
                employeeId = context.employeeId
            };

            // Serializing an anonymous object turns each property name into a JSON key and escapes
            // its value, unlike the string-concatenated payloads elsewhere in this class.
            return JsonConvert.SerializeObject(properties);
        }

        /// <summary>
        /// Converts the authentication method to its name with ToString.
        /// </summary>
        private string GetCurrentAuthenticationMode()
        {
            return TokenProvider.GetAuthenticationMethod().ToString();
        }

        #region Javascript functions
        /// <summary>
        /// Always returns true. Getting any value back shows the page that the registered functions
        /// can be reached.
        /// </summary>
        private object ShellPing(object sender, object[] arguments)
        {
            return true;
        }

        /// <summary>
        /// Handles launching a menu item from the embedded homepage browser.
        /// </summary>
        private void ShellLaunchMenu(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // The first argument is either JavaScript undefined, which leaves args null, or a JSON
            // string deserialized into LaunchAppArgs. Any other type makes the string cast throw.
            LaunchAppArgs args = ((object[])e.Arguments)[0] is EO.WebBrowser.JSUndefined ? 
                null : JsonConvert.DeserializeObject<LaunchAppArgs>((string)((object[])e.Arguments)[0]);

            // The menu lookup is skipped when there are no args, so selectedMenuItem is null in
            // that case too.
            Menu selectedMenuItem = args != null ? sessionMgr.MenuDataManager.GetByMenuID(args.menuId) : null;

            // Selected Menu is null, either it is not in the DbMenu yet or it the company in the DbMenu doesn't match the launch args - delegate to generic implementation
            if (args != null && selectedMenuItem == null)
            {
                LaunchProvider.LaunchApp(args);
            }
            else
            {
                LaunchFormOptions launchOptions = null;
                // && binds tighter than ||, so options are built when valueIn is non-null and
                // non-empty, or when launchOptions is present. For example, an empty valueIn with
                // launchOptions set still builds options, and an empty valueIn with no
                // launchOptions leaves them null.
                if (args != null && (args.valueIn != null && args.valueIn.Length != 0 || args.launchOptions != null))
                {
                    launchOptions = LaunchProvider.GetLaunchFormOptionsFromArgs(args);
                }

                // Company, site and app server each fall back to the current session when the
                // argument is null or empty. For example, companyId "" resolves to the session's
                // CompanyID, while "C2" is used as given.
                string companyId = String.IsNullOrEmpty(args?.companyId) ? sessionMgr.SessionCache.CurrentSession.CompanyID : args.companyId;
                string siteId = String.IsNullOrEmpty(args?.site) ? sessionMgr.SessionCache.CurrentSession.PlantID : args.site;
                string appServer = String.IsNullOrEmpty(args?.appServer) ? sessionMgr.SessionCache.CurrentSession.AppServer : args.appServer;

                // When args was null, selectedMenuItem is null as well, so this branch is skipped
                // and no launch happens.
                if (selectedMenuItem != null)
                {
                    // Launches the menu row's hosted WinForm with the resolved company, app server
                    // and site, plus any launch options built above.
                    WinFormsManager.LaunchWinFormHostApp(ownerApp, selectedMenuItem.MenuRow, true, companyId, appServer, null, siteId, launchOptions);
                }

            }
        }

        private void ShellLaunchAttachment(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // Convert.ToInt32 accepts a numeric string or a JavaScript number. The conversion sits
            // outside the try, so a value it cannot convert throws to the caller instead of
            // reaching the exception box.
            int DocTypeSeqMgr = Convert.ToInt32(((object[])e.Arguments)[0]);

            try
            {
                // Errors raised while opening the attachment are shown to the user and not passed
                // back to the page.
                AttachmentHandler.LaunchAttachment(BaseApp.SessionMgr.SessionCache.CurrentSession, DocAssocType.DocType, DocTypeSeqMgr);
            }
            catch (Exception ex)
            {
                Ice.Lib.ExceptionBox.Show(ex);
            }
        }

        private void ShellLaunchAttachmentWithData(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // Expects base64 content at index 0 and a file name at index 1.
            string AttachmentData = ((object[])e.Arguments)[0].ToString();

            string Filename = ((object[])e.Arguments)[1].ToString();

            // Decoding also happens outside the try, so malformed base64 throws a FormatException
            // before the exception box can show it.
            byte[] RawAttachment = Convert.FromBase64String(AttachmentData);

            try
            {
                // Wraps the current session in an ILauncher and passes it on as ILaunch for the
                // byte-array overload.
                var Licencer = (Ice.Lib.Framework.ILaunch)new Ice.Lib.Framework.ILauncher(BaseApp.SessionMgr.SessionCache.CurrentSession);

                AttachmentHandler.LaunchAttachment(Licencer, DocAssocType.DocType, RawAttachment, Filename);
            }
            catch (Exception ex)
            {
                Ice.Lib.ExceptionBox.Show(ex);
            }
        }

        /// <summary>
        /// Handles loading an external url (datadiscovery) from the embedded homepage browser.
        /// </summary>
        private void ShellLoadBrowser(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // The path is required. The optional second argument must be an actual boolean,
            // because the direct cast throws for a string such as "true".
            string browserPath = (string)((object[])e.Arguments)[0];
            bool openExternally = false;

            if (((object[])e.Arguments).Length > 1)
                openExternally = (bool)((object[])e.Arguments)[1];

            if (openExternally)
            {
                UIHelper.OpenWebAddressExternally(browserPath);
            }
            else
            {
                // Without the external flag, the path opens inside the shell's datadiscovery app.
                ShellApp.Load("datadiscovery", browserPath, true);
            }
        }

        /// <summary>
        /// Handles loading an Main App from the embedded homepage browser.
        /// </summary>
        private void ShellLoadApp(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string browserPath = (string)((object[])e.Arguments)[0];

            // Maps page names to shell actions. "home" reloads the owner app by its own key,
            // "search" opens the search panel instead of loading an app, and any unlisted name is
            // ignored.
            switch (browserPath)
            {
                case "datadiscovery":
                    ShellApp.Load("datadiscovery", null, true);
                    break;
                case "edd":
                    System.Windows.MessageBox.Show("Not yet implemented");
                    break;
                case "help":
                    ShellApp.Load("help", null, true);
                    break;
                case "home":
                    ShellApp.Load(this.ownerApp.Key, null, true);
                    break;
                case "menu":
                    ShellApp.Load("menu", null, true);
                    break;
                case "search":
                    ShellApp.SearchPanel.Open(this.ownerApp);
                    break;
                case "settings":
                    ShellApp.Load("settings", null, true);
                    break;
                case "social":
                    // The social host browser loads only when social settings exist for the
                    // current session. Otherwise the user sees a message.
                    if (SocialSettings.HasSettings(sessionMgr.SessionCache.CurrentSession))
                        ShellApp.Load("esehostbrowser", null, true);
                    else
                        System.Windows.MessageBox.Show("Social site is not set up for current company.");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles launching links to shortcuts from the recents tile in the embedded homepage browser.
        /// </summary>
        private void ShellLaunchFile(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string filePath = (string)((object[])e.Arguments)[0];

            // The helper resolves the target path from the shortcut text. An empty result means
            // nothing is opened and no message appears.
            string resultPath = CommandLineHelper.GetFileFromCommandLine(filePath);

            if (resultPath != "")
            {
                if (File.Exists(resultPath))
                {
                    // Check if is an executable application to use the CommandLine this will allow the command line arguments
                    FileInfo fileInfo = new FileInfo(resultPath);

                    // The comparison is case-sensitive, so "APP.EXE" takes the else branch.
                    // Executables restart from the original filePath rather than resultPath so
                    // that command-line arguments are kept.
                    if (fileInfo.Extension == ".exe")
                    {
                        CommandLineHelper.StartCommandLine(filePath);
                    }
                    else
                    {
                        Process newProcess = new Process();
                        // Non-executable files start with the resolved path as the process file
                        // name.
                        newProcess.StartInfo.FileName = resultPath;
                        newProcess.Start();
                    }

                }
                else if (Directory.Exists(resultPath))
                {
                    try
                    {
                        Process newProcess = new Process();
                        // Existing directories are handed to explorer.exe with the path as its
                        // argument. Any failure is shown and traced instead of being thrown.
                        newProcess.StartInfo = new ProcessStartInfo("explorer.exe", resultPath);
                        newProcess.Start();
                    }
                    catch (Exception ex)
                    {
                        LormevexMessageBox.Show(Resources.Strings.CouldNotOpenFolder(resultPath));
                        TraceProvider.TraceCatchException(ex);
                    }
                }
                else
                {
                    // The path exists as neither a file nor a directory.
                    LormevexMessageBox.Show(Resources.Strings.FileDoesNotExists(resultPath));
                }
            }

        }

        /// <summary>
        /// Handles showing a message from the embedded homepage browser.
        /// </summary>
        private void ShellHandleMessage(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string message = (string)((object[])e.Arguments)[0];

            // Serializing the string yields a quoted, escaped JavaScript literal. For example, He
            // said "hi" becomes "He said \"hi\"", so the text cannot end the function call early.
            webHomePage.EvaluateJavascript("DisplayMessageFromWin(" + JsonConvert.SerializeObject(message) + ");");
        }

        private void ShellSaveActiveForms(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            StartupActiveFormsManager.SaveActiveForms(sessionMgr.SessionCache, true);
        }

        private void ShellDeleteActiveForms(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            StartupActiveFormsManager.PurgeActiveForms(sessionMgr.SessionCache.CurrentSession);
        }

        private void ShellSolutionTracking(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            sessionMgr.ChangeSolution();
        }

        private void ShellShowTracingOptions(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            TracingOptions.ShowTracingOptions(new System.Windows.Forms.Form(), sessionMgr.SessionCache.CurrentSession);
        }

        private void ShellSetDeveloperMode(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // The cast requires a boolean argument and throws for strings or numbers.
            bool developerMode = (bool)((object[])e.Arguments)[0];
            sessionMgr.DeveloperMode = developerMode;
        }

        private void ShellChangeCompany(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string newCompanyId = (string)((object[])e.Arguments)[0];
            string newSiteId = (string)((object[])e.Arguments)[1];
            string legacyMode = (string)((object[])e.Arguments)[2];

            // Keeps the current app server and switches only company and site, passing this
            // instance as the sender.
            sessionMgr.ChangeSession(this, sessionMgr.SessionCache.CurrentSession.AppServer, newCompanyId, newSiteId);
        }

        private void ShellChangeLanguage(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // ToString lets the page pass the identifier as either a number or a string. The
            // workstation and employee handlers below read their arguments the same way.
            string newLanguageId = ((object[])e.Arguments)[0].ToString();

            sessionMgr.ChangeLanguage(newLanguageId);
        }

        private void ShellChangeWorkstation(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string newWorkstationId = ((object[])e.Arguments)[0].ToString();
            string newWorkstationDesc = ((object[])e.Arguments)[1].ToString();

            sessionMgr.ChangeWorkstation(newWorkstationId, newWorkstationDesc);
        }

        private void ShellSetEmployee(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string newEmployeeId = ((object[])e.Arguments)[0].ToString();

            sessionMgr.SetEmployee(newEmployeeId);
        }

        /// <summary>
        /// Builds a JSON array by hand from the history string. The first character is dropped, the
        /// rest is split on newlines, and each entry is looked up as a menu ID. For example, a
        /// history string of X, M1, newline, M2 gives entries M1 and M2, and only the IDs found in
        /// menu data become objects with MenuID and MenuDesc.
        /// </summary>
        private String ShellGetRecents(object sender, object[] arguments)
        {
            String resultString = "[";

            string recentsString = sessionMgr.retrieveHistory();

            if (!string.IsNullOrEmpty(recentsString))
            {
                // Remove extra character at the beginning of the string
                recentsString = recentsString.Substring(1);

                int addedItems = 0;

                // Empty before the first item and a comma afterwards, so no leading comma is
                // emitted.
                string separator = "";

                string[] recents = recentsString.Split('\n');

                foreach (string historyItem in recents)
                {
                    Ice.BO.MenuDataSet.MenuRow menuRow = Ice.Lib.Framework.MenuDSUtility.FindMenuID(sessionMgr.MenuDataManager.MenuData, historyItem);

                    if (menuRow != null)
                    {
                        resultString += separator + "{\"MenuID\":\"" + menuRow.MenuID + "\",\"MenuDesc\":\"" + menuRow.MenuDesc + "\"}";
                        addedItems += 1;
                        separator = ",";

                        // Only matched rows count toward the limit of 20, so IDs missing from menu
                        // data do not take up slots.
                        if (addedItems == 20)
                        {
                            break;
                        }
                    }
                }
            }

            // A null or empty history produces "[]".
            resultString += "]";

            return resultString;
        }

        private void ShellRemoveFavoriteItem(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // Folder and item are identified by sequence numbers that the page received from
            // earlier favorite calls.
            int folderSeqMgr = Convert.ToInt32(((object[])e.Arguments)[0]);
            int itemSeq = Convert.ToInt32(((object[])e.Arguments)[1]);

            sessionMgr.MenuDataManager.RemoveFavoriteItem(folderSeqMgr, itemSeq);
        }

        private void ShellRemoveFavoriteGroup(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            int folderSeqMgr = Convert.ToInt32(((object[])e.Arguments)[0]);

            sessionMgr.MenuDataManager.RemoveFavoriteFolder(folderSeqMgr);
        }

        private void ShellRenameFavoriteGroup(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            int folderSeqMgr = Convert.ToInt32(((object[])e.Arguments)[0]);
            string newTitle = ((object[])e.Arguments)[1].ToString();

            sessionMgr.MenuDataManager.ChangeFavoriteFolderTitle(folderSeqMgr, newTitle);
        }

        private void ShellRenameFavoriteItem(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            int folderSeqMgr = Convert.ToInt32(((object[])e.Arguments)[0]);
            int itemSeq = Convert.ToInt32(((object[])e.Arguments)[1]);
            string newItemDescription = ((object[])e.Arguments)[2].ToString();

            sessionMgr.MenuDataManager.ChangeFavoriteItemTitle(folderSeqMgr, itemSeq, newItemDescription);
        }

        private void ShellUpdateFavoriteCompanySite(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            int folderSeqMgr = Convert.ToInt32(((object[])e.Arguments)[0]);
            int itemSeq = Convert.ToInt32(((object[])e.Arguments)[1]);
            string companyId = ((object[])e.Arguments)[2].ToString();
            string siteId = ((object[])e.Arguments)[3].ToString();

            sessionMgr.MenuDataManager.ChangeFavoriteItemCompanySite(folderSeqMgr, itemSeq, companyId, siteId);
        }

        /// <summary>
        /// Expects six positional arguments, with the group title at index 5. The folder is created
        /// first and always exists afterwards, even when the menu ID is unknown. In that case the
        /// reply is {"folderSeq":N,"itemSeq":-1}.
        /// </summary>
        private string ShellAddNewFavFolderAndItem(object sender, object[] arguments)
        {
            int newItemSeq = -1;

            string menuId = arguments[0].ToString();
            string url = arguments[1].ToString();
            string app = arguments[2].ToString();
            string args = arguments[3].ToString();
            arguments[4].ToString();
            string groupTitle = arguments[5].ToString();

            // 1. create the new group (favorite folder)
            int newFolderSeqMgr = sessionMgr.MenuDataManager.AddFavoriteFolder(groupTitle);

            // 2. now add the favorite item
            Menu menuRow = BaseApp.SessionMgr.MenuDataManager.GetByMenuID(menuId);
            // When no menu row matches, newItemSeq keeps its -1 starting value, which the page
            // receives as the item sequence.
            if (menuRow != null)
            {
                newItemSeq = sessionMgr.MenuDataManager.AddFavoriteMenuItem(menuRow, newFolderSeqMgr, app, url, args);
            }
            return "{\"folderSeq\":" + newFolderSeqMgr.ToString() + ",\"itemSeq\":" + newItemSeq.ToString() + "}";
        }

        /// <summary>
        /// Same positional layout as ShellAddNewFavFolderAndItem, but index 5 is an existing folder
        /// sequence and only itemSeq is returned. That value is -1 when the menu ID is unknown.
        /// </summary>
        private string ShellAddNewFavItem(object sender, object[] arguments)
        {
            int newItemSeq = -1;

            string menuId = arguments[0].ToString();
            string url = arguments[1].ToString();
            string app = arguments[2].ToString();
            string args = arguments[3].ToString();
            arguments[4].ToString();
            int folderSeqMgr = Convert.ToInt32(arguments[5]);

            Menu menuRow = BaseApp.SessionMgr.MenuDataManager.GetByMenuID(menuId);
            if (menuRow != null)
            {
                newItemSeq = sessionMgr.MenuDataManager.AddFavoriteMenuItem(menuRow, folderSeqMgr, app, url, args);
            }
            return "{\"itemSeq\":" + newItemSeq.ToString() + "}";
        }

        /// <summary>
        /// The page sends from, to, item, while MoveFavoriteItem takes from, item, to. The reply
        /// carries the sequence the item gets in the target folder.
        /// </summary>
        private string ShellMoveFavoriteItem(object sender, object[] arguments)
        {
            int fromFolderSeqMgr = Convert.ToInt32(arguments[0]);
            int toFolderSeqMgr = Convert.ToInt32(arguments[1]);
            int itemSeq = Convert.ToInt32(arguments[2]);

            int newItemSeq = sessionMgr.MenuDataManager.MoveFavoriteItem(fromFolderSeqMgr, itemSeq, toFolderSeqMgr);
            return "{\"itemSeq\":" + newItemSeq.ToString() + "}";
        }

        private String ShellGetSessionInfo(Object sender, object[] arguments)
        {
            return BuildSessionValuesJson();
        }

        private void ShellChangeUser(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            sessionMgr.ChangeUser();
        }

        private void ShellSetUserSetting(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            object key = ((object[])e.Arguments)[0];
            object value = ((object[])e.Arguments)[1];

            // Whatever type the page sends, the value is stored as text. For example, a boolean
            // true is stored as "True". The key must name a defined setting.
            IceShell.Properties.Settings.Default[key.ToString()] = value.ToString();
        }

        private object ShellGetUserSetting(object sender, object[] arguments)
        {
            object key = arguments[0];

            // Returns the stored setting as-is, typed as the settings definition declares it.
            return (IceShell.Properties.Settings.Default[key.ToString()]);
        }

        private string ShellGetNewLoginToken(object sender, object[] arguments)
        {
            // Replacing the shared field means later expiry and embedded-login calls describe this
            // new token.
            currentTokenInfo = sessionMgr.GetNewLoginToken();

            // expiresIn is written as a bare number of seconds, and tokenValue as a quoted string.
            return "{\"tokenValue\":\"" + currentTokenInfo.TokenValue + "\",\"expiresIn\":" + currentTokenInfo.TokenLifetimeInSecs + "}";
        }

        /// <summary>
        /// Any exception during validation or login is returned as its text instead of thrown. The
        /// page therefore gets either EnsureLogin's result or an error description.
        /// </summary>
        private object ShellLoginToSocial(object sender, object[] arguments)
        {
            try
            {
                Session session = sessionMgr.SessionCache.CurrentSession;
                SocialSettings settings = SocialSettings.Current(session);
                settings.Validate(session);
                SocialHelper helper = new SocialHelper(settings);

                return helper.EnsureLogin();
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Follows the same settings, validation and login steps as ShellLoginToSocial, but
        /// exceptions propagate to the caller. The feed request asks for 20 items.
        /// </summary>
        private string ShellGetSocialFeed(Object sender, Object[] arguments)
        {
            Session session = sessionMgr.SessionCache.CurrentSession;
            SocialSettings settings = SocialSettings.Current(session);
            settings.Validate(session);
            SocialHelper helper = new SocialHelper(settings);
            helper.EnsureLogin();

            return JsonConvert.SerializeObject(helper.GetHomeFeed(20, false));
        }

        private string ShellGetSocialUserProfile(Object sender, Object[] arguments)
        {
            Session session = sessionMgr.SessionCache.CurrentSession;
            SocialSettings settings = SocialSettings.Current(session);
            settings.Validate(session);
            SocialHelper helper = new SocialHelper(settings);
            helper.EnsureLogin();

            // The profile is looked up by the first argument converted to text.
            return JsonConvert.SerializeObject(helper.GetUserProfile(arguments[0].ToString()));
        }

        private object ShellGetExpiresInForCurrentToken(Object sender, Object[] arguments)
        {
            // When no token is held, 360000 is returned in place of a lifetime.
            return currentTokenInfo?.TokenLifetimeInSecs ?? 360000;
        }

        private object ShellGetEmbeddedLoginInfo(Object sender, Object[] arguments)
        {
            // Hand-built JSON combining the user ID, the held token's value, its lifetime with the
            // same fallback as GetTokenExpiresIn, and the licence code.
            return "{\"userId\": \"" + sessionMgr.UserID + "\",\"accessToken\": \"" + currentTokenInfo.TokenValue + "\",\"tokenExpiresIn\": " + GetTokenExpiresIn(currentTokenInfo) + ",\"licenseType\": \"" + GetLicenceTypeParameter() + "\"}";
        }

        private int GetTokenExpiresIn(LoginTokenInformation token)
        {
            return token?.TokenLifetimeInSecs ?? 360000;
        }

        /// <summary>
        /// IceExtend takes precedence over the licence type. TimeEntry gives "TE",
        /// CustomerRelationship gives "CRM", and any other type gives an empty string.
        /// </summary>
        private string GetLicenceTypeParameter()
        {
            string licenseTypeParameter = "";

            if (sessionMgr.IceExtend)
            {
                licenseTypeParameter = "ICEEXT";
            }
            else
            {
                Session.LicenseType licenseType = sessionMgr.LicenseType;

                if (licenseType == Session.LicenseType.TimeEntry)
                {
                    licenseTypeParameter = "TE";
                }
                else if (licenseType == Session.LicenseType.CustomerRelationship)
                {
                    licenseTypeParameter = "CRM";
                }
            }

            return licenseTypeParameter;
        }

        private object ShellIsSSOLogin(object sender, object[] arguments)
        {
            return sessionMgr.IsSSO;
        }

        private object ShellIsAzureADLogin(object sender, object[] arguments)
        {
            // True only when the auto-logon session token type is Azure.
            return (sessionMgr.AutoLogOnInformation.SessionTokenType == SessionTokenType.Azure);
        }

        private void ShellCloseApp(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            ShellApp.CloseMenuUI();
        }

        /// <summary>
        /// Handles the refreshing of tile groups from the Main Menu when the Tile tool is closed.
        /// </summary>
        private void ShellRefreshTileGroups(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // Expects a JSON array of objects and reads each object's GroupID and Title properties
            // through dynamic, ignoring any other property. For example,
            // [{"GroupID":3,"Title":"Sales"},{"Title":"X"}] yields {3:"Sales"}, because an object
            // without GroupID stays at -1 and is skipped.
            Dictionary<int, string> groups = new Dictionary<int, string>();
            dynamic tempObject = JsonConvert.DeserializeObject(((object[])e.Arguments)[0].ToString());

            foreach (var row in tempObject)
            {
                int groupId = -1;
                string groupTitle = "";

                foreach (var item in row)
                {
                    if (item.Name == "GroupID")
                        groupId = Convert.ToInt32(item.Value);
                    else if (item.Name == "Title")
                        groupTitle = Convert.ToString(item.Value);
                }

                if (groupId != -1)
                {
                    // Dictionary.Add throws ArgumentException if two objects share a GroupID.
                    groups.Add(groupId, groupTitle);
                }
            }

            // The second callback argument is always null here. Nothing is delivered if
            // RequestGroups has not set a callback.
            refreshTileGroupsCallback?.Invoke(groups, null);
        }

        private void ShellOpenDataDiscoveryForEdit(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            string path = (string)((object[])e.Arguments)[0];
            string guid = (string)((object[])e.Arguments)[1];

            // The tile guid is assigned after loading, and only when Load returns an app. The cast
            // assumes that app is a DataDiscoveryApp.
            BaseApp ddApp = ShellApp.Load("datadiscovery", path, true);

            if (ddApp != null)
                ((DataDiscoveryApp)ddApp).CurrentTileGuid = guid;
        }

        private object ShellGetHelpEdCoursesUrlFromAppsettings(object sender, object[] arguments)
        {
            // Returns the courseServer value, or an empty string when it is not configured.
            return AppSettingsHandler.GetValue(AppSettingsSections.EpiloggingPreferences, "courseServer", string.Empty);
        }

        private object ShellGetHelpAboutText(object sender, object[] arguments)
        {
            return HelpAboutCaption.GetAboutLinkText(sessionMgr.SessionCache.CurrentSession.ProductName, sessionMgr.SessionCache.CurrentSession.MobileConnect);
        }

        private object ShellGetStartupActiveFormsSaveType(object sender, object[] arguments)
        {
            // Sends the enum member's name rather than its numeric value.
            return Enum.GetName(typeof(StartupActiveFormsSaveType), StartupActiveFormsManager.SaveType);
        }

        private object ShellCurrentAuthenticationMode(object sender, object[] arguments)
        {
            // Returns the enum value itself, not its name.
            return TokenProvider.GetAuthenticationMethod();
        }

        private void ShellShowHelp(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // A call with no arguments does nothing. Any help type not listed below is ignored as
            // well.
            if (((object[])e.Arguments).Length == 0)
                return;

            string helpType = (string)((object[])e.Arguments)[0];

            if (helpType == "featureSummary")
            {
            	Ice.Lib.Help.ShowFeatureSummary(sessionMgr.SessionCache.CurrentSession);
            }
            else if (helpType == "contents")
            {
            	Ice.Lib.Help.ShowHelp(sessionMgr.SessionCache.CurrentSession, "", "", "");
            }
            else if (helpType == "tipOftheDay")
            {
            	sessionMgr.openTipsDialog();
            }
            else if (helpType == "educationCourses")
            {
                LaunchEducationCoursesUI();
            }
            else if (helpType == "about")
            {
                // The About dialog is modal and is disposed when it closes.
                using (Ice.Lib.About aboutUI = new Ice.Lib.About(sessionMgr.SessionCache.CurrentSession))
                {
                    aboutUI.ShowDialog();
                }
            }
        }

        private void ShellNotifySubAppFail(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            // In MES menu mode the menu UI closes through ShellCloseApp, which reads neither of
            // its arguments, so passing nulls works.
            if (sessionMgr.MenuLauncher.MESMenu)
            {
                LormevexMessageBox.Show(Strings.MESMenuNotSupported);
                ShellCloseApp(null, null);
            }
            else
            {
                // Otherwise the sub-app selection is cleared and user options are reloaded for the
                // current session.
                sessionMgr.SubAppId = null;
                sessionMgr.LayoutManager.UserOptionsManager.LoadUserOptions(sessionMgr.SessionCache.CurrentSession);
            }
        }

        /// <summary>
        /// Invokes Launch method on <see cref="EducationHelper"/> providing the Main Menu data manager data set Menu property as parameter
        /// </summary>
        private void LaunchEducationCoursesUI()
        {
            // The education UI launches only when menu data and its Menu table both exist.
            // Otherwise the call does nothing.
            MenuDataSet menuData = sessionMgr.MenuDataManager.MenuData;
            if (menuData != null && menuData.Menu != null)
            {
                EducationHelper.Launch(sessionMgr.SessionCache.CurrentSession, menuData.Menu);
            }
        }
        #endregion

        #region C# functions
        /// <summary>
        /// Method used to change the company and site in currently open embedded homepage browser using Javascript.
        /// </summary>
        public void ChangeCompanyOnHomePage(string newCompanyId, string newCompanyName, string newPlantId, string newPlantName)
        {
            // Produces a JavaScript object literal rather than strict JSON, with unquoted keys and
            // single-quoted values. For example, ("C1","Main","S1","North") gives {newCompanyId:
            // 'C1',newCompanyName: 'Main',newSiteId: 'S1',newSiteName: 'North'}. Plant values go
            // out under the site keys.
            string data = "{newCompanyId: '" + newCompanyId + "'," +
                         "newCompanyName: '" + newCompanyName + "'," +
                         "newSiteId: '" + newPlantId + "'," +
                         "newSiteName: '" + newPlantName + "'}";

            webHomePage.PostMessageToHomePage("companyChanged", data);
        }

        /// <summary>
        /// Method used to notify the embedded homepage browser that a form was closed to refresh recents tiles.
        /// </summary>
        public void NotifyFormClosed(string menuID, string program)
        {
            // Sends the closed form's menu ID and program under "appFormClosed", in the same
            // single-quoted literal style.
            string data = "{menuID: '" + menuID + "'," +
                         "program: '" + program + "'}";

            webHomePage.PostMessageToHomePage("appFormClosed", data);
        }

        /// <summary>
        /// Method used to notify the homepage that favorites have been changed, so the position of items in the homepage items can get properly refreshed.
        /// </summary>
        public void NotifyFavoritesChanged()
        {
            // The message carries no data. The page reacts to the "favoritesChanged" name alone.
            webHomePage.PostMessageToHomePage("favoritesChanged", "{}");
        }

        /// <summary>
        /// Handles updating the homepage visibility related components, by using the post message to set them manually.
        /// This method is called when the PreferencesChanged event is fired.
        /// </summary>
        private void PreferencesChanged(object sender, EventArgs e)
        {
            // Each visibility flag is lowercased so it reads as a JavaScript boolean. For example,
            // ShowLanguage true becomes showLanguage: true.
            StatusPanelItemVisibilityDeterminer determiner = BaseApp.SessionMgr.CreateStatusPanelItemVisibilityDeterminer();
            string data = "{showLanguage: " + determiner.ShowLanguage.ToString().ToLower() + ", " +
                          "showAppServer: " + determiner.ShowServer.ToString().ToLower() + ", " +
                          "showSolution: " + determiner.ShowSolution.ToString().ToLower() + ", " +
                          "showUser: " + determiner.ShowUserId.ToString().ToLower() + ", " +
                          "showWorkstation: " + determiner.ShowWorkstation.ToString().ToLower() + ", }";

            webHomePage.PostMessageToHomePage("preferencesChanged", data);
        }

        /// <summary>
        /// Handles updating the recent tile in the embedded homepage browser.
        /// This method is called when the HistoryChanged event is fired.
        /// </summary>
        private void HistoryItemsChanged(object sender, HistoryChangeEventArgs e)
        {
            // Clear and Reload map to payload-free messages. Any other action sends one item as
            // recentsChanged with its menu ID and description.
            if (e.Action == HistoryAction.Clear)
            {
                webHomePage.PostMessageToHomePage("clearRecents", "{}");
            }
            else if (e.Action == HistoryAction.Reload)
            {
                webHomePage.PostMessageToHomePage("loadRecents", "{}");
            }
            else
            {
                string data = "{MenuID: '" + e.MenuId + "'," +
                              "MenuDesc: '" + e.MenuDescription + "'}";

                webHomePage.PostMessageToHomePage("recentsChanged", data);
            }
        }


        /// <summary>
        /// Handles posting message to reload layout on the Home Page after login from SSO or Change Company
        /// </summary>
        private void LayoutManager_ReloadLayoutOnHomepage(object sender, bool replaceFavorites)
        {
            // The flag is written as a literal true or false inside the payload.
            webHomePage.PostMessageToHomePage("reloadHomePageLayout", "{replaceFavorites: " + (replaceFavorites ? "true" : "false") + "}");
        }


        private void LayoutManager_ReloadUserOptionsOnHomepage(object sender, EventArgs e)
        {
            // Payload-free message. The page reloads user options on its own.
            webHomePage.PostMessageToHomePage("reloadUserOptions", "{}");
        }

        /// <summary>
        /// Handles adding custom tiles, in this case for form links, to the menu tile.
        /// </summary>
        public void AddFormLinkTile(int groupID, string groupTitle, string color, string title, string path, string appServer,
            string company, string plant, Guid imageRowId)
        {
            // GroupID is written as a bare number, and every other field is single-quoted. The
            // image row ID uses the Guid's default text form.
            string data = "{GroupID: " + groupID.ToString() +
                      ", GroupTitle: '" + groupTitle + "'" +
                      ", Color: '" + color + "'" +
                      ", Title: '" + title + "'" +
                      ", Path: '" + path + "'" +
                      ", Appserver: '" + appServer + "'" +
                      ", Company: '" + company + "'" +
                      ", Plant: '" + plant + "'" +
                      ", ImageRowID: '" + imageRowId.ToString() + "'}";

            webHomePage.PostMessageToHomePage("addFormLinkTile", data);
        }

        /// <summary>
        /// Requests the information about available tile groups in an asynchronous manner and 
        /// calls the provided callback when information is available (home page notifies it is ready)
        /// </summary>
        public void RequestGroups(Action<Dictionary<int, string>, int?> callback)
        {
            // The callback is stored before the request is posted, so the page's later reply
            // through ShellRefreshTileGroups can find it. A second call replaces the earlier
            // callback.
            refreshTileGroupsCallback = callback;
            webHomePage.PostMessageToHomePage("groupsRequested", "{}");
        }

        /// <summary>
        /// Handles updating the session values, shown in the embedded homepage browser.
        /// This method is called when the SessionValuesChanged event is fired.
        /// </summary>
        private void SessionMgr_SessionValuesChanged(object sender, EventArgs e)
        {
            // Pushes the same JSON that ShellGetSessionInfo returns, so pushed and pulled session
            // values share one shape.
            string data = BuildSessionValuesJson();

            webHomePage.PostMessageToHomePage("refreshSessionValues", data);
        }

        private void SessionMgr_NewDiscoveryViewIdAvailable(object sender, NewDiscoveryViewEventArgs eventArgs)
        {
            // Sends the new view ID and tile guid as single-quoted values under
            // "reloadDataDiscoveryTile".
            string data = "{NewViewId:'" + eventArgs.NewViewId + "', TileGuid:'" + eventArgs.TileGuid + "'}";

            webHomePage.PostMessageToHomePage("reloadDataDiscoveryTile", data);
        }
        #endregion
    }
}
