using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Ice.Lib.Framework;
using IceShell.Apps.Controls;
using IceShell.Apps.Home;
using Form = System.Windows.Forms.Form;
using FormWindowState = System.Windows.Forms.FormWindowState;

namespace IceShell
{
    /// <summary>
    /// The shell's stand-in for a launched WinForms program form. The form runs as its own window
    /// on the menu form's thread; this app keeps its place in the current-apps bar (title and
    /// picture of the form), brings the form back when selected, passes the form's requests
    /// (navigate, tool tip) to the shell and leaves the bar when the form closes.
    /// </summary>
    public class WinFormApp : BaseApp
    {
        private readonly string baseKey;
        private readonly CultureInfo callingCulture;
        private readonly CultureInfo callingUICulture;
        private readonly Image formImage = new Image { Stretch = System.Windows.Media.Stretch.Uniform };
        private readonly TooltipControl tooltip = new TooltipControl();
        private string title;

        internal WinFormApp(string key, WinFormData formData, BaseApp callingApp)
        {
            baseKey = key;
            FormData = formData;
            CallingApp = callingApp;
            title = formData.MenuRow != null ? formData.MenuRow.MenuDesc : string.Empty;
            callingCulture = Thread.CurrentThread.CurrentCulture;
            callingUICulture = Thread.CurrentThread.CurrentUICulture;

            var grid = new Grid();
            grid.Children.Add(formImage);
            Content = grid;

            WinFormsManager.AddWinFormHostMgr(this);
            WinFormsManager.WinFormEvent += WinFormsManager_WinFormEvent;
        }

        public override string Key
        {
            get { return baseKey + Shell.KeySeparator + IndexKey; }
        }

        public override string Title
        {
            get { return title; }
        }

        public override bool IsWinApp
        {
            get { return true; }
        }

        public override bool ShowBars
        {
            get { return false; }
        }

        public override Menu FormInfo
        {
            get { return FormData.MenuRow == null ? null : new Menu(FormData.MenuRow, null); }
        }

        /// <summary>
        /// The picture of the form taken when it was shown (null before).
        /// </summary>
        public override RenderTargetBitmap Snapshot
        {
            get
            {
                var source = formImage.Source as BitmapSource;
                if (source == null || source.PixelWidth == 0 || source.PixelHeight == 0)
                {
                    return null;
                }

                var visual = new System.Windows.Media.DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    dc.DrawImage(source, new Rect(0, 0, source.PixelWidth, source.PixelHeight));
                }

                var bitmap = new RenderTargetBitmap(source.PixelWidth, source.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                bitmap.Render(visual);
                return bitmap;
            }
        }

        /// <summary>
        /// Position of this host among the open form hosts; part of its key.
        /// </summary>
        public int IndexKey { get; set; }

        /// <summary>
        /// Set while a cached form is being brought back instead of started anew.
        /// </summary>
        public bool InRelaunch { get; set; }

        internal WinFormData FormData { get; }

        public BaseApp CallingApp { get; }

        public object LaunchFormOptions
        {
            get { return FormData.LaunchFormOptions; }
        }

        /// <summary>
        /// Window state the form had when it was sent to the background by shell navigation.
        /// </summary>
        public FormWindowState? LastWindowState { get; set; }

        /// <summary>
        /// The form shown for this app, once started.
        /// </summary>
        public Form WinFormInstance { get; set; }

        /// <summary>
        /// Whether the shell's search may be shown for the form.
        /// </summary>
        public bool CanSearch { get; private set; }

