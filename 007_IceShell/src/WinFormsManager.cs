/*
 * Tracks shell apps that host WinForms forms on the main shell form, and drives how those forms
 * are launched, reused and torn down. The launch methods first validate the menu row or shortcut
 * and choose a session. A menu-row launch may also pick a cached form. The calling app's shell is
 * then asked to load a host app. ShowWinForm later marshals onto MainForm's UI thread, where the
 * form is created or reactivated and its events are wired to the host. The static dictionary, the
 * indexKey counter and _menuIDBeingLaunched are shared state across all of these calls. When a
 * form closes, WinFormEvent is raised and the host's entry is removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Ice.Lib;
using Ice.Lib.Broadcast;
using Ice.Lib.Framework;
using Ice.Lib.UI;
using Ice.BO;
using Ice.Core;

namespace IceShell
{
    /// <summary>
    /// Manages opened Main forms containing winforms (Sandbox and MainShell open in their own processes)
    /// </summary>
    static internal class WinFormsManager
    {
        /// <summary>
        /// Keys are host apps and values are the forms they show. A host is added with a null value
        /// and receives its form only when SetWinFormForWinFormHostMgr runs after the form has been
        /// created.
        /// </summary>
        private static Dictionary<WinFormApp, IStackableForm> winformAppsList = new Dictionary<WinFormApp, IStackableForm>();

        /// <summary>
        /// Event is triggered for MainForm only from applications that open a winform inside the MainForm (multiple forms (ex: ERP, etc.) per application are supported).
        /// </summary>
        public static event Action<Form, WinFormEventType, WinFormEventArgs> WinFormEvent;

        /// <summary>
        /// WinForms have reached a certain states from opening to closing
        /// </summary>
        public enum WinFormEventType
        {
            /// <summary>
            /// Call in Form.Shown
            /// </summary>
            Shown,

            /// <summary>
            /// Called in Form.Activated
            /// </summary>
            Activated,

            /// <summary>
            /// Called in Form.Closed
            /// </summary>
            Closed,

            /// <summary>
            /// Called in Form.VisibleChanged
            /// </summary>
            VisibleChanged
        }

        private delegate void WindowsFormShowDelegate(Form uiform);
        /// <summary>
        /// Assigning the method group to this Action selects the (WinFormApp, bool) overload of
        /// ShowFormOnMainForm_MessageLoop, which BeginInvoke then receives as a concrete delegate.
        /// </summary>
        private static Action<WinFormApp, bool> formShow;

        /// <summary>
        /// The MainForm
        /// </summary>
        public static ShellMenuForm MainForm;
        /// <summary>
        /// This is the index given to the next host added. It rises by one per addition and returns
        /// to zero only when the dictionary empties. For example, add A (0) and B (1), remove A,
        /// then add C (2); once B and C are both removed, the next host gets 0 again.
        /// </summary>
        private static int indexKey;

        /// <summary>
        /// Closes the MainForm
        /// </summary>
        public static void Shutdown()
        {
            if (MainForm != null)
            {
                // The close and the reset of the field are passed to SafeInvoke as one action, so
                // MainForm is cleared only after Close returns.
                MainForm.SafeInvoke(() =>
                {
                    MainForm.Close();
                    MainForm = null;
                });
            }
        }
        /// <summary>
        /// Displays the given winform (as independent main form) on the Main Form
        /// </summary>
        public static void ShowWinForm(WinFormApp winBaseApp, bool reActivate = false)
        {
            formShow = ShowFormOnMainForm_MessageLoop;
            // BeginInvoke queues the call on MainForm's UI thread and returns at once, so the form
            // is created after this method has returned. MainForm must already be set, or this
            // line throws NullReferenceException.
            MainForm.BeginInvoke(formShow,winBaseApp,reActivate);
        }
        /// <summary>
        /// Displays the given winform (as independent main form) on the Main Form
        /// </summary>
        public static void ShowWinForm(Form uiform)
        {
            // The explicit delegate type selects the Form overload of
            // ShowFormOnMainForm_MessageLoop.
            MainForm.BeginInvoke(new WindowsFormShowDelegate(ShowFormOnMainForm_MessageLoop), uiform);
        }
        /// <summary>
        /// Obtains the menuID of the last form scheduled to get launched
        /// </summary>
        public static string MenuIDBeingLaunched
        {
            get { return _menuIDBeingLaunched; }
            set { _menuIDBeingLaunched = value; }
        }

        static private string _menuIDBeingLaunched;

        /// <summary>
        /// A launch runs in this order: validation and the duplicate-launch guard, session
        /// resolution, attaching options, building WinFormData, and display. A null session clears
        /// the guard so the same menu can be tried again. Shortcut information takes precedence
        /// over the menu row, and only a menu-row launch looks for a cached form to reuse.
        /// </summary>
        public static void LaunchWinFormHostApp(BaseApp callingApp, MenuDataSet.MenuRow menuRow, bool isSelected = true, string companyID = null, string appserverUrl = null,
                                              ShortcutInformation shortcutInformation = null, string plantID = null, object launchFormOptions = null, Session sessionToUse = null) 
        {
            if (!ValidateParameters(menuRow, shortcutInformation))
                return;

            Session session = GetSessionToLaunchForm(callingApp, menuRow, shortcutInformation, companyID, appserverUrl, plantID, sessionToUse);
            if (session == null)
            {
                MenuIDBeingLaunched = null;
                return;
            }

            if (launchFormOptions is LaunchFormOptions)
            {
                LaunchFormOptions options = ((LaunchFormOptions)launchFormOptions);
                if (options.Sender == null)
                    options.Sender = new Ice.Lib.Framework.ILauncher(session);

                // Clone copies the schema without rows, so m1 ends up holding only this row.
                // LoadDataRow with acceptChanges true stores it as unchanged.
                var m1 = menuRow.Table.DataSet.Clone();
                // load row manually in case the menu row is a NewRow, DataTable.ImportRow throws exception in this case.
                m1.Tables[0].LoadDataRow(menuRow.ItemArray, true);
                options.MenuDataSet = m1;
            }

            IStackableForm stackedForm = null;
            WinFormData data;
            if (shortcutInformation != null)
            {
                data = new WinFormData(session, shortcutInformation, launchFormOptions);
            }
            else if (menuRow != null)
            {
                stackedForm = getStackedForm(menuRow, session);
                data = new WinFormData(session, menuRow, launchFormOptions);
            }
            else
            {
                return;
            }

            BaseApp.SessionMgr.SessionCache.MenuCache.GetMenu(session);
            DisplayWinFormBaseApp(stackedForm, callingApp, data, isSelected);
        }

        /// <summary>
        /// Works like LaunchWinFormHostApp but without shortcuts, options or an explicit session.
        /// When the favorite's company differs from companyID, the same MenuID is looked up in the
        /// resolved session's menu for that company.
        /// </summary>
        public static void LaunchFavoriteApp(BaseApp callingApp, MenuDataSet.MenuRow menuRow, bool isSelected = true,
                                             string companyID = null, string appserverUrl = null, string plantID = null)
        {
            if (!ValidateParameters(menuRow, null))
            {
                return;
            }
            Session session = GetSessionToLaunchForm(callingApp, menuRow, null, companyID, appserverUrl, plantID, null);
            if (session == null)
            {
                MenuIDBeingLaunched = null;
                return;
            }
            var menuData = BaseApp.SessionMgr.SessionCache.MenuCache.GetMenu(session);
            MenuDataSet.MenuRow menuRowToLaunch = menuRow;
            if (menuRow.Company != companyID)
            {
                // Single quotes are doubled to suit DataTable.Select expression syntax, so a
                // MenuID of O'X is written as 'O''X'. A null companyID matches an empty Company.
                // The row is replaced only on exactly one match; zero or several matches keep the
                // favorite's own row.
                var rows = menuData.Menu.Select("MenuID = '" + menuRow.MenuID.Replace("'", "''") + "' AND Company = '" + (companyID ?? string.Empty).Replace("'", "''") + "'");
                if (rows.Length == 1)
                    menuRowToLaunch = (MenuDataSet.MenuRow)rows[0];
            }
            // The cached-form lookup uses the favorite's own menuRow, while the data handed to the
            // host carries menuRowToLaunch.
            IStackableForm stackedForm = getStackedForm(menuRow, session);
            WinFormData data = new WinFormData(session, menuRowToLaunch, null);
            DisplayWinFormBaseApp(stackedForm, callingApp, data, isSelected);
        }

        

        /// <summary>
        /// Returns false when there is nothing to launch, or when the menu row repeats the MenuID
        /// recorded as being launched. Otherwise it records the row's MenuID as the one being
        /// launched. A shortcut-only call always passes and leaves the recorded MenuID unchanged.
        /// Within this class the record is cleared only when session resolution returns null.
        /// </summary>
        private static bool ValidateParameters(MenuDataSet.MenuRow menuRow, ShortcutInformation shortcutInformation)
        {
            if (menuRow == null && shortcutInformation == null)
                return false;

            if (menuRow != null && _menuIDBeingLaunched != null && menuRow.MenuID == _menuIDBeingLaunched)
                return false;

            if (menuRow != null && menuRow.MenuID != _menuIDBeingLaunched)
                _menuIDBeingLaunched = menuRow.MenuID;
            return true;
        }
        /// <summary>
        /// Sessions are chosen in this order. An explicit sessionToUse wins. Next, a companyID or
        /// plantID that differs from the current one fetches a cached session for that server,
        /// company and plant, using the current session's app server when none is given. Next, a
        /// shortcut uses its own server, company and site. Otherwise the current session is used. A
        /// blank companyID or plantID counts as no change.
        /// </summary>
        private static Session GetSessionToLaunchForm(BaseApp callingApp, MenuDataSet.MenuRow menuRow, ShortcutInformation shortcutInformation,
            string companyID, string appServerUrl, string plantID, Session sessionToUse)
        {
            Session session = BaseApp.SessionMgr.SessionCache.CurrentSession;

            if (sessionToUse != null)
                session = sessionToUse;
            else if ((!string.IsNullOrEmpty(companyID) && companyID != BaseApp.SessionMgr.CurrentCompanyID) ||
                     (!string.IsNullOrEmpty(plantID) && plantID != BaseApp.SessionMgr.CurrentPlantID))
            {
                if (string.IsNullOrEmpty(appServerUrl))
                    appServerUrl = BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer;

                //get the session for the caller. 
                session = BaseApp.SessionMgr.GetCachedSession(appServerUrl, companyID, plantID, true);

                //change current session
                if (session != null && session == BaseApp.SessionMgr.SessionCache.CurrentSession)
                    BaseApp.SessionMgr.SetupNewSession(callingApp, companyID);
            }
            else if (shortcutInformation != null) 
            {
                session = BaseApp.SessionMgr.SessionCache.GetCachedSession(shortcutInformation.AppServer, shortcutInformation.Company, shortcutInformation.Site);
            }            
            return session;
        }

        /// <summary>
        /// Copies the row into a one-row data set and asks the form stacker for a cached form
        /// matching it. A row whose ShortChar01 value is "VerifyMode" never reuses a cached form.
        /// Any exception yields null, including the cast failure when ShortChar01 holds DBNull, so
        /// the caller simply opens a fresh form.
        /// </summary>
        private static IStackableForm getStackedForm(MenuDataSet.MenuRow menuRow, Session session)
        {
            try
            {
                // The clone starts with no rows, so after LoadDataRow, Menu[0] is this row.
                MenuDataSet menuDS = (MenuDataSet)menuRow.Table.DataSet.Clone();
                menuDS.Menu.LoadDataRow(menuRow.ItemArray, true);
                IStackableForm result = getCachedForm(session, menuDS);

                DataColumn column = menuDS.Menu.Columns["ShortChar01"];
                if (column != null)
                {
                    if (menuDS.Menu.Rows.Count > 0)
                    {
                        if ((((string)menuDS.Menu[0][column]) == "VerifyMode"))
                        {
                            result = null;
                        }
                    }
                }

                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a cached form based on the given data set for the specified session.
        /// If modifier keys are pressed, bypass loading the form from the cache.
        /// </summary>
        private static IStackableForm getCachedForm(object session, MenuDataSet menuDS)
        {
            // Only the Shift key is tested. Holding it during launch skips the cache and opens a
            // new form instance.
            if ((Form.ModifierKeys & Keys.Shift) != 0)
                return null;

            try
            {
                // A session argument that is not a Session raises InvalidCastException here. That
                // exception is caught below, traced, and returned as null.
                return BroadcastClient.FormStacker.GetCachedForm(session, new MenuRowIdentifier((Session)session, menuDS));
            }
            catch (Exception ex)
            {
                TraceProvider.TraceCatchException(ex);
                return null;
            }
        }

        /// <summary>
        /// Are there any open win forms
        /// </summary>
        public static bool HasWinFormsOpen()
        {
            return winformAppsList != null && winformAppsList.Count > 0;
        }
        /// <summary>
        /// Close any open winforms
        /// </summary>
        public static void CloseOpenWinForms()
        {
            if (winformAppsList == null) return;
            // Iterating over a snapshot of the keys keeps the loop valid if closing a form removes
            // its entry, as uiForm_FormClosed does.
            foreach (WinFormApp app in winformAppsList.Keys.ToArray())
            {
                app.CloseForm();
            }
        }

        /// <summary>
        /// When the chosen cached form already belongs to a host, that host's IndexKey is passed as
        /// the key and the host is marked InRelaunch. Otherwise the key stays null. The literal app
        /// name is what LoadWinApp receives in both cases.
        /// </summary>
        public static void DisplayWinFormBaseApp(IStackableForm form, BaseApp callingApp, object winAppData, bool isSelected)
        {
            string key = null;
            if (form != null)
            {
                WinFormApp winFormApp = GetAppForWinForm(form);
                if (winFormApp != null)
                {
                    key = winFormApp.IndexKey.ToString();
                    winFormApp.InRelaunch = true;
                }
            }
            callingApp.ShellApp.LoadWinApp("pseudowinapp", key, winAppData, callingApp, isSelected);
        }
        /// <summary>
        /// Adds WinFormApp to the list of apps that are host for winforms
        /// </summary>
        public static void AddWinFormHostMgr(WinFormApp app)
        {
            if (winformAppsList == null)
                winformAppsList = new Dictionary<WinFormApp, IStackableForm>();
            // Dictionary.Add throws ArgumentException for a host that is already present, so each
            // host must be added only once before it is removed.
            winformAppsList.Add(app, null);
            app.IndexKey = indexKey;
            indexKey++;
        }
        /// <summary>
        /// Removes WinFormApp from the list of apps that are host for winforms
        /// </summary>
        public static void RemoveWinFormHostMgr(WinFormApp app)
        {
            // Removing a host that is not present does nothing. Removing the last host restarts
            // the index counter at zero.
            winformAppsList.Remove(app);
            if (winformAppsList.Count == 0)
                indexKey = 0;
        }

        public static void SetWinFormForWinFormHostMgr(IStackableForm form, WinFormApp app)
        {
            // The indexer adds or overwrites the entry. A form that is not an IStackableForm
            // arrives as null and leaves the value null.
            winformAppsList[app] = form;
        }
        /// <summary>
        /// The reverse lookup scans every entry. With a null form argument, any host whose form is
        /// still null matches, and the first such host in dictionary order is returned.
        /// </summary>
        public static WinFormApp GetAppForWinForm(IStackableForm form)
        {
            if (winformAppsList.ContainsValue(form))
                return winformAppsList.Keys.Where(k => winformAppsList[k] == form).FirstOrDefault();               
            return null;
        }

        /// <summary>
        /// Displays the given winform (as independent main form) on the Main Form
        /// </summary>
        private static void ShowFormOnMainForm_MessageLoop(Form uiForm)
        {
            // The form is shown first and then set to Normal, so a minimized form comes up
            // visible.
            uiForm.Show();
            uiForm.WindowState = FormWindowState.Normal;
        }


        /// <summary>
        /// Displays the given winform (as independent main form) on the Main Form
        /// </summary>
        private static void ShowFormOnMainForm_MessageLoop(WinFormApp winApp, bool reactivate)
        {
            if(winApp!=null)
                winApp.RestoreCallingThreadCulture();
            
            MainForm.Activate();
            Form uiForm = null;
            // The reactivate path reuses the form already stored for the host. If the host is
            // missing or its value is not a Form, uiForm stays null and the cleanup branch below
            // removes the host.
            if (reactivate)
            {
                IStackableForm stackableForm;
                if (winformAppsList.TryGetValue(winApp, out stackableForm))
                {
                    Form f = stackableForm as Form;
                    if (f != null)
                    {
                        uiForm = f;                        
                    }
                }
            }
            else
            {
                // For a new launch, shortcut information takes precedence over the menu row,
                // mirroring the order used in LaunchWinFormHostApp.
                if (winApp.FormData != null && winApp.FormData.ShortcutInformation != null)
                {   
                    LaunchShortcut.LaunchShortcutXml(
                        winApp.FormData.Session,
                        winApp.FormData.ShortcutInformation, ref uiForm);
                }
                else
                {
                    Startup.LaunchUIApp(winApp.FormData.MenuRow, winApp.FormData.Session, out uiForm, winApp.LaunchFormOptions);
                }                
            }
            // A form that failed to be created and a form disposed during launch both fall through
            // to the cleanup branch.
            if (uiForm != null && !uiForm.IsDisposed)
            {
                if (reactivate)
                {
                    // LastWindowState is set when shell navigation minimized the form. Restoring
                    // it also clears it, so the next reactivation falls back to simply
                    // un-minimizing.
                    if (winApp.LastWindowState.HasValue)
                    {
                        uiForm.WindowState = winApp.LastWindowState.Value;
                        winApp.LastWindowState = null;
                    }
                    else
                    {
                        if (uiForm.WindowState == FormWindowState.Minimized)
                            uiForm.WindowState = FormWindowState.Normal;
                    }                      
                    uiForm.Invalidate();
                    uiForm.Activate();
                }
                else
                {
                    // Apps not selected on load open minimized. Screen sizing applies only to
                    // newly launched forms.
                    if (!winApp.IsSelectedOnLoad)
                        uiForm.WindowState = FormWindowState.Minimized;
                    if (AppSettingsHandler.SetFormToScreenSize)
                        Ice.Lib.Framework.FormFunctions.SetToScreenSize(uiForm);
                }

                // Registering the form here is what lets every event handler below find its host
                // through GetAppForWinForm. A form without a registered host is ignored by those
                // handlers.
                SetWinFormForWinFormHostMgr(uiForm as IStackableForm, winApp);
                winApp.WinFormInstance = uiForm;
                uiForm.Shown += uiForm_Shown;
                uiForm.VisibleChanged += uiForm_VisibleChanged;
                uiForm.Activated += uiForm_Activated;
                uiForm.FormClosed += uiForm_FormClosed;
               
                // Lormevex forms also raise navigation, tooltip and restart events. These are
                // routed to the host app and unhooked again in uiForm_FormClosed.
                if(uiForm is LormevexBaseForm)
                {
                    LormevexBaseForm lormevexBForm = uiForm as LormevexBaseForm;
                    lormevexBForm.ShellNavigation += lormevexBForm_ShellNavigation;
                    lormevexBForm.ShowTooltip += lormevexBForm_ShowTooltip;
                    lormevexBForm.RestartForm += lormevexBForm_RestartForm;
                }
            }
            else
            {
                if (winApp != null)
                {
                    // On failure, the host's bar entry and its splash loading entry are removed
                    // through SafeInvoke, and then the host is dropped from the dictionary.
                    winApp.SafeInvoke(()=>
                    {
                        winApp.ShellApp.CurrentBar.Remove(winApp.Key, true);
                        //Remove loading form in the splash screen of ERP forms that failed to open.
                        winApp.ShellApp.RemoveLoadingForm(winApp.FormInfo.MenuID); 
                    },false);
                }
                RemoveWinFormHostMgr(winApp); 
            }
        }    

        private static void lormevexBForm_ShowTooltip(object sender, ShellShowTooltipArgs args)
        {
            var iForm = sender as IStackableForm;
            var baseApp = GetAppForWinForm(iForm);
            if (baseApp != null)
            {
                baseApp.SafeInvoke(()=>
                {
                      baseApp.LormevexBForm_ShowTooltip(args);
                },false);
            }
          
        }
        private static void lormevexBForm_ShellNavigation(object sender, string key)
        {
            var iForm = sender as IStackableForm;
            var baseApp = GetAppForWinForm(iForm);
            if (baseApp != null)
            {
                // SafeInvoke returns an object, which is cast to bool here. When navigation is
                // accepted, the form's window state is saved in LastWindowState and the form is
                // minimized; the reactivate path restores that state later.
                bool navigate = (bool)baseApp.SafeInvoke(()=>
                {
                    return baseApp.LormevexBForm_ShellNavigation(key);
                }, true);

                if (navigate) 
                {
                    //minimize the form after going into background
                    baseApp.LastWindowState = ((Form)iForm).WindowState; 
                    ((Form)iForm).WindowState = FormWindowState.Minimized;
                }
            }
        }

        /// <summary>
        /// Raises WinFormEvent through the host's SafeInvoke with null arguments, and only for
        /// forms that still have a registered host.
        /// </summary>
        static void uiForm_VisibleChanged(object sender, EventArgs e)
        {
             var baseApp = GetAppForWinForm(sender as IStackableForm);
            if (baseApp != null)
            {
                baseApp.SafeInvoke(()=>
                {
                    if (WinFormEvent != null)
                        WinFormEvent(sender as Form, WinFormEventType.VisibleChanged, null);
                },false);
            }
        }
        private static void uiForm_Activated(object sender, EventArgs e)
        {
            var baseApp = GetAppForWinForm(sender as IStackableForm);
            if (baseApp != null)
            {
                baseApp.SafeInvoke(()=>
                {
                    if (WinFormEvent != null)
                        WinFormEvent(sender as Form, WinFormEventType.Activated, null);
                },false);
            }
        }
        /// <summary>
        /// Activates the form, and the key control for Lormevex forms, before raising Shown. Unlike
        /// the other notifications, Shown carries WinFormEventArgs for the form.
        /// </summary>
        private static void  uiForm_Shown(object sender, EventArgs e)
        {
            var uiForm = sender as Form;
            if (uiForm != null)
                uiForm.Activate();

            LormevexBaseForm lormevexBForm = sender as LormevexBaseForm;
            if (lormevexBForm != null)
                lormevexBForm.activateKeyControl(true);

            var baseApp = GetAppForWinForm(sender as IStackableForm);
            if (baseApp != null)
            {
                var args = new WinFormEventArgs(sender as Form);
                baseApp.SafeInvoke(()=>
                {
                    if (WinFormEvent != null)
                        WinFormEvent(sender as Form, WinFormEventType.Shown,args);
                },false);
            }
        }
        /// <summary>
        /// Raises Closed first, while the host can still be found, then removes the host and
        /// unhooks the handlers wired in ShowFormOnMainForm_MessageLoop.
        /// </summary>
        static void uiForm_FormClosed(object sender, FormClosedEventArgs e)
        {
             var baseApp = GetAppForWinForm(sender as IStackableForm);
            if (baseApp != null)
            {
                baseApp.SafeInvoke(()=>
                {
                    if (WinFormEvent != null)
                        WinFormEvent(sender as Form, WinFormEventType.Closed,null);
                },false);
                // After this removal GetAppForWinForm no longer finds the host, so handlers for
                // later events from this form return without action.
                RemoveWinFormHostMgr(baseApp); 
                ((Form)sender).Shown -= uiForm_Shown;
                ((Form)sender).Activated -= uiForm_Activated;
                ((Form)sender).FormClosed -= uiForm_FormClosed;
                if (sender is LormevexBaseForm)
                {
                    LormevexBaseForm lormevexBForm = sender as LormevexBaseForm;
                    lormevexBForm.ShellNavigation -= lormevexBForm_ShellNavigation;
                    lormevexBForm.ShowTooltip -= lormevexBForm_ShowTooltip;
                    lormevexBForm.RestartForm -= lormevexBForm_RestartForm;
                }
            }
        }

        /// <summary>
        /// Closes the current instance and relaunches through the same calling app, using the row
        /// carried by the event. The relaunch passes through ValidateParameters, so it is skipped
        /// if the row's MenuID equals the one still recorded as being launched.
        /// </summary>
        static void lormevexBForm_RestartForm(object sender, RestartFormEventArgs e)
        {
            var baseApp = GetAppForWinForm(sender as IStackableForm);
            baseApp.WinFormInstance.Close();
            WinFormsManager.LaunchWinFormHostApp(baseApp.CallingApp, e.MenuRow, true);
            e.Handled = true;
        }
    }
}
