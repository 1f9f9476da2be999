using Ice.Lib.Framework;
using Ice.Lib.Searches;
using IceShell.Apps.Controls.Touch;
using Infragistics.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using EO.WebBrowser.DOM;
using System.Windows.Interop;
using Brironix.Mfg.UICommon.ShellApps;
using Brironix.Hosting;
using Ice.Core.Preferences;

namespace IceShell
{
  public partial class SearchPanel : UserControl
  {
	#region Class Variables
	GestureTrackerManager _gestureMgr;
	Shell shellApp;

	double? _previousWidth;
	bool _isOpen;

	SearchManager activeSearchManager = null;

	SearchListItem currentSearchItem;
	DispatcherTimerContainingAction _timer;

	bool prevOperationStillPending = false;

	#endregion

	#region Lifecycle
	public SearchPanel()
	{
		InitializeComponent();

		// Cycle keeps Tab focus inside the panel instead of moving to the rest of the shell.
		this.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Cycle);

		_gestureMgr = new GestureTrackerManager(this);
		_gestureMgr.Tap += new GestureFinishedEventHandler(SearchPanel_Tap);
	}

	public Shell ShellApp
	{
		get { return shellApp; }
		set {
			shellApp = value;
			// Add tile change hook for form seraches
			ShellCurrentBar currentBar = shellApp.CurrentBar;
			if (currentBar != null)
			{
				currentBar.TileAdded += CurrentBar_TileAdded;
				currentBar.TileRemoved += CurrentBar_TileRemoved;
			}
		}
	}
	#endregion

	public string Title
	{
		set
		{
			TitleTextBlock.Text = value;
		}
	}


	public bool IsOpen
	{
		get { return _isOpen; }
		set
		{
			// Only change if different - and was open before
			if (value != _isOpen)
			{
				if (value)
				{
					// Updaate provider panel
					BuildWebSearches();

					// Slide open
					this.Visibility = Visibility.Visible;
					shellApp.SearchSplitter.Visibility = Visibility.Visible;
					if (_previousWidth != null)
					{
						// Column 2 of the shell grid holds this panel; the width saved on close is
						// restored on reopen.
						shellApp.ShellGrid.ColumnDefinitions[2].Width = new GridLength((double)_previousWidth);
					}

					// Focus is set after a short delay so the panel is visible and laid out before
					// the text box takes focus.
					UIHelper.SetTimeout((int)50, setSearchFocus);
				}
				else
				{
					this.Visibility = Visibility.Collapsed;
					shellApp.SearchSplitter.Visibility = Visibility.Collapsed;

					// Only a width above zero is saved, so a column already collapsed to zero does
					// not replace a good width.
					if (shellApp.ShellGrid.ColumnDefinitions[2].ActualWidth > 0)
					{
						_previousWidth = shellApp.ShellGrid.ColumnDefinitions[2].ActualWidth;
					}
					shellApp.ShellGrid.ColumnDefinitions[2].Width = GridLength.Auto;
				}
			}

			_isOpen = value;
		}
	}

