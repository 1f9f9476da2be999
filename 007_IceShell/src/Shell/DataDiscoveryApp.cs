using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media.Imaging;
using IceShell.Resources;

namespace IceShell.Apps.DataDiscovery
{
    /// <summary>
    /// Shows a data discovery page (its list of views, a new view or one view) in the shell's web
    /// browser. The page tells the shell through the EddExternal object when it has created a view
    /// or wants to close; a new view's id is passed on to the home page tile that asked for it
    /// (CurrentTileGuid).
    /// </summary>
    public class DataDiscoveryApp : BaseApp, IHWnd
    {
        public const string KEY = "datadiscovery";

        private readonly string key;
        private readonly string url;
        private readonly Grid contentPanel = new Grid();
        private readonly Image contentImage = new Image { Visibility = Visibility.Hidden };
        private readonly System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser { ScriptErrorsSuppressed = true };

        public DataDiscoveryApp(string url)
        {
            // Built in code, so without a XAML name scope: BaseApp registers and finds its header
            // by name in this one.
            NameScope.SetNameScope(this, new NameScope());
            this.url = url ?? BaseApp.SessionMgr.CurrentEddUrl;
            // The key Shell.Load looks an open app up by: the URL asked for, if any, after the name.
            key = string.IsNullOrEmpty(url) ? KEY : KEY + Shell.KeySeparator + url;

            // BaseApp_Loaded puts the header in row 0 of this grid; the page fills row 1 under it.
            var grid = new Grid();
            contentPanel.Children.Add(new WindowsFormsHost { Child = browser });
            Grid.SetRow(contentPanel, 1);
            Grid.SetRow(contentImage, 1);
            grid.Children.Add(contentPanel);
            grid.Children.Add(contentImage);
            Content = grid;
        }

        public override string Key
        {
            get { return key; }
        }

        public override string Title
        {
            get { return Strings.App_NewTile_DataDiscovery; }
        }

        public override RenderTargetBitmap Snapshot
        {
            get { return BrowserApp.CaptureBrowserBitmap(browser); }
        }

        public override bool HasChangeCompanyLink
        {
            get { return false; }
        }

        /// <summary>
        /// The home page tile that opened the page; a view created here is reported for it.
        /// </summary>
        public string CurrentTileGuid { get; set; }

        public Image GetContentImage()
        {
            return contentImage;
        }

        public Grid GetContentPanel()
        {
            return contentPanel;
        }

        public override void AppClosing()
        {
            if (ShellApp != null)
            {
                ShellApp.DiscoveryViewIdChanged -= ShellApp_DiscoveryViewIdChanged;
            }

            browser.Dispose();
            base.AppClosing();
        }

        protected override void OnLoaded()
        {
            browser.ObjectForScripting = new EddExternal(this);
            ShellApp.DiscoveryViewIdChanged += ShellApp_DiscoveryViewIdChanged;
            try
            {
                browser.Navigate(new Uri(url));
            }
            catch (Exception)
            {
                // An address that is not a valid URI leaves the page blank.
            }
        }

        private void ShellApp_DiscoveryViewIdChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ShellApp.NewDiscoveryViewId) && !string.IsNullOrEmpty(CurrentTileGuid))
            {
                SessionMgr.OnNewDiscoveryViewId(ShellApp.NewDiscoveryViewId, CurrentTileGuid);
            }
        }
    }
}
