/*
 * A list entry with an icon and a title that stands for either a search provider or a menu form.
 * Mouse clicks, touch taps and the Return or Space key all go through Click, which raises
 * ItemClick. The provider constructor leaves the results app key open, and SearchResultsAppKey
 * then falls back to "searchresults". The form constructor marks the item as a form search that
 * opens "formsearchresults" for the given app. Title colours come from the session's palette,
 * except in web home page mode, where the title starts out black.
 */
namespace IceShell
{
    using Apps.Controls.Touch;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for SearchListItem.xaml
    /// </summary>
    public partial class SearchListItem : UserControl, IClickableObject
    {
        #region Private Vars

        // Added for touch support
        private GestureTrackerManager _gestureMgr;

        /// <summary>
        /// Only the form constructor sets this. Both other constructors leave it null.
        /// </summary>
        public BaseApp WinApp;
        private String key;
        private Boolean isFormSearch;
        private string _searchResultsAppKey;
        #endregion

        public SearchListItem()
        {
            this.InitializeComponent();
            // This constructor creates no gesture manager, so the item gets no touch Tap handling.
            this.WinApp = null;
            this.initForeground();
        }

        public SearchListItem(string key, string title, string image, string searchResultsAppKey = null)
        {
            this.InitializeComponent();
            this.key = key;
            this.Title = title;
            this.Image = image;
            // A null value here is resolved later by SearchResultsAppKey, not stored as a default.
            this._searchResultsAppKey = searchResultsAppKey;
            this.WinApp = null;

            _gestureMgr = new GestureTrackerManager(this);
            _gestureMgr.Tap += new GestureFinishedEventHandler(SearchListItem_Tap);
            this.initForeground();
        }

        public SearchListItem(Menu formInfo, BaseApp winApp)
        {
            this.InitializeComponent();
            IsFormSearch = true;
            this.key = formInfo.MenuID;
            this.Title = formInfo.MenuDesc;
            this.WinApp = winApp;
            this._searchResultsAppKey = "formsearchresults";
            // The icon is picked by the form's type, not by the form itself.
            this.Image = Menu.GetMenuImage32ResourceName(formInfo.GetMenuFormType());

            _gestureMgr = new GestureTrackerManager(this);
            _gestureMgr.Tap += new GestureFinishedEventHandler(SearchListItem_Tap);
            this.initForeground();
        }

        #region Properties
        public String Key
        {
            set { key = value; }
            get { return key; }
        }

        // Title is a simple wrapper of the ListTitle text
        public String Title
        {
            set { this.ListTitle.Text = value; }
            get { return this.ListTitle.Text; }
        }

        /// <summary>
        /// PathImage takes a complete URI, while Image prefixes UIHelper.IMG_PATH to a file name.
        /// Both ignore null and keep whatever icon was already set.
        /// </summary>
        public String PathImage
        {
            set { 
                if (value != null)
                    this.ListImage.Source = new BitmapImage(new Uri(value)); }
        }

        public String Image
        {
            set { 
                if (value != null)
                    this.ListImage.Source = new BitmapImage(new Uri(UIHelper.IMG_PATH + value)); }
        }

        /// <summary>
        /// Set-only. A selected item takes its background by resource reference to Background2, so
        /// the background follows theme changes. Its title uses that brush's foreground.
        /// </summary>
        public Boolean IsSelected
        {
            set {
                if (value)
                {
                    this.SetResourceReference(Control.BackgroundProperty, "Background2");
                    this.ListTitle.Foreground = BaseApp.SessionMgr.LastColorPalette.GetFgColor("Background2");
                }
                else
                {
                    // Deselecting clears the background and restores the Background3 foreground.
                    this.Background = new SolidColorBrush(Colors.Transparent);                    
                    this.ListTitle.Foreground = BaseApp.SessionMgr.LastColorPalette.GetFgColor("Background3");                    
                }
            }
        }

        public Boolean IsFormSearch
        {
            get { return this.isFormSearch; }
            set { this.isFormSearch = value; }
        }

        public string SearchResultsAppKey
        {
            // For example, an item built without a key reports "searchresults".
            get { return _searchResultsAppKey == null ? "searchresults" : _searchResultsAppKey; }
            set { _searchResultsAppKey = value; }
        }
        #endregion

        #region Events
        public event EventHandler ItemClick;
        #endregion

        public void Click(InputEventArgs e)
        {
            // With no subscribers, a click does nothing.
            if (ItemClick != null)
                ItemClick(this, e);
        }

        public bool IsDraggable()
        {
            return false;
        }

        public bool HasInnerScroller()
        {
            return false;
        }

        public bool IsInnerScroller(ScrollViewer scroller)
        {
            return false;
        }

        private void SearchListItem_Click(object sender, MouseButtonEventArgs e)
        {
            Click(e);
        }

        public void SearchListItem_Tap(object sender, InputEventArgs e)
        {
            Click(e);
        }

        private void SearchListItem_KeyUp(object sender, KeyEventArgs e)
        {
            // Return and Space act as a click, so the item can be activated from the keyboard.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
            {
                Click(e);
            }
        }

        private void initForeground()
        {
            // this class has a multi-colored background - force the foreground to be black while
            // running in web mode so the text is readable
            if (BaseApp.SessionMgr.WebHomePageMode == true)
            {
                this.ListTitle.Foreground = Brushes.Black;
            }
            else
            {
                this.ListTitle.Foreground = BaseApp.SessionMgr.LastColorPalette.GetFgColor("Background3");
            }
        }
    }
}