	public string CurrentSearchKey
	{
		get
		{
			if (currentSearchItem != null)
			{
				return currentSearchItem.Key;
			}

			return null;
		}
		set
		{
			// Store current to be able to remove afterwards
			SearchListItem storeOldItem = currentSearchItem;

			// Clear
			if (value == null)
			{
				// Remove current search search selection if we have one
				if (currentSearchItem != null)
				{
					currentSearchItem.IsSelected = false;
					currentSearchItem = null;
				}
				return;
			}
			else
			{
				// Remove current search search selection if we have one
				if (currentSearchItem != null)
				{
					currentSearchItem.IsSelected = false;
					currentSearchItem = null;
				}

				// Set new value
				currentSearchItem = selectItemByKey(value, SystemSearches);
				if (currentSearchItem == null)
				{
					currentSearchItem = selectItemByKey(value, WebSearches);
				}
				if (currentSearchItem == null)
				{
					currentSearchItem = selectItemByKey(value, FormSearches);
				}

				if (currentSearchItem == null)
				{
					// Should not get here ... we are in trouble
					return;
				}
				else
				{
					// Wait for things to move around
					DispatcherHelper.WaitForPriority();
					// Focus on the filter text box
					setSearchFocus();

					string filter = null;
					//* Only do if has value
					if (!string.IsNullOrEmpty(SearchTextBox.Text))
					{
						filter = SearchTextBox.Text;
					}

					WinFormApp winApp = null;
					if (currentSearchItem.WinApp != null && currentSearchItem.WinApp is WinFormApp)
					{
						winApp = (WinFormApp)currentSearchItem.WinApp;
					}

					// Check if open
					if (shellApp.CurrentBar.IsAppOpen(currentSearchItem.SearchResultsAppKey))
					{
						// Select it
						shellApp.Load(currentSearchItem.SearchResultsAppKey, null, true, null);

						// Preload filter
						if (currentSearchItem.IsFormSearch)
						{
							((WinFormSearchResultsApp)shellApp.CurrentBar.GetTileByKey(currentSearchItem.SearchResultsAppKey).AppInstance).UpdateSearch(currentSearchItem.Title, filter, winApp);
						}
						else if(currentSearchItem.SearchResultsAppKey == "browsersearchresults")
						{
							if(activeSearchManager != null)
							{
								activeSearchManager.Key = currentSearchItem.Key;
							}
							((BrowserSearchResultsApp)shellApp.CurrentBar.GetTileByKey(currentSearchItem.SearchResultsAppKey).AppInstance).DoSearch(filter);
						}
					}
					else
					{
						//Create the search manager with the new current selection
						if (activeSearchManager != null)
						{
							activeSearchManager = null;
						}
						activeSearchManager = new SearchManager(value, currentSearchItem.SearchResultsAppKey);

						// Need to set title for form searches
						if (currentSearchItem.IsFormSearch)
						{
							activeSearchManager.Title = currentSearchItem.Title;
						}					

						shellApp.Load(currentSearchItem.SearchResultsAppKey, null, true, activeSearchManager);

						// Remove old one now
						if (storeOldItem != null)
						{
							// The old tile is removed only after the new one loads, so a results
							// tile is still present throughout the switch.
							shellApp.CurrentBar.Remove(storeOldItem.SearchResultsAppKey);
						}
					}

					if (!string.IsNullOrEmpty(filter))
					{
						// Set after create in case app changed adorners
						SearchTextBox.Text = filter;
					}
				}
			}
		}
	}

	public SearchListItem CurrentSearchItem
    {
		get{return currentSearchItem;}
    }

	public void Open(BaseApp app)
    {
		if (IsOpen)
        {
			// Already open - so ignore
			return;
        }

		TitleTextBlock.Foreground = (Brush)BaseApp.SessionMgr.LastColorPalette.GetFgColor("Background3");
		string newKey = CurrentSearchKey;
		if (string.IsNullOrEmpty(newKey))
		{
			// default to seelcted app
			newKey = app.SearchKey;
		}

		IsOpen = true;
		// IsOpen must go first: opening rebuilds the web searches, and the key is looked up in
		// those panels.
		CurrentSearchKey = newKey;
	}

	public void SyncWithApp(BaseApp app)
	{
		if(app.ActiveSearchManager != null)
        {
			//Popup current searches

			//set the current search info
			activeSearchManager = app.ActiveSearchManager;
			SearchTextBox.Text = app.ActiveSearchManager.FilterValue;

			//Show the search results
			IsOpen = true;
		}
		else
        {
			//close the evidence of a current search
			IsOpen = false;
        }
    }

