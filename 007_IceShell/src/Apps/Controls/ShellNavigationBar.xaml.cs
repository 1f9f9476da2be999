using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IceShell.Apps.Controls {
    /// <summary>
    /// A useful control that contains the basic navigation buttons for the shell.
    /// </summary>
    public partial class ShellNavigationBar : UserControl {

        // Constant strings for keys
        public const string PrevButtonKey = "ShellPrevTool";
        public const string NextButtonKey = "ShellNextTool";
        public const string HomeButtonKey = "ShellHomeTool";
        public const string SearchButtonKey = "search";

        // Base App and Shell App
        private BaseApp _baseApp = null;
        /// <summary>
        /// The constructor reads baseApp.ShellApp at once, so the shell must already be loaded.
        /// </summary>
        private Shell _shellApp = null;

        // Buttons
        private ImageButton _prevButton = null;
        private ImageButton _nextButton = null;
        private ImageButton _homeButton = null;
        private ImageButton _searchButton = null;

        /// <summary>
        /// When true no buttons are created; the bar only hosts the tooltip, and every method
        /// touching the buttons checks this flag first.
        /// </summary>
        private bool _toolTipOnly = false;

        /// <summary>
        /// Constructor with the BaseApp reference. The navigation bar assumes that the shell has been properly loaded
        /// </summary>
        public ShellNavigationBar(BaseApp baseApp, bool toolTipOnly = false) {
            InitializeComponent();

            _baseApp = baseApp;
            _shellApp = _baseApp.ShellApp;
            _toolTipOnly = toolTipOnly;

            _buildButtons();

        }

        /// <summary>
        /// Build the navigation buttons
        /// </summary>
        private void _buildButtons() {

            if (_toolTipOnly) {
                return;
            }
            
            // The bar starts dimmed and is activated later by ActivateNavigationBar.
            NavButtonBar.ShowsActive = true;
            NavButtonBar.BarBaseApp = _baseApp;

            DimNavigationBar();

            // Make sure to create the events for when the mouse enters or leaves the button, so we can build 
            // a tooltip for it.

            // Previous
            _prevButton = AddNavButton("ShellNav-Prev-24.png", PrevButtonKey);

            // Next
            _nextButton = AddNavButton("ShellNav-Next-24.png", NextButtonKey);

            // Home
            _homeButton = AddNavButton("ShellNav-Home-24.png", HomeButtonKey);

            // Search
            _searchButton = AddNavButton("Metro-Search-32.png", SearchButtonKey);

            // Add the event handler for when the user clicks a button
            NavButtonBar.BarButtonClicked += new EventHandler<string>(NavButtonBar_ButtonClicked);
        }

        private ImageButton AddNavButton(string imageStr, string key) {

            // Each button carries its key, which the click and hover handlers switch on; a new
            // button needs a matching case in GetTooltipTileForButtonAction.
            ImageButton newImageButton = NavButtonBar.AddButton(imageStr, key, null, "MainBackground");
            newImageButton.Margin = new Thickness(2);
            newImageButton.MouseEnter += new MouseEventHandler(Button_MouseEnter);
            newImageButton.MouseLeave += new MouseEventHandler(Button_MouseLeave);

            return newImageButton;
        }

        #region Event Handlers



        /// <summary>
        /// Create the tooltip for the button that is being entered
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e) {
            // Hovering previews the tile the button would go to.
            _shellApp.CurrentBar.ShowTooltipForTile(GetTooltipTileForButtonAction((ImageButton)sender), tooltipPopup, null);
        }

        /// <summary>
        /// Given the button (by (image) key) return the tooltip tile for the next tile
        /// </summary>
        private ShellCurrentAppBarTile GetTooltipTileForButtonAction(ImageButton button) {
            ShellCurrentAppBarTile xret = null;
            ShellCurrentBar bar = _shellApp.CurrentBar;
            // Find the appropriate key
            switch (button.Key) {
                // Previous
                case ShellNavigationBar.PrevButtonKey:
                    xret = bar.GetPreviousTile();
                    break;

                // Next
                case ShellNavigationBar.NextButtonKey:
                    xret = bar.GetNextTile();
                    break;

                // Home
                case ShellNavigationBar.HomeButtonKey:
                    // Home relies on the current bar keeping the home tile at index 0.
                    xret = bar[0]; // The first tile will always be home
                    break;

                // Search
                case ShellNavigationBar.SearchButtonKey:
                    xret = bar.GetTileByKey("searchresults");
                    break;

                // Unknown
                default:
                    // Every button added in _buildButtons must have a case here, or hovering it
                    // throws.
                    throw new Exception("Unknown button key: " + button.Key + ".");
            }

            return xret;
        }

        /// <summary>
        /// Remove the tooltip on MouseLeave
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e) {
            tooltipPopup.Hide(false);
        }

        /// <summary>
        /// Handler for when a navigation button is clicked
        /// </summary>
        private void NavButtonBar_ButtonClicked(Object sender, string buttonKey) {
            switch (buttonKey) {
                // Previous
                case ShellNavigationBar.PrevButtonKey:
                    _shellApp.CurrentBar.SelectPreviousTile();
                    // After moving, the tooltip shows the next preview in the same direction, so
                    // repeated clicks keep a preview of the next target.
                    ShellCurrentAppBarTile prevTile = _shellApp.CurrentBar.GetPreviousTile();

                    _shellApp.CurrentBar.ShowTooltipForTile(prevTile, tooltipPopup, null);
                    break;

                // Next
                case ShellNavigationBar.NextButtonKey:
                    _shellApp.CurrentBar.SelectNextTile();
                    ShellCurrentAppBarTile nextTile = _shellApp.CurrentBar.GetNextTile();

                    _shellApp.CurrentBar.ShowTooltipForTile(nextTile, tooltipPopup, null);
                    break;

                // Home
                case ShellNavigationBar.HomeButtonKey:
                    // Home is loaded only when another app is current, so clicking it on home does
                    // nothing.
                    if (_shellApp.CurrentShellApp.Key != "home") {

                        // Load home
                        _shellApp.Load("home", null, true, null);
                    }
                    break;

                // Search
                case ShellNavigationBar.SearchButtonKey:
                    _shellApp.AppBarButtonClicked(ShellNavigationBar.SearchButtonKey);
                    break;


            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set the navigation bar to use the DimBarState
        /// </summary>
        internal void DimNavigationBar() {
            VisualStateManager.GoToState(this, "DimBarState", true);
        }

        /// <summary>
        /// Activate the navigation bar based on whether a certain button is enabled
        /// </summary>
        internal void ActivateNavigationBar() {

            UpdateNavigationBar();

            // Stays dimmed when no navigation button is enabled.
            if (!_toolTipOnly && (_prevButton.IsEnabled || _nextButton.IsEnabled || _homeButton.IsEnabled)) {
                VisualStateManager.GoToState(this, "ActivateBarState", true);
            }
        }

        /// <summary>
        /// Update the navigation bar based on whether or not the items are valid
        /// </summary>
        internal void UpdateNavigationBar() {

            if (_shellApp != null && !_toolTipOnly) {

                // Check for previous and next
                _prevButton.Enabled = _nextButton.Enabled = _shellApp.CurrentBar.CurrentAppsCount > 1;

                // Check for home
                _homeButton.Enabled = _shellApp.CurrentShellApp.Key != "home";

                // Check for search
                _searchButton.Enabled = _shellApp.CurrentShellApp.Key != "searchresults";
            }
        }

        #endregion

        private void ShellNavCtrl_Loaded(object sender, RoutedEventArgs e) {
            UpdateNavigationBar();
        }


        #region Tooltip Events
        /// <summary>
        /// Load the app when the tooltip is clicked
        /// </summary>
        /// <param name="sender">Sender of the tooltip event</param>
        /// <param name="e">EventArgs</param>
        private void tooltipPopup_TooltipClick(object sender, EventArgs e) {
            // The tooltip's Tag holds the key of the previewed app; a click selects that app
            // unless it is already current.
            string key = (sender as TooltipControl).Tag as string;
            
            if (key != null) { // Only if key is not null
                if (key != _shellApp.CurrentShellApp.Key) { // And we're not already at the app
                    _shellApp.CurrentBar.SelectTile(key);
                }
            }

            // Hide with force
            tooltipPopup.Hide(true);
        }
        #endregion
    }
}
