/*
 * Shows form search results. A search manager supplies the title and receives this app as
 * ResultsApp. Searches run by writing the text into SearchString and asking a WinFormApp to load
 * the search on its form. On load the shell search panel's text is searched again, and
 * UpdateSearch retitles the header and searches again.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace IceShell
{
    /// <summary>
    /// Interaction logic for WinFormSearchResultsApp.xaml
    /// </summary>    
    public partial class WinFormSearchResultsApp : BaseApp
    {
        public const string KEY = "formsearchresults";
        private string _title = "Form Search Results";

        public WinFormSearchResultsApp()
        {
            // Without a manager the default title stays and ActiveSearchManager is not set.
            initialize(null);
        }

        public WinFormSearchResultsApp(SearchManager searchManager)
        {
            initialize(searchManager);            
        }

        /// <summary>
        /// Shared by both constructors, so the view is built before any manager fields are set.
        /// </summary>
        private void initialize(SearchManager searchManager)
        {
            this.InitializeComponent();
            if (searchManager != null)
            {
                _title = searchManager.Title;
                this.ActiveSearchManager = searchManager;
                this.ActiveSearchManager.ResultsApp = this;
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
            get
            {
                return KEY;
            }
        }

        public override string FilterValue
        {
            set
            {
                SearchString.Text = value;
            }
        }

        internal override void DoSearch(string searchText, WinFormApp winApp)
        {
            // Echoes the text in this app, then lets the form app run the search.
            SearchString.Text = searchText;
            winApp.LoadSearchOnForm(searchText);
        }

        protected override void OnLoaded()
        {
            // An empty search box means nothing is searched on load.
            if (!string.IsNullOrEmpty(ShellApp.SearchPanel.SearchTextBox.Text))
            {
                DoSearch(ShellApp.SearchPanel.SearchTextBox.Text, ShellApp.SearchPanel.CurrentSearchItem.WinApp as WinFormApp);
            }
        }

        internal void UpdateSearch(string title, string searchString, WinFormApp winApp)
        {
            // Also writes the title straight into the AppTitle text block under the first Grid's
            // AppHeaderGrid; a missing element anywhere along that path stops the header update
            // without error.
            _title = title;
            var searchGrid = UIHelper.FindVisualChildren<Grid>(this, true);
            if (searchGrid.Count > 0)
            {
                Grid grid = searchGrid[0];
                if (grid != null)
                {
                    Grid t = grid.FindName("AppHeaderGrid") as Grid;
                    if (t != null)
                    {
                        TextBlock o = t.FindName("AppTitle") as TextBlock;
                        if (o != null)
                        {
                            o.Text = _title;
                        }
                    }
                }
            }
            // A null or empty search string updates only the title.
            if (!string.IsNullOrEmpty(searchString))
            {
                DoSearch(searchString, winApp);
            }
        }
    }
}
