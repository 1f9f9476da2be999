/*
 * SearchManager holds the state behind one search in the shell's search panel: a title, an item
 * template key, a results view and, for the menu search only, a list of type filters with running
 * counts. The constructor picks a setup by key, and only the "menu" setup attaches a filter
 * handler; the other setups set a title and turn filtering off. Filter runs once per item on every
 * view refresh: FilterMenu checks the text and the selected type and tallies counts, and Filter
 * caps how many items are accepted while subset mode is on. refresh zeroes all counters before
 * refreshing the views, so the filter pass rebuilds them. Web search providers are read from an
 * XML file into a static dictionary on first request, and SearchProvider.IsActivated writes the
 * active host list back to the session.
 */
using Brironix.Mfg.UICommon.ShellApps;
using Ice.Adapters;
using Ice.Contracts;
using Ice.Core;
using Ice.Lib.Framework;
using Ice.Lib.Searches;
using Ice.Lib.Shell;
using Ice.UI.Toolbox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using static Ice.Lib.Framework.SearchResultsHandler;

namespace IceShell
{
	public class SearchManager
	{
		#region Class Vars
		CollectionViewSource _viewSource;
		CollectionViewSource _filterItemsSource;
		private string _title;
		private string _itemTemplate;
		private string _key;
		private BaseApp _resultsApp;
		private bool _filterEnabled;
		private bool _showSubset = true;
		/// <summary>
		/// Cap on accepted items while _showSubset is true; matches past it are still counted in
		/// _totalCnt, so ShowAll can tell that some were hidden.
		/// </summary>
		private const int SubsetItemsCount = 100;

		private ObservableCollection<FilterResultsItem> _filterItemsList = new ObservableCollection<FilterResultsItem>();
		string _filterValue = "";
		/// <summary>
		/// _totalCnt counts every item that passed filterByType in the last pass; _shownCnt counts
		/// only those that were accepted.
		/// </summary>
		int _totalCnt;
		int _shownCnt;
		#endregion

		#region Lifecycle
		/// <summary>
		/// Every branch except "menu" sets _filterEnabled back to false, so the true set above only
		/// lasts for the menu search.
		/// </summary>
		public SearchManager(string key, string appKey)
		{
			_key = key;
			_filterEnabled = true;

			switch (key)
			{
				case "menu":
					InitMenuSearch();
					break;

				case "enterprise":
					initEnterpriseSearch();
					break;

				default:
					if (appKey == "browsersearchresults")
					{
						initBrowserSearch();
					}
					else
					{
						initFormsSearch();
					}
					break;

			}

			// Hook to session manager changed to trigger. Clear totals for tile count displayed.
			BaseApp.SessionMgr.CurrentSessionChanged += SessionMgr_CurrentSessionChanged;
		}
		#endregion

		#region Properties
		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public CollectionViewSource ViewSource
		{
			get { return _viewSource; }
		}

