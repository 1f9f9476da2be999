/*
 * Shows the children of one menu as tiles or list rows and handles taps, holds, right-clicks and
 * clicks on them. The CurrentView dependency property holds the active view, which
 * IconStringTemplateSelector reads for each item and the view toggle tile switches. Activating a
 * non-folder tile makes it the parent app's active tile and shows its context actions, while a
 * click raises ContentsMenuClicked with the clicked menu and the current parent. ParentApp must be
 * set before tiles load or are activated, because those handlers use it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using IceShell.Apps.Controls.Touch;
using IceShell.Apps.Controls;
using IceShell.Apps;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace IceShell
{
	/// <summary>
	/// Interaction logic for ViewContents.xaml
	/// </summary>
	public partial class ViewContents : UserControl
	{
		internal const string ListView = "ListView";
		internal const string IconView = "IconView";
		private Menu _parentMenu;
		public ObservableCollection<Menu> menuItemsList; 
		private ScrollViewer menuItemsScroller = null;
		private MainMenuApp parentApp;
		private string currentContentView = string.Empty;
		public event ContentMenuClickedHandler ContentsMenuClicked;
		/// <summary>
		/// The property is registered as attached, and its change callback updates the toggle
		/// tile's image and tooltip.
		/// </summary>
		public static readonly DependencyProperty CurrentViewProperty = DependencyProperty.RegisterAttached("CurrentView", typeof(string), typeof(ViewContents), new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(PropertyChanged)));
		public delegate void ContentMenuClickedHandler(object sender, Menu menuClicked, Menu parentMenu);

		private GestureTrackerManager gestureMgr;

		public ViewContents()
		{
			menuItemsList = new ObservableCollection<Menu>();
			// The DataContext is set before InitializeComponent so that XAML bindings to
			// MenuItemsList resolve against this control.
			this.DataContext = this;
			InitializeComponent();

			// This is set after InitializeComponent because the change callback writes to
			// viewTile, which exists only once the XAML is loaded.
			CurrentView = ViewContents.IconView;
			
			var iconStringTemplateSelector = this.FindResource("iconStringTemplateSelector") as IconStringTemplateSelector;
			if (iconStringTemplateSelector != null)
			{
				// The selector gets this control so it can read CurrentView when it chooses
				// templates.
				iconStringTemplateSelector.OwnerViewContents = this;
			}

			this.gestureMgr = new GestureTrackerManager(this);
			this.gestureMgr.Tap += new GestureFinishedEventHandler(this.ViewContents_PanelClicked);
			this.gestureMgr.Hold += new GestureFinishedEventHandler(this.ViewContents_Hold);
		}

		public ObservableCollection<Menu> MenuItemsList
		{
			get { return menuItemsList; }
		}

		public string CurrentView
		{
			get { return (string)this.GetValue(CurrentViewProperty); }
			set { this.SetValue(CurrentViewProperty, value); }
		}

		public MainMenuApp ParentApp
		{
			get { return parentApp; }
			set
			{
				this.parentApp = value;
			}
		}

		/// <summary>
		/// Replaces the listed items with the direct children of currentMenu. Null leaves the list
		/// empty and clears the remembered parent.
		/// </summary>
		internal void Refresh(Menu currentMenu)
		{
			_parentMenu = currentMenu;
			MenuItemsList.Clear();
			if (_parentMenu == null)
			{
				return;
			}
			foreach (var menu in _parentMenu.Children)
			{
				MenuItemsList.Add(menu);
			}
		}

		private void IconTile_Loaded(object sender, RoutedEventArgs e)
		{
			IconTile tile = (IconTile)sender;
			tile.TileTitle.Margin = new Thickness(0, 0, 0, 5);
			tile.ShellApp = this.parentApp.ShellApp;
			// Loaded can fire again for the same tile, so each handler is removed before it is
			// added to stop it being attached twice.
			tile.MouseRightButtonUp -= ViewContents_IconTileMouseRightClicked;
			tile.MouseRightButtonUp += ViewContents_IconTileMouseRightClicked;
			tile.IconTileClick -= ViewContents_IconTileClicked;
			tile.IconTileClick += ViewContents_IconTileClicked;
		}

		private void ViewContents_IconTileMouseRightClicked(object sender, MouseButtonEventArgs e)
		{
			activateItem(sender, e);
		}

		private void ViewContents_Hold(object sender, System.Windows.Input.InputEventArgs e)
		{
			var tile = UIHelper.FindVisualParent<IconTile>((DependencyObject)e.OriginalSource, true);
			if (tile != null)
			{
			activateItem(tile, e);
		}
		}

		/// <summary>
		/// Only a non-folder tile becomes the active tile, but context items are drawn for any
		/// tile. Marking the event handled stops it from routing further.
		/// </summary>
		private void activateItem(object sender, System.Windows.Input.InputEventArgs e)
		{
			IconTile tile = sender as IconTile;
			if (parentApp.CurrentActiveMenuTile != tile)
			{
				string menuIDClicked = tile.Tag as string;
				Menu menuClicked = menuItemsList.FirstOrDefault(m => m.MenuID == menuIDClicked);
				if (menuClicked != null && menuClicked.IsFolder == false)
				{
					parentApp.CurrentActiveMenuTile = tile;
				}
			}

			drawContextItems(tile);

			e.Handled = true;
		}

		private void ViewContents_IconTileClicked(object sender, System.Windows.Input.InputEventArgs e)
		{
			IconTile tile = sender as IconTile;
			if (tile == null)
			{
				return;
			}
			string menuIDClicked = tile.Tag as string;
			// SingleOrDefault throws if two listed menus share a MenuID; an unknown ID raises no
			// event.
			var menuClicked = menuItemsList.Where(m => m.MenuID == menuIDClicked).SingleOrDefault();
			if (menuClicked != null)
			{
				if (this.ContentsMenuClicked != null)
				{
				this.ContentsMenuClicked(tile, menuClicked, _parentMenu);
			}
		}
		}

		public Menu GetMenuForMenuID(string menuID)
		{
			var menuClicked = menuItemsList.Where(m => m.MenuID == menuID).SingleOrDefault();
			return menuClicked;
		}

		/// <summary>
		/// Runs on every layout pass. The first ScrollViewer found is cached, and the panel's click
		/// handler is detached and reattached each time so only one copy is ever attached. The four
		/// scroll indicator images are then pointed at that scroller and refreshed.
		/// </summary>
		private void MenuItemsPanel_LayoutUpdated(object sender, EventArgs e)
		{
			if (menuItemsScroller == null)
			{
				List<ScrollViewer> scrollers = UIHelper.FindVisualChildren<ScrollViewer>(this, true);
				menuItemsScroller = scrollers[0];
			}

			var panels = UIHelper.FindVisualChildren<SmartWrapPanel>(this.MenuItemsControl, true);
			if (panels != null && panels.Count > 0)
			{
				var firstPanel = panels[0];
				firstPanel.PanelClicked -= new EventHandler(ViewContents_PanelClicked);
				firstPanel.PanelClicked += new EventHandler(ViewContents_PanelClicked);
			}

			this.imgScrollRight.ScrollViewer = this.imgScrollLeft.ScrollViewer = this.menuItemsScroller;
			this.imgScrollDown.ScrollViewer = this.imgScrollUp.ScrollViewer = this.menuItemsScroller;
			this.imgScrollUp.Update();
			this.imgScrollDown.Update();
			this.imgScrollRight.Update();
			this.imgScrollLeft.Update();
		}

		/// <summary>
		/// A click on empty panel space clears the active tile and closes the shell's bars.
		/// </summary>
		private void ViewContents_PanelClicked(object sender, EventArgs e)
		{
			parentApp.CurrentActiveMenuTile = null;
			parentApp.ShellApp.CloseBars();
		}

		private void drawContextItems(IconTile currTile)
		{
			// If tile is Active then Show All Context Buttons
			// else clear AppBar
			// When in Web Home Page mode use an Action Menu instead of the AppBar Context Buttons
			if (BaseApp.SessionMgr.WebHomePageMode)
			{
				// Invoke the Action Menu (a type of Context Menu)
				if (currTile.Activated)
				{
					IEnumerable<ContextMenuItem> favMenuItems =
						ShellAppBarContextButtonBuilder.BuildViewContentsContextItems();
					parentApp.ShowContextMenu(currTile, favMenuItems);
				}
			}
			else
			{
				// Show context buttons
				IEnumerable<ImageButton> buttons;
				if (currTile.Activated)
				{
					buttons = ShellAppBarContextButtonBuilder.BuildViewContentsContextItems(parentApp);
					parentApp.ShellApp.OpenAppBar();
				}
				else
				{
					// No items to show
					buttons = new ImageButton[0];
				}

				// When the tile is deactivated an empty set clears the bar's buttons before the
				// bar is toggled.
				parentApp.ShellApp.AppBar.SetContextButtons(buttons);

				if (currTile.Activated == false)
				{
					parentApp.ShellApp.ToggleAppBar();
				}
			}
		}

		private void viewTile_IconTileClick(object sender, MouseButtonEventArgs e)
		{
			this.viewTile_IconTileClick(sender, (InputEventArgs)e);
		}

		/// <summary>
		/// Switches between the two views based on the mirrored currentContentView value.
		/// </summary>
		private void viewTile_IconTileClick(object sender, InputEventArgs e)
		{
			if (currentContentView == ViewContents.ListView)
			{
				CurrentView = ViewContents.IconView;
			}
			else
			{
				CurrentView = ViewContents.ListView;
			}

			var tmp = MenuItemsControl.ItemTemplateSelector;
			// The selector does not watch CurrentView, so setting it to null and back makes the
			// ItemsControl pick templates again for the items it already shows.
			MenuItemsControl.ItemTemplateSelector = null;
			MenuItemsControl.ItemTemplateSelector = tmp;
		}


		private static void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.Property.Name == "CurrentView")
			{
				HandleCurrentViewValueChanged(sender as ViewContents, e.NewValue as string);
			}
		}

		/// <summary>
		/// currentContentView keeps a copy of the new value for the toggle handler. The toggle tile
		/// shows the image and tooltip of the view you would switch to, for example the icon view
		/// image while the list view is active.
		/// </summary>
		private static void HandleCurrentViewValueChanged(ViewContents vContents, string newValue)
		{
			vContents.currentContentView = newValue;
			if (vContents.currentContentView == ListView)
			{
				vContents.viewTile.Image = "IconView-24.png";
				vContents.viewTile.TooltipString = IceShell.Resources.Strings.TilesView;
			}
			else
			{
				vContents.viewTile.Image = "ListView-24.png";
				vContents.viewTile.TooltipString = IceShell.Resources.Strings.ListView;
			}
		}
	}
}