        /// <summary>
        /// Closes the form (its FormClosed takes the app out of the shell).
        /// </summary>
        public void CloseForm()
        {
            Form form = WinFormInstance;
            if (form != null && !form.IsDisposed)
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new Action(form.Close));
                }
                else
                {
                    form.Close();
                }
            }
            else
            {
                WinFormsManager.RemoveWinFormHostMgr(this);
                ShellApp?.CurrentBar.Remove(Key, true);
            }
        }

        /// <summary>
        /// The form is started on the menu form's thread with the culture of the thread that
        /// asked for it.
        /// </summary>
        public void RestoreCallingThreadCulture()
        {
            Thread.CurrentThread.CurrentCulture = callingCulture;
            Thread.CurrentThread.CurrentUICulture = callingUICulture;
        }

        /// <summary>
        /// Runs the action on this app's (WPF) thread; with wait the call returns when it is done.
        /// </summary>
        public void SafeInvoke(Action action, bool wait)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else if (wait)
            {
                Dispatcher.Invoke(action);
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Runs the function on this app's thread and returns its result (null when not waited for).
        /// </summary>
        public object SafeInvoke(Func<object> func, bool wait)
        {
            if (Dispatcher.CheckAccess())
            {
                return func();
            }

            if (wait)
            {
                return Dispatcher.Invoke(func);
            }

            Dispatcher.BeginInvoke(func);
            return null;
        }

        /// <summary>
        /// The form asks the shell to show a tool tip: it is shown on this app's tile.
        /// </summary>
        public void LormevexBForm_ShowTooltip(ShellShowTooltipArgs args)
        {
            if (ShellApp == null)
            {
                return;
            }

            ShellCurrentAppBarTile tile = ShellApp.CurrentBar.GetTileByKey(Key);
            ShellApp.CurrentBar.ShowTooltipForTile(tile, tooltip,
                () => tooltip.UpdateTooltip(tile.Image, Title, args.Text));
        }

        /// <summary>
        /// The form asks the shell to navigate (a navigation bar key); true when the shell went
        /// there, so the form steps into the background.
        /// </summary>
        public bool LormevexBForm_ShellNavigation(string key)
        {
            if (ShellApp == null)
            {
                return false;
            }

            switch (key)
            {
                case ShellNavigationBar.HomeButtonKey:
                    ShellApp.Load(BaseApp.SessionMgr.WebHomePageMode ? WebHomePageToggler.WebHomePageKey : HomePageApp.KEY, null, true);
                    return true;
                case ShellNavigationBar.PrevButtonKey:
                    ShellApp.CurrentBar.SelectPreviousTile(Key);
                    return true;
                case ShellNavigationBar.NextButtonKey:
                    ShellApp.CurrentBar.SelectNextTile(Key);
                    return true;
                case ShellNavigationBar.SearchButtonKey:
                    ShellApp.AppBarButtonClicked(ShellNavigationBar.SearchButtonKey);
                    return true;
                default:
                    if (ShellApp.CurrentBar.IsAppOpen(key))
                    {
                        ShellApp.CurrentBar.SelectTile(key);
                        return true;
                    }

                    return false;
            }
        }

        /// <summary>
        /// Hands a search from the shell's search panel to the form: the form comes to the front
        /// and the text goes into its key field.
        /// </summary>
        public void LoadSearchOnForm(string searchText)
        {
            Form form = WinFormInstance;
            if (form == null || form.IsDisposed)
            {
                return;
            }

            Action load = () =>
            {
                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Normal;
                }

                form.Activate();
                var baseForm = form as LormevexBaseForm;
                baseForm?.activateKeyControl(false);
                if (form.ActiveControl is System.Windows.Forms.TextBoxBase textBox)
                {
                    textBox.Text = searchText;
                    textBox.SelectAll();
                }
            };

            if (form.InvokeRequired)
            {
                form.Invoke(load);
            }
            else
            {
                load();
            }
        }

        public override void AppClosing()
        {
            WinFormsManager.WinFormEvent -= WinFormsManager_WinFormEvent;
            base.AppClosing();
        }

        /// <summary>
        /// Follows this app's form: once shown, the tile gets the form's title, picture and search
        /// ability and the loading indicator goes; when it closes, the app leaves the shell.
        /// </summary>
        private void WinFormsManager_WinFormEvent(Form form, WinFormsManager.WinFormEventType eventType, WinFormEventArgs args)
        {
            if (form == null || form != WinFormInstance)
            {
                return;
            }

            switch (eventType)
            {
                case WinFormsManager.WinFormEventType.Shown:
                    if (args != null)
                    {
                        title = args.FormTitle;
                        CanSearch = args.CanSearch;
                        formImage.Source = args.FormImage;
                    }

                    if (FormData.MenuRow != null)
                    {
                        ShellApp?.RemoveLoadingForm(FormData.MenuRow.MenuID);
                    }

                    CurrentBarTile?.Reset();
                    break;
                case WinFormsManager.WinFormEventType.Closed:
                    WinFormInstance = null;
                    (ShellApp?.CurrentHomeApp as Apps.HomePageWeb.IWebHomePage)?.NotifyFormClosed(FormData.MenuRow?.MenuID, FormData.MenuRow?.Arguments);
                    ShellApp?.CurrentBar.Remove(Key, true);
                    break;
            }
        }
    }
}
