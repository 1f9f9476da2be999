/*
 * Shows a tile with a title, an image, an "open" marker, a background brush and a text brush, each
 * held in a dependency property whose shared change callback copies the new value onto a named
 * element of the tile's layout. A tap from the GestureTrackerManager and a left-button release
 * both go through Click, which raises IconTileClick. The View property swaps between the icon
 * layout and the "IconTileList" template and turns Activates off in list view. In list view the
 * Activated setter also shows or hides the first Border of the visual tree, and ActivatedChanged
 * fires only when the activated state actually changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using IceShell.Apps.Controls.Touch;
using IceShell.Apps.Controls;

namespace IceShell
{
	/// <summary>
	/// Interaction logic for IconTile.xaml
	/// </summary>
	public partial class IconTile : BaseTile, IClickableObject
	{
		#region DependencyProperty
		/// <summary>
		/// All five properties share the static PropertyChanged callback, which tells them apart by
		/// the registered name string, so renaming a registration also means renaming its case in
		/// that switch. WPF does not run the callback for the metadata default, so the layout keeps
		/// its own values until a property is set.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached("Title", typeof(string), typeof(IconTile), new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(PropertyChanged)));
		public static readonly DependencyProperty ImageProperty = DependencyProperty.RegisterAttached("Image", typeof(string), typeof(IconTile), new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(PropertyChanged)));
		public static readonly DependencyProperty ShowsOpenProperty = DependencyProperty.RegisterAttached("ShowsOpen", typeof(bool), typeof(IconTile), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(PropertyChanged)));
		public static readonly DependencyProperty IconTileBackgroundProperty = DependencyProperty.RegisterAttached("IconTileBackground", typeof(System.Windows.Media.Brush), typeof(IconTile), new FrameworkPropertyMetadata(Brushes.White, new PropertyChangedCallback(PropertyChanged)));
		public static readonly DependencyProperty TextForegroundProperty = DependencyProperty.RegisterAttached("TextForeground", typeof(System.Windows.Media.Brush), typeof(IconTile), new FrameworkPropertyMetadata(Brushes.Black, new PropertyChangedCallback(PropertyChanged)));
		#endregion
		/// <summary>
		/// View compares only against ListView, so any other string, IconView included, takes the
		/// icon branch of its setter.
		/// </summary>
		internal const string ListView = "ListView";
		internal const string IconView = "IconView";
		//event in Tap mode or on a left click
		public new event System.Windows.Input.InputEventHandler IconTileClick;
		public event EventHandler ActivatedChanged;
		//the current view of the tile: List/Icon
		private string _currentView;

		/// <summary>
		/// Switching to ListView swaps in the IconTileList template and turns Activates off.
		/// Switching back turns Activates on and clears the list template, so the tile renders
		/// with its icon content again.
		/// </summary>
		public string View
		{
			get { return _currentView; }
			set
			{
				// Setting the current view again returns early, so the template is not re-applied
				// and Activates is not touched.
				if (value == _currentView)
					return;
				_currentView = value;
				if (_currentView == IconTile.ListView)
				{
					this.Activates = false;
					// SetResourceReference resolves "IconTileList" as a dynamic resource, while
					// ClearValue in the other branch drops the local template so the default one
					// applies again.
					this.SetResourceReference(TemplateProperty,"IconTileList");
				}
				else
				{
					this.Activates = true;
					this.ClearValue(TemplateProperty);
				}
		    }
		}
        
		private IceShell.Apps.Controls.Touch.GestureTrackerManager _gestureMgr;
		public IconTile()
		{
			InitializeComponent();
			// The field is set directly rather than through View, so construction leaves Activates
			// and Template as they are.
			this._currentView = IconView;
			_gestureMgr = new GestureTrackerManager(this);
			_gestureMgr.Tap += new IceShell.Apps.Controls.Touch.GestureFinishedEventHandler(IconTile_Tap);
			this.MouseLeftButtonUp += new MouseButtonEventHandler(IconTile_Click);
		}
		#region property
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		public string Image
		{
			get { return (string)GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}
		public bool ShowsOpen
		{
			get { return (bool)GetValue(ShowsOpenProperty); }
			set { SetValue(ShowsOpenProperty, value); }
		}
		public override bool Activated
		{
			get
			{
				return base.Activated;
			}
			set
			{ 
				// The state is read before base.Activated is assigned, so prev holds the value
				// from before this set for the change check below.
				bool prev = isActivated;
				if (value)
				{
					if (_currentView == ListView)
					{
						// Only the first Border found is styled; if the list template yields none,
						// activation changes only the base state. In icon view no border is
						// touched.
						List<System.Windows.Controls.Border> borders = UIHelper.FindVisualChildren<Border>(this, true);
						if (borders.Count > 0)
						{
							// FindResource throws if "HighlightColor" cannot be found, and the
							// cast requires that resource to be a SolidColorBrush.
							borders[0].BorderBrush = (SolidColorBrush)FindResource("HighlightColor");
							borders[0].Opacity = 1;
						}
					}
				}
				else
				{
					if (_currentView == ListView)
					{
						List<System.Windows.Controls.Border> borders = UIHelper.FindVisualChildren<Border>(this, true);
						if (borders.Count > 0)
						{
							// Deactivation only hides the border through opacity and leaves its
							// brush as set by the last activation.
							borders[0].Opacity = 0;
						}
					}
				}
				base.Activated = value;
				// The event fires after base.Activated has stored the new value, so handlers read
				// the new state. Setting the same value twice raises it only once.
				if (prev != value && ActivatedChanged != null) {
					this.ActivatedChanged(this, new EventArgs());
				}
			}
		}
		public System.Windows.Media.Brush IconTileBackground
		{
			get { return (System.Windows.Media.Brush)GetValue(IconTileBackgroundProperty); }
			set { SetValue(IconTileBackgroundProperty, value); }
		}
		public System.Windows.Media.Brush TextForeground
		{
			get { return (System.Windows.Media.Brush)GetValue(TextForegroundProperty); }
			set { SetValue(TextForegroundProperty, value); }
		}
		#endregion
		#region event handler
		private static void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			IconTile tile = sender as IconTile;
			switch (e.Property.Name)
			{
                case "Title":
					tile.TileTitle.Text = e.NewValue as string;
					break;
				case "Image":
					// The image path is passed through MakeAbsoluteImagePath with the theme's
					// icon-tile background colour name before it becomes the Uri that the bitmap
					// loads from.
					string value = e.NewValue as string;
					value = UIHelper.MakeAbsoluteImagePath(value, ColorTheme.ColorNameForIconTileBackground);
					tile.TileImage.Source = new BitmapImage(new Uri(value));
					break;
				case "ShowsOpen":
					// Collapsed rather than Hidden, so a tile that is not open gives up the
					// marker's layout space.
					tile.OpenImage.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
					break;
				case "IconTileBackground" :
					// The cast with "as" turns a non-brush value into null, which leaves the grid
					// with no background.
					tile.IconTileGrid.Background = e.NewValue as System.Windows.Media.Brush;
					break;
				case "TextForeground":
					tile.TileTitle.Foreground = e.NewValue as System.Windows.Media.Brush;
					break;
			}
		}
		#endregion

		#region IClickableObject Members

		/// <summary>
		/// A tap or a left click is forwarded to IconTileClick, and nothing happens when there are no subscribers.
		/// </summary>
		public void Click(InputEventArgs e)
		{
			if (IconTileClick != null)
				IconTileClick(this, e);
		}

		#endregion

		#region IClickableObject Members


		public bool IsDraggable()
		{
			// A tile never reports itself as draggable or as owning a scroller, whichever view it
			// is in.
			return false;
		}

		#endregion

		#region IDraggable Members

		public bool HasInnerScroller()
		{
			return false;
		}

		public bool IsInnerScroller(System.Windows.Controls.ScrollViewer scroller)
		{
			return false;
		}

		#endregion

		private void IconTileGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		void IconTile_Tap(object sender, InputEventArgs e)
		{
			Click(e);
		}

		/// <summary>
		/// Handled is not set here, so the mouse event keeps routing to parent elements after
		/// IconTileClick runs.
		/// </summary>
		void IconTile_Click(object sender, MouseButtonEventArgs e)
		{
			Click(e);
		}


	}
}
