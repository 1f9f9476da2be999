/*
 * Manages the window's tab collection, the optional home-page tab and the numbered import tabs.
 * The constructor creates the empty Tabs collection, keeps the session, properties and arguments
 * for later imports, and adds a home tab when ShowDMTHome is set. Every AddImport overload goes
 * through _addImport, which names, adds and selects a new ImportViewModel, then copies the
 * overload's extra settings onto it when it was created. CloseImport removes a tab from the same
 * collection.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using System.Collections.ObjectModel;

using Brironix.DMT.Lib;
using Brironix.DMT.Lib.Imports;

namespace Brironix.DMT.UI
{
	public class TabsViewModel : ViewModelBase
	{
		private ITabViewModel	_SelectedTab;
		private DMTSession _dmtSession;
		private string _productName;
		private DMTAppPropertiesDocument _properties;
		private Arguments _arguments;
		
		public ObservableCollection<ITabViewModel>	Tabs	{ get; private set; }

		public ITabViewModel SelectedTab
		{
			get { return _SelectedTab; }
			set 
			{
				_SelectedTab = value;
				// Raises change notification so a bound view follows the selection, including
				// programmatic changes from the add methods.
				OnPropertyChanged("SelectedTab"); 
			}
		}

		public void AddImport(ImportMenuItem menuItem)
		{
			_addImport(menuItem);
		}

		public void AddImport(ImportMenuItem menuItem, string source)
		{
			var import = _addImport(menuItem);
			// _addImport returns null after showing an error, so settings are applied only when
			// the tab was created.
			if (import != null)
			{
				import.SourceFilePath = source;
			}
		}

		public void AddImport(ImportMenuItem menuItem, string source, bool add, bool update, bool delete, bool completeLog, bool errorLog, bool errorInputLog)
		{
			var import = _addImport(menuItem);
			if (import != null)
			{
				import.SourceFilePath = source;
				import.Add = add;
				import.Update = update;
				import.Delete = delete;
				import.WriteCompleteLog = completeLog;
				import.WriteErrorLog = errorLog;
				import.WriteErrorInputFile = errorInputLog;
			}
		}
		
		public void CloseImport(ITabViewModel importToClose)
		{
			Tabs.Remove(importToClose);
		}

		public TabsViewModel(DMTAppPropertiesDocument properties, DMTSession dmtSession, DMTWindowManager windowManager, Arguments arguments)
			:base(windowManager)
		{
			Tabs = new ObservableCollection<ITabViewModel>();
			_dmtSession = dmtSession;
			_productName = dmtSession.DMTVersion;
			_properties = properties;
			_arguments = arguments;

			if (properties.ShowDMTHome)
			{
				_addHomePage();
			}
		}

		private void _addHomePage()
		{
			Uri webpage;

			// Uses the built-in address when the bootstrapper URL is null or empty.
			if (String.IsNullOrEmpty(DMTBootstrapper.dmtDocumentationURL))
			{
				webpage = new Uri(@"https://helpdocs.example/DMTHome/");
			}
			else
			{
				webpage = new Uri(DMTBootstrapper.dmtDocumentationURL);
			}

			try
			{
				// Opening and closing a connection on port 80 checks the host is reachable; any
				// failure here or below goes to the catch, and no home tab is added.
				TcpClient client = new TcpClient(webpage.DnsSafeHost, 80);
				client.Close();
				WebBrowser	browser = new WebBrowser{Source = webpage};
				// Reads the browser's non-public ActiveXInstance by reflection so its Silent
				// property can be set through dynamic dispatch.
				var activeX = browser.GetType().InvokeMember("ActiveXInstance", BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, browser, new object[] { });
				((dynamic)activeX).Silent = true;
				BasicTabViewModel e = new BasicTabViewModel("DMT Home", browser);
				Tabs.Add(e);
				SelectedTab = e;
			}
			catch (Exception)
			{
				return;
			}
		}

		private ImportViewModel _addImport(ImportMenuItem menuItem)
		{
			try
			{
				// The wait cursor is disposed when the block ends, including when an exception
				// leaves it.
				using (new WaitCursor())
				{
					string name = menuItem.Description;
					// Only imports with the same Description count toward the number; the number
					// itself is read from each Name.
					var currentImports = Tabs.Where(x => x is ImportViewModel && ((ImportViewModel)x).Description == menuItem.Description);
					int newNum = 0;
					foreach (var i in currentImports)
					{
						var import = i as ImportViewModel;
						int importNum = 0;

						// For description "Items" with tabs "Items 1" and "Items 3", the parsed
						// numbers are 1 and 3, so the new name is "Items 4"; names that don't
						// parse give 0 and don't raise the maximum.
						int.TryParse(import.Name.Replace(menuItem.Description + " ",""), out importNum);
						if (importNum > newNum)
						{
							newNum = importNum;
						}
					}
					name = string.Format("{0} {1}", name, newNum + 1);
					var import2 = new ImportViewModel(menuItem.Type, name, menuItem.Description, this._dmtSession, menuItem, this, this._windowManager, this._productName, this._properties, this._arguments);
					Tabs.Add(import2);
					SelectedTab = import2;
					return import2;
				}
			}
			catch (Exception ex)
			{
				// Any failure, including in the ImportViewModel constructor, is shown to the user
				// and reported to callers as null.
				MessageBox.Show("Error loading import: " + ex.Message, "Loading Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return null;
			}
		}
	}
}
