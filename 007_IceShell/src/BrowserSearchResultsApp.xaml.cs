/*
 * Shows search results in a hosted web browser. When it is built with a SearchManager, it links
 * itself to that manager and opens the provider's host page. DoSearch fills the provider's URL
 * template with the escaped search text and navigates to it. Before each search, _beforeSearch
 * blurs and disables both the shell's search panel and this app and sets a wait cursor. The
 * browser's LoadCompleted event undoes this through _afterSearch. Because the content is a native
 * window (IsHwnd is true), Snapshot captures the browser through ImageContentPanel.
 */
namespace IceShell
{
    using Apps;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for BrowserSearchResultsApp.xaml
    /// </summary>
    public partial class BrowserSearchResultsApp : BaseApp, IHWnd
    {
        public const string KEY = "browsersearchresults";

        /// <summary>
        /// Stays empty unless a SearchManager is passed in, because only then is it set from the
        /// manager's title.
        /// </summary>
        private string _title = "";

        #region Constructors
        public BrowserSearchResultsApp()
        {
            initialize(null);
        }

        public BrowserSearchResultsApp(SearchManager searchManager)
        {
            initialize(searchManager);
        }
        #endregion

        private void initialize(SearchManager searchManager)
        {
            this.InitializeComponent();

            // This is hooked before any navigation, so even the first host page load runs
            // _afterSearch.
            browser.LoadCompleted += new LoadCompletedEventHandler(browser_LoadCompleted);

            // SearchManager is null on start-up
            if (searchManager != null)
            {
                _title = searchManager.Title;
                ActiveSearchManager = searchManager;
                // Registers this instance as the manager's results app, so the manager can reach
                // the app it opened.
                ActiveSearchManager.ResultsApp = this;

                // When the manager's key is not a known provider, no page is loaded.
                if (SearchManager.GetSearchProviders().ContainsKey(ActiveSearchManager.Key))
                {
                    SearchProvider searchProvider = SearchManager.GetSearchProviders()[ActiveSearchManager.Key];
                    browser.Navigate(new Uri("http://" + searchProvider.Host));
                }
            }
        }

        public override string Title
        {
            get
            {
                return _title;
            }
        }

        public override string Key
        {
            get { return KEY; }
        }

        public override Boolean IsHwnd
        {
            get
            {
                return true;
            }
        }

        public override RenderTargetBitmap Snapshot
        {
            get
            {
                return Apps.BitmapCapturer.CaptureBitmap(browser, ImageContentPanel);
            }
        }

        internal override void DoSearch(string searchText)
        {
            _beforeSearch();

            // An unknown provider key makes the search do nothing, so the UI disabled by
            // _beforeSearch is restored straight away.
            if (SearchManager.GetSearchProviders().ContainsKey(ActiveSearchManager.Key))
            {
                SearchProvider searchProvider = SearchManager.GetSearchProviders()[ActiveSearchManager.Key];

                // Blank or whitespace text shows the provider's home page. _afterSearch still runs
                // when that page finishes loading.
                if (String.IsNullOrWhiteSpace(searchText))
                {
                    browser.Navigate("http://" + searchProvider.Host);
                    return;
                }

                // The search text is escaped before it replaces {searchTerms}. For example, "a b"
                // becomes a%20b, so spaces and symbols cannot break the query.
                string url = searchProvider.Url.Replace("{searchTerms}", Uri.EscapeDataString(searchText));
                browser.Navigate(new Uri(url));
            }
            else
            {
                _afterSearch();
            }
        }

        void browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            _afterSearch();
        }

        protected override void OnLoaded()
        {
            // When the app loads, any text already in the shell's search box is searched at once.
            if (!String.IsNullOrEmpty(ShellApp.SearchPanel.SearchTextBox.Text))
            {
                this.DoSearch(ShellApp.SearchPanel.SearchTextBox.Text);
            }
        }

        private void _beforeSearch()
        {
            ShellApp.SearchPanel.BeginBlur();
            this.BeginBlur();
            ShellApp.SearchPanel.IsEnabled = false;
            this.IsEnabled = false;
            this.ShellApp.Cursor = Cursors.Wait;
            this.ShellApp.ForceCursor = true;
            DispatcherHelper.WaitForPriority();
        }

        /// <summary>
        /// Reverses _beforeSearch; it is called from LoadCompleted and when no provider is found,
        /// so a failed navigation that never completes leaves the UI disabled.
        /// </summary>
        private void _afterSearch()
        {
            this.ShellApp.Cursor = null;
            this.ShellApp.ForceCursor = false;
            ShellApp.SearchPanel.EndBlur();
            this.EndBlur();
            ShellApp.SearchPanel.IsEnabled = true;
            this.IsEnabled = true;
        }

        /// <summary>
        /// The image and grid accessors let callers swap between the live browser and a captured
        /// image.
        /// </summary>
        public System.Windows.Controls.Image GetContentImage()
        {
            return ImageContentPanel;
        }

        public Grid GetContentPanel()
        {
            return ContentPanel;
        }
    }
}