	public void BuildWebSearches()
	{
		// Clear existing
		WebSearches.Children.Clear();

		// Add active options
		foreach (SearchProvider provider in SearchManager.GetSearchProviders().Values)
		{
			if (provider.IsActivated)
			{
				SearchListItem item = new SearchListItem(provider.Host, provider.ShortName, null, "browsersearchresults");
				item.PathImage = provider.Image;
				item.ItemClick += SearchListItem_ItemClick;
				WebSearches.Children.Add(item);

				// Rebuilding recreates the items, so the selected web search is marked again here.
				if (CurrentSearchKey == provider.Host)
				{
					item.IsSelected = true;
				}
			}
		}
	}
	#region Setup
	private void setSearchFocus()
	{
		SearchTextBox.Focus();
	}

	// Search stack panel setup - select appropriate child panel and item
	private SearchListItem selectItemByKey(string key, StackPanel panel)
	{
		foreach (SearchListItem item in UIHelper.FindVisualChildren<SearchListItem>(panel, true))
		{
			if (item.Key == key)
			{
				// Found the one for us
				selectPanel(panel);
				selectItem(item, panel);

				item.IsSelected = true;
				return item;
			}
		}

		// No found
		return null;
	}

	// Move panel to front
	private void selectPanel(StackPanel parentPanel)
	{
		if (ItemsStack.Children.IndexOf(parentPanel) != 0)
		{
			// BeginInit and EndInit group the remove and insert into one update.
			ItemsStack.BeginInit();
			ItemsStack.Children.Remove(parentPanel);
			ItemsStack.Children.Insert(0, parentPanel);

			// The separator is kept just below the front panel.
			ItemsStack.Children.Remove(Separator);
			ItemsStack.Children.Insert(1, Separator);
			ItemsStack.EndInit();
		}
	}

	// Move child to front of parent
	private void selectItem(SearchListItem item, StackPanel parentPanel)
	{
		if (parentPanel.Children.IndexOf(item) != 0)
		{	
			parentPanel.BeginInit();
			parentPanel.Children.Remove(item);
			parentPanel.Children.Insert(0, item);
			parentPanel.EndInit();
		}
	}	

	// Select the first item in the list (top of the stack panel)
	private void selectFirst()
	{
		StackPanel panel = ItemsStack.Children[0] as StackPanel;
		if (panel != null && panel.Children.Count > 0 && panel.Children[0] is SearchListItem)
		{
			// First panel has them
			SearchListItem item = (SearchListItem)panel.Children[0];
			CurrentSearchKey = item.Key;
			return;
		}

		// Try system searches (ie not forms or)
		panel = ItemsStack.Children[2] as StackPanel;
		if (panel != null && panel.Children.Count > 0 && panel.Children[0] is SearchListItem)
		{
			// First panel has them
			SearchListItem item = (SearchListItem)panel.Children[0];
			CurrentSearchKey = item.Key;
		}
	}
	#endregion


	#region Menu Handling
	private void CurrentBar_TileAdded(object sender, CurrentBarTileArgs e)
	{
		// Need to add menu options if form and not already in list
		if (e.App.IsWinApp)
		{
			WinFormApp form = e.App as WinFormApp;
			if (form != null && form.CanSearch)
			{
				SearchListItem item = new SearchListItem(e.App.FormInfo, e.App);
				item.ItemClick += SearchListItem_ItemClick;
				FormSearches.Children.Add(item);
				Separator.Visibility = Visibility.Visible;
			}
		}
	}

	private void CurrentBar_TileRemoved(object sender, CurrentBarTileArgs e)
	{
		if (e.App.IsWinApp)
		{
			// Need to remove from current menu options
			bool needReset = false;
			foreach (SearchListItem item in UIHelper.FindVisualChildren<SearchListItem>(FormSearches, true))
			{
				if(item.IsFormSearch && item.Key == e.App.FormInfo.MenuID)
				{
					if (item == currentSearchItem)
					{
						needReset = true;
					}
					FormSearches.Children.Remove(item);
					break;
				}
			}

			// Hides the separator once no form searches remain.
			if (FormSearches.Children.Count == 0)
			{
				Separator.Visibility = Visibility.Collapsed;
			}

			if(needReset)
            {
				// The removed item was the current search, so another one is picked from the top.
				selectFirst();
            }
		}
	}
	#endregion

