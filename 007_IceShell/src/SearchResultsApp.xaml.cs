/*
 * Shows menu search results from a SearchManager by binding the result and filter lists to the
 * manager's collection views and registering itself as the manager's ResultsApp. One result tile
 * at a time can be made active by right-click or hold. Making a tile active highlights it and
 * draws context buttons: a context menu in web home page mode, app bar buttons otherwise. App bar
 * keys then open the add-to-home, favorites or details dialog for the tile's Menu. Tapping or
 * clicking a filter item sets the manager's SelectedFilterKey. On load, a deferred ShowAll runs
 * only if the filter text has not changed since, and session changes rebind the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using IceShell.Apps;
using IceShell.Apps.Controls;
using IceShell.Apps.Home;
using IceShell.Apps.MainMenu.Dialogs;
using Ice.Lib.Framework;
using Ice.Lib.Searches;

namespace IceShell
{
    /// <summary>
    /// Interaction logic for SearchResultsApp.xaml
    /// </summary>
    public partial class SearchResultsApp : BaseApp
    {
        public const string KEY = "searchresults";
        /// <summary>
        /// The single highlighted tile; change it only through ActiveItem so the highlight and
        /// context buttons stay in step.
        /// </summary>
        private BaseTile _activeItem;
        /// <summary>
        /// Default title, replaced by the search manager's title when a manager is given.
        /// </summary>
        private string _title = "Search Results"; 

        /// <summary>
        /// Builds the view only; no search manager or item sources are attached here.
        /// </summary>
        public SearchResultsApp()
        {
            this.InitializeComponent();
        }
        public SearchResultsApp(SearchManager searchManager)
        {
            this.InitializeComponent();
            // Both lists bind to the manager's views, so filtering done through those views shows
            // here without copying items.
            SearchItemsControl.ItemsSource = searchManager.ViewSource.View;
            FilterItemsControl.ItemsSource = searchManager.FilterItemsSource.View;

            _title = searchManager.Title; 
            this.ActiveSearchManager = searchManager;
            // Registers this app as the manager's results view; the manager keeps this reference.
            this.ActiveSearchManager.ResultsApp = this;

            // Web home page mode uses its own margins and a narrower placeholder.
            if (SessionMgr.WebHomePageMode)
            {
                TitlePanel.Margin = new Thickness(15, 25, 0, 0);
                FilterItemsBorderPanel.Margin = new Thickness(15, 55, 15, 0);
                PlaceholderStack.Width = 15;
            }
        }

        private void SessionMgr_CurrentSessionChanged(object sender, EventArgs e)
        {
            // Reassigns both sources from the manager so the lists follow whatever views it holds
            // for the new session.
            SearchItemsControl.ItemsSource = ActiveSearchManager.ViewSource.View;
            FilterItemsControl.ItemsSource = ActiveSearchManager.FilterItemsSource.View;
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

        /// <summary>
        /// Write-only; the text lands in FilterTextBlock, which BaseApp_Loaded compares later to
        /// decide whether to call ShowAll.
        /// </summary>
        public override string FilterValue
        {
            set
            {
                FilterTextBlock.Text = value;
            }
        }

        public BaseTile ActiveItem
        {
            get { return _activeItem; }
            set
            {
                // The old tile is cleared first, so at most one tile is activated and highlighted.
                if (_activeItem != null)
                {
                    _activeItem.Activated = false;
                    setMenuHighlight(_activeItem, false);
                }
                _activeItem = value;
                if (_activeItem != null)
                {
                    _activeItem.Activated = true;
                    setMenuHighlight(_activeItem, true);
                }
                // Redraws the context buttons for the new value; null clears the app bar buttons.
                drawContextItems();
            }
        }

        private void drawContextItems()
        {
            if (ActiveItem != null)
            {
                // Only tiles named MenuSearchItem carry a Menu in Tag; for any other active tile
                // nothing is redrawn and existing buttons stay.
                if (ActiveItem.Name == "MenuSearchItem")
                {
                    ClickableControl item = (ClickableControl)ActiveItem;
                    Menu m = (Menu)item.Tag;

                    // Folders and forms get different button sets; web mode shows them as a
                    // context menu at the item, otherwise the app bar is opened before its buttons
                    // are set.
                    if (SessionMgr.WebHomePageMode)
                    {
                        //build context button items for web homepage mode
                        IEnumerable<ContextMenuItem> cmenuitems = m.IsFolder ? ShellAppBarContextButtonBuilder.BuildSearchResultsAppFolderContextItems() : ShellAppBarContextButtonBuilder.BuildSearchResultsAppNonFolderContextItems();
                        
                        //draw context button items
                        ShowContextMenu(item, cmenuitems);
                    }
                    else
                    {
                        IEnumerable<ImageButton> cmenuitems = m.IsFolder ? ShellAppBarContextButtonBuilder.BuildSearchResultsAppFolderContextItems(this) : ShellAppBarContextButtonBuilder.BuildSearchResultsAppNonFolderContextItems(this);
                        
                        ShellApp.OpenAppBar();
                        ShellApp.AppBar.SetContextButtons(cmenuitems);
                    }

                    
                }

            }
            else
            {
                // No active item, so the app bar gets an empty button list.
                ImageButton[] emptyArray = new ImageButton[0];
                ShellApp.AppBar.SetContextButtons(emptyArray);
            }
        }

        /// <summary>
        /// Keys come from the buttons built in drawContextItems; each handled key closes the bars
        /// before opening its dialog.
        /// </summary>
        public override void AppBarButtonClicked(string key)
        {
            if (ActiveItem == null)
                return;

            if (ActiveItem.Name == "MenuSearchItem")
            {
                ClickableControl item = (ClickableControl)ActiveItem;
                Menu m = (Menu)item.Tag;
                // The base handler runs for every key before the specific cases.
                base.AppBarButtonClicked(key);

                if (key == "AddToHome")
                {
                    ShellApp.CloseBars();
                    newTileDialog.OpenForNewFormTile(ShellApp.CurrentHomeApp, m);
                    // Add-to-home drops the selection, whereas AddToFav and details keep the tile
                    // active and return focus to it.
                    ActiveItem = null;
                    this.Cursor = Cursors.Arrow;
                }
                else if (key == "AddToFav")
                {
                    ShellApp.CloseBars();
                    this.addToFavesDialog.Open(ShellApp.CurrentHomeApp, m.MenuID);
                    ActiveItem.Focus();
                    this.Cursor = Cursors.Arrow;
                }
                else if (key == "details")
                {
                    ShellApp.CloseBars();
                    this.menuInfoDialog.Open(m);
                    ActiveItem.Focus();
                    this.Cursor = Cursors.Arrow;
                }
            }
                        
            // The bars are closed for any key, including unrecognized keys and active tiles that
            // are not menu items.
            ShellApp.CloseBars();
        }

        public override bool AutoFilter
        {
            get
            {
                return true;
            }
        }

        private void BaseApp_Loaded(object sender, RoutedEventArgs e)
        {

            this.DataContext = this;
            // Snapshot of the filter text at load, compared inside the deferred callback.
            var curText = FilterTextBlock.Text;
            UIHelper.SetTimeout(500, new Action(() =>
            {
                this.Cursor = Cursors.Wait;
                // Example: text is "inv" at load and becomes "invo" before the callback runs; the
                // texts differ, so ShowAll is skipped and the typed filter is left in place.
                if (curText.Equals(FilterTextBlock.Text))
                {
                    ActiveSearchManager.ShowAll();
                }
                this.Cursor = Cursors.Arrow;
            }));
            
            // Subscribed on every load and removed on unload, so only one handler is ever attached.
            SessionMgr.CurrentSessionChanged -= SessionMgr_CurrentSessionChanged;
            SessionMgr.CurrentSessionChanged += SessionMgr_CurrentSessionChanged;
            this.Unloaded -= SearchResultsApp_Unloaded;
            this.Unloaded += SearchResultsApp_Unloaded;

        }

        private void SearchResultsApp_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching matters because the event holds a reference to this app for as long as the
            // handler is attached.
            SessionMgr.CurrentSessionChanged -= SessionMgr_CurrentSessionChanged;
        }

        private void MenuSearchItem_ItemClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            // The tile's Tag holds its Menu; a folder opens the menu app at that folder via
            // LastMenuVisited, and anything else opens as a WinForms host app from its MenuRow.
            Menu item = (Menu) ((ClickableControl)sender).Tag;
            if (item.IsFolder)
            {
                SessionMgr.LastMenuVisited = item.MenuID;
                ShellApp.Load("menu", null, true, null);
            }
            else
            {
                WinFormsManager.LaunchWinFormHostApp(this, item.MenuRow, true, null, null, null, null, null, null);
            }
        }
        private void setMenuHighlight(BaseTile item, bool visibleFlg)
        {
            // Highlighting is skipped entirely in web home page mode.
            if (SessionMgr.WebHomePageMode)
            {
                return;
            }

            Border visualBorders = null;
            // The first Border in the tile serves as its highlight; if the tile has none but has a
            // Grid, a 2-pixel HighlightColor border with a margin of -4 is added to the first
            // Grid, reaching 4 pixels past it on each side.
            var borders = UIHelper.FindVisualChildren<Border>(item, true);
            if (borders.Count == 0)
            {
                // check for tile
                var grids = UIHelper.FindVisualChildren<Grid>(item, true);
                if (grids.Count > 0)
                {
                    // add a border
                    visualBorders = new Border();
                    visualBorders.BorderThickness = new Thickness(2);
                    visualBorders.BorderBrush = (SolidColorBrush)FindResource("HighlightColor");
                    visualBorders.Margin = new Thickness(-4.0);
                    grids[0].Children.Add(visualBorders);
                }
            }
            else
            {
                visualBorders = borders[0];
            }
            if (visualBorders != null)
            {
                visualBorders.Visibility = visibleFlg ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void MenuSearchItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            itemActivate(sender, e);
        }

        private void itemActivate(object sender, InputEventArgs e)
        {
            ((BaseTile)sender).Activates = true;
            // Activating the already active tile toggles it off.
            if (ActiveItem == sender)
            {
                ActiveItem = null;
            }
            else
            {
                ActiveItem = (BaseTile)sender;
            }
            // Forces layout now so the highlight change shows at once.
            this.UpdateLayout();
            // Handled keeps app-level handlers such as BaseApp_MouseRightButtonUp from clearing
            // the selection just set.
            e.Handled = true;
        }

        public override void Hold(object sender, InputEventArgs e)
        {
            // Walks up from the touched element to its ClickableControl; holding anywhere else
            // clears the selection.
            ClickableControl item = UIHelper.FindVisualParent<ClickableControl>((DependencyObject)e.OriginalSource, true);
            if (item != null && item.Name == "MenuSearchItem")
            {
                itemActivate(item, e);
            }
            else
            {
                ActiveItem = null;
            }
        }

        private void BaseApp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any left or right button release that reaches the app unhandled clears the
            // selection.
            ActiveItem = null;
        }

        private void BaseApp_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ActiveItem = null;
        }

        public override void Tap(object sender, InputEventArgs e)
        {
            // A tap always clears the selection before checking for a filter item.
            ActiveItem = null;
            StackPanel item = null;
            // The tap may land on a filter's TextBlock or on its StackPanel; both resolve to the
            // StackPanel, which must have a Tag and lie inside FilterItemsControl.
            if (e.OriginalSource is TextBlock && ((TextBlock)e.OriginalSource).Parent is StackPanel)
            {
                item = (StackPanel)((TextBlock)e.OriginalSource).Parent;
            }
            else if (e.OriginalSource is StackPanel)
            {
                item = (StackPanel)e.OriginalSource;
            }

            if (item != null && item.Tag != null && UIHelper.Contains(FilterItemsControl, item))
            {
                filterItemClicked(item, e);
            }
        }

        private void FilterItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            filterItemClicked(sender, e);
        }

        private void filterItemClicked(object sender, InputEventArgs e)
        {
            if (ActiveSearchManager != null)
            {
                // The StackPanel's Tag text becomes the selected filter key; the event is marked
                // handled even when there is no manager.
                string header = ((StackPanel)sender).Tag.ToString();
                ActiveSearchManager.SelectedFilterKey = header;
            }
            e.Handled = true;
        }
    }
}