		public CollectionViewSource FilterItemsSource
		{
			get { return _filterItemsSource; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string ItemTemplateKey
		{
			get { return _itemTemplate; }
		}

		public BaseApp ResultsApp
		{
			get { return _resultsApp; }
			set { _resultsApp = value; }
		}

		public bool EnableFilter
		{
			get
			{ return _filterEnabled; }
			set
			{_filterEnabled = value; }
		}

		/// <summary>
		/// The getter returns the key of the first selected entry, or null when none is selected;
		/// the setter selects only the entry whose key matches (none if there is no match) and then
		/// re-runs the filter pass with the current subset mode.
		/// </summary>
		public string SelectedFilterKey
		{
			get {
				foreach (FilterResultsItem item in _filterItemsList)
				{
					if (item.IsSelected)
					{
						return item.Key;
					}
				}

				return null;
			}
			set
			{
				foreach (FilterResultsItem item in _filterItemsList)
				{
					item.IsSelected = item.Key == value;
				}
				refresh(_showSubset);
			}
		}

		// Listeners
		void SessionMgr_CurrentSessionChanged(object sender, EventArgs e)
		{
			_totalCnt = 0;
			// For the menu search, a new session re-runs the menu setup, rebuilding the three filter entries and
			// hooking Filter onto the menu items view again.
			if (_key == "menu")
			{
				InitMenuSearch();
			}
		}
		#endregion

		#region Searches
		// Menu Search
		private void InitMenuSearch()
		{
			// Clearing first keeps repeated calls from a session change from adding duplicate
			// entries; FilterMenu reads entries 0, 1 and 2 by position as all, forms and folders,
			// so this add order must hold.
			_filterItemsList.Clear();

			// Set up
			_title = IceShell.Resources.Strings.App_SearchManager_Menus;
			_viewSource = BaseApp.SessionMgr.MenuDataManager.MenuItems;
			_itemTemplate = "MenuItemTemplate";

			// Filter stuff
			_filterItemsList.Add(new FilterResultsItem("all", IceShell.Resources.Strings.App_SearchManager_All));
			_filterItemsList.Add(new FilterResultsItem("forms", IceShell.Resources.Strings.App_SearchManager_Forms));
			_filterItemsList.Add(new FilterResultsItem("folders", IceShell.Resources.Strings.App_SearchManager_Folders));

			_filterItemsSource = new CollectionViewSource();
			_filterItemsSource.Source = _filterItemsList;
			if (_filterItemsList.Count > 0)
			{
				_filterItemsList[0].IsSelected = true;
			}			
			_viewSource.Filter += Filter;
		}

		/// <summary>
		/// The text match is a case-insensitive substring test on MenuDesc, and an empty filter
		/// matches everything. For example, with filter "ord" and type "folders", a form whose
		/// description holds "Order" is rejected but still adds 1 to the all and forms counts. If
		/// no type is selected, nothing is accepted.
		/// </summary>
		private bool FilterMenu(Menu option)
		{
			string type = SelectedFilterKey;
			bool accept = false;

			if (string.IsNullOrEmpty(_filterValue) || option.MenuDesc.IndexOf(_filterValue, StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				// No value in box or menu description contains value
				if (type == "all" || (type == "forms" && !option.IsFolder) || (type == "folders" && option.IsFolder))
				{
					accept = true;
				}

				// Update totals no matter what option we are on - so changing option dosnt mean we must refresh and rescan
				_filterItemsList[0].Count++;
				if (option.IsFolder)
				{
					_filterItemsList[2].Count++;
				}
				else
				{
					_filterItemsList[1].Count++;
				}
			}

			return accept;
		}

		/// <summary>
		/// Example: with subset mode on and 150 matches, items seen at totals 0 to 99 are accepted,
		/// so _shownCnt ends at 100 while _totalCnt ends at 150; ShowAll then sees 150 &gt; 100 and
		/// refreshes without the cap.
		/// </summary>
		private void Filter(object sender, FilterEventArgs e)
		{

			if (filterByType(e))
			{
				// Check taking subset
				if (_showSubset && _totalCnt >= SubsetItemsCount)
				{
					// Reached a 100 so no more
					e.Accepted = false;
				}
				else
				{
					e.Accepted = true;
					_shownCnt++;
				}

				_totalCnt++;
			}
			else
			{
				e.Accepted = false;
			}
		}
		#endregion

		/// <summary>
		/// Keys other than "menu" pass every item, so for them Filter only applies the subset cap.
		/// </summary>
		private bool filterByType(FilterEventArgs e)
		{
			bool include = true;

			if (_key == "menu")
			{
				include = FilterMenu(e.Item as Menu);
			}

			return include;
		}

		public string FilterValue
		{
			get { return _filterValue; }
			set
			{
				// Trimming means a change in surrounding whitespace alone does not count as a new
				// value and triggers no refresh.
				string newValue = value.Trim();
				if (newValue != _filterValue)
				{
					_filterValue = newValue;
					// Check if have attached app to content search of yet - if we do then we will only be able to
					// refresh when it asks so dont bother to refresh
					if (_resultsApp != null)
					{
						_resultsApp.FilterValue = newValue;
						// Use dispatcher so that the enum can finish and then refresh rather than refresh after each one. YUCK.
						Action action = new Action(() => { refresh(true); });
						// Queuing the refresh at ApplicationIdle delays it until the dispatcher
						// has no higher-priority work left.
						_resultsApp.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, action);
					}
				}
			}
		}

		/// <summary>
		/// Counters are zeroed before View.Refresh because the Filter pass rebuilds them; the
		/// filter list view is refreshed after it, so the counts it shows come from the new pass.
		/// </summary>
		private void refresh(bool showSubset)
		{
			if (ViewSource != null)
			{
				foreach (FilterResultsItem item in _filterItemsList)
				{
					item.Count = 0;
				}
				_totalCnt = 0;
				_shownCnt = 0;

				_showSubset = showSubset;
				if (string.IsNullOrEmpty(_filterValue))
				{
					// Be nice if item has no filter by default - show all
					_showSubset = true;
				}

				ViewSource.View.Refresh();
				FilterItemsSource.View.Refresh();
			}
		}

		/// <summary>
		/// Refreshes without the cap only when the last pass hid items; with an empty filter,
		/// refresh turns subset mode back on anyway.
		/// </summary>
		public void ShowAll()
		{
			if (_totalCnt > _shownCnt)
			{
				refresh(false);
			}
		}

		
		/// <summary>
		/// Setting FilterValue first stores the trimmed text and, when a results app is attached,
		/// passes it on and queues a refresh; ResultsApp must be set before this is called.
		/// </summary>
		internal void DoSearch(string searchString, WinFormApp winApp = null)
		{
			FilterValue = searchString;
			if (winApp == null)
			{
				ResultsApp.DoSearch(searchString);
			}
			else
			{
				ResultsApp.DoSearch(searchString, winApp);
			}
		}

		#region Product Searches
		private void initEnterpriseSearch()
		{
			_title = IceShell.Resources.Strings.App_SearchManager_EnterpriseSearch;
			_filterEnabled = false;
		}
		#endregion

		#region Web Searches
		private void initBrowserSearch()
		{
			_filterEnabled = false;
		}
		#endregion

		#region Form Searches
		private void initFormsSearch()
		{
			_title = IceShell.Resources.Strings.App_SearchManager_FormSearch;
			_filterEnabled = false;
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Null until GetSearchProviders runs, so SetProviderActivated does nothing before then.
		/// </summary>
		static Dictionary<string, SearchProvider> _searchProviders;

		public static void SetProviderActivated(string host, bool activatedFlg)
		{
			if(_searchProviders != null && _searchProviders.ContainsKey(host))
			{
				_searchProviders[host].IsActivated = activatedFlg;
			}
		}

		/// <summary>
		/// The file is read once: if it is missing, the empty dictionary is cached and never
		/// reloaded. Hosts are the keys, so a repeated Host would make Add throw. LocalImage is the
		/// only optional element.
		/// </summary>
		public static Dictionary<string, SearchProvider> GetSearchProviders()
		{
			if (_searchProviders == null)
			{
				_searchProviders = new Dictionary<string, SearchProvider>();
				if (System.IO.File.Exists(LormevexString.ResourcePath + "\\ShellSearchProviders.xml"))
				{
					// Load this up from xml

					var providers = System.Xml.Linq.XDocument.Load(LormevexString.ResourcePath + "\\ShellSearchProviders.xml")
					.Descendants("Provider")
						.Select(item => new
						{
							host = item.Element("Host").Value,
							shortName = item.Element("ShortName").Value,
							desc = item.Element("Description").Value,
							url = item.Element("Url").Attribute("template").Value,
							image = item.Element("Image").Value,
							localImage = item.Element("LocalImage") == null ? null : item.Element("LocalImage").Value
						});

					foreach (var provider in providers)
					{
						_searchProviders.Add(provider.host, new SearchProvider(provider.host, provider.shortName, provider.desc, provider.url, provider.image, provider.localImage));
					}
				}
			}

			return _searchProviders;
		}
		#endregion
	}

	public class SearchProvider
	{
		string _host;
		string _shortName;
		string _desc;
		string _url;
		string _image;
		string _localImage;

		public SearchProvider(string host, string shortName, string desc, string url, string image, string localImage)
		{
			_host = host;
			_shortName = shortName;
			_desc = desc;
			_url = url;
			_image = image;
			_localImage = localImage;
		}

		public string Host { get { return _host; } }

		public string ShortName { get { return _shortName; } }

		public string Description { get { return _desc; } }

		public string Url { get { return _url; } }

		/// <summary>
		/// A local image, prefixed with UIHelper.IMG_PATH, takes precedence over the configured
		/// image.
		/// </summary>
		public string Image
		{
			get
			{
				string img = _image;
				if (_localImage != null)
				{
					// Use local first
					img = UIHelper.IMG_PATH + _localImage;
				}

				return img;
			}
		}

		public bool IsActivated
		{
			get { return BaseApp.SessionMgr.ActiveSearchProviders.Contains(Host); }
			set
			{
				// Check if changed
				if (BaseApp.SessionMgr.ActiveSearchProviders.Contains(Host) != value)
				{
					// Setting to true - so just use currents
					List<string> activeList = new List<string>();
					List<string> currentList = BaseApp.SessionMgr.ActiveSearchProviders;

					foreach (SearchProvider provider in SearchManager.GetSearchProviders().Values)
					{
						// The list is rebuilt in dictionary order: other providers stay only if
						// they are already active, and this one is added only when value is true.
						// Session hosts with no matching provider are dropped.
						if ((provider == this && value) || (provider != this && currentList.Contains(provider.Host)))
						{
							activeList.Add(provider.Host);
						}
					}

					BaseApp.SessionMgr.ActiveSearchProviders = activeList;
					UIHelper.ShellApp.SearchPanel.BuildWebSearches();
				}
			}
		}
	}

	/// <summary>
	/// One type filter entry for the menu search; FilterMenu adds to Count and refresh zeroes it,
	/// and ToString returns the key.
	/// </summary>
	public class FilterResultsItem
	{
		string _title;
		int _count;
		bool _selected;
		string _key;

		public FilterResultsItem(string key, string title)
		{
			_key = key;
			_title = title;
		}

		public string Title
		{
			get { return _title; }
		}

		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public bool IsSelected
		{
			get { return _selected; }
			set { _selected = value; }
		}

		public int Count
		{
			get { return _count; }
			set { _count = value; }
		}

		public override string ToString()
		{
			return _key;
		}
	}
}