	#region Events
	private void SearchPanel_Tap(object sender, InputEventArgs e)
	{
		if(e.OriginalSource == ImageX)
		{
			SearchTextBox.Text = "";
			e.Handled = true;
		}
		else if(e.OriginalSource == SearchButton)
		{
			searchClicked(e);
		}
	}

	private void ImageX_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		SearchTextBox.Text = "";
		e.Handled = true;
	}

	private void SearchButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		searchClicked(e);
	}

	private void searchClicked(InputEventArgs e)
	{
		// Search-button and Return searches run only for apps without AutoFilter; auto filtering
		// apps react to typing.
		if (activeSearchManager != null && !activeSearchManager.ResultsApp.AutoFilter)
		{
			//Execute the search
			if (currentSearchItem != null && currentSearchItem.IsFormSearch)
			{
				//forms use the strong bridge to the forms session and not the ice utils session so we need a awinapp to save the search
				if (currentSearchItem.WinApp != null && currentSearchItem.WinApp is WinFormApp)
				{
					activeSearchManager.DoSearch(SearchTextBox.Text, (WinFormApp)currentSearchItem.WinApp);
				}
			}
			else
			{
				activeSearchManager.DoSearch(SearchTextBox.Text);
			}
		}

		e.Handled = true;
	}

	private void SearchListItem_ItemClick(object sender, EventArgs e)
	{
		// Drops a click that comes in while the previous selection change is still running.
		if (prevOperationStillPending && e is InputEventArgs)
		{
			// previous operation is still pending. Just give up on this
			((InputEventArgs)e).Handled = true;
			return;
		}

		// doing the operation here handlers inside that might end as pending
		prevOperationStillPending = true;

		//Create the search manager with the new current selection
		SearchListItem item = (SearchListItem)sender;
		CurrentSearchKey = item.Key;

		// done!
		prevOperationStillPending = false;
	}

	private void UserControl_Loaded(object sender, RoutedEventArgs e)
	{
		if (BaseApp.SessionMgr != null)
		{
			// Listen for session initialized to turn on enterprise search
			BaseApp.SessionMgr.SessionInitialized += setupEnterpriseSearch;
		}
	}

	private void setupEnterpriseSearch(object sender, EventArgs e)
	{
		Ice.Core.Session session = BaseApp.SessionMgr.SessionCache.CurrentSession;
		if (session != null)
		{
			// New session
			EnterpriseSearchManager shellSearchManager = EnterpriseSearchManager.ForSession(session);
			if(shellSearchManager.CanSearch)
            {
				EnterpriseSearchItem.Visibility = Visibility.Visible;
            }
		}
	}
	#endregion

	#region Text Change
	private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
	{
		// Only for auto filter apps - should not get here if not anyway
		if(activeSearchManager != null && !activeSearchManager.ResultsApp.AutoFilter)
        {
			return;
        }
		
		//If the current search type is a "filter" search (ie. menus, form searches)nd has an active search manager
		if (activeSearchManager != null)
		{
			//Kill the timer if currently waiting for the next keystroke pause
			if (_timer != null)
			{
				_timer.Stop();
				_timer = null;
			}
			//Assign the new search string to the current Search Manager
			activeSearchManager.FilterValue = SearchTextBox.Text;
			//Wait until there's a pause in the typing for active filtering
			_timer = UIHelper.SetTimeout(2000, loadAllResults);
		}
	}

	//Show all results
	private void loadAllResults()
	{
		activeSearchManager.ShowAll();
		_timer = null;
	}

	private void SearchTextBox_KeyUp(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			searchClicked(e);
		}
	}
	#endregion
  }
}
