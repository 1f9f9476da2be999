/*
 * Base UserControl for apps hosted in the shell. The constructor hooks Loaded, gesture tap and
 * hold, and the shell's palette change. On the first Loaded, it builds a header into the first
 * Grid under the control: title, logo, navigation bar and company/plant picker, or a home button,
 * depending on SessionMgr.WebHomePageMode. It also adds the app to the shell's content bar and
 * subscribes to company/plant changes, which AppClosing removes again. Subclasses customise
 * through virtual properties and hooks such as OnLoaded, Tap, Hold and AppBarButtonClicked. For
 * apps that implement IHWnd, FreezeApp and UnfreezeApp swap the live content panel for a static
 * snapshot image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using IceShell.Apps;
using IceShell.Apps.Controls;
using IceShell.Apps.Controls.Touch;
using System.Collections.Generic;
using Ice.Core;
using Ice.Lib.Searches;
using Ice.Contracts;

namespace IceShell
{
    public class BaseApp : UserControl
    {
        private GestureTrackerManager _gestureMgr;
        private ShellNavigationBar _shellNavBar;

        public virtual bool AllowUserClose { get { return true; } }
        /// <summary>
        /// When true, the shell's content bar selects this app as it is added at the end of
        /// BaseApp_Loaded.
        /// </summary>
        public bool IsSelectedOnLoad { get; set; } = true;
      
        public BaseApp()
        {
            Loaded += BaseApp_Loaded;
            _gestureMgr = new GestureTrackerManager(this);
            _gestureMgr.Tap += BaseApp_Tap;
            _gestureMgr.Hold += BaseApp_Hold;

            // The palette subscription is made only if the shell exists when the app is
            // constructed; AppClosing removes it again.
            if (UIHelper.ShellApp != null)
            {
                UIHelper.ShellApp.ColorPaletteChanged += Shell_ColorPaletteChanged;
            }
        }

        void Shell_ColorPaletteChanged(object sender, EventArgs e)
        {
          OnColorPaletteChanged();
        }

        /// <summary>
        /// By default a palette change refreshes the header logo; overrides should call the base to
        /// keep that behaviour.
        /// </summary>
        public virtual void OnColorPaletteChanged()
        {
          this.UpdateLogo();
        }

        public virtual string Key => "";
        public virtual string Title => "";
        /// <summary>
        /// True for any subclass that implements IHWnd; FreezeApp acts only when this is true.
        /// </summary>
        public virtual bool IsHwnd => this is IHWnd;
        public virtual bool ShowBars => true;
        public virtual bool NoUI => false;
        public virtual bool IsWinApp => false;
        public virtual bool HasChangeCompanyLink => true;
        public virtual Menu FormInfo => null;
        public Shell ShellApp { get; set; }
        public ShellCurrentAppBarTile CurrentBarTile { get; set; }
        public RenderTargetBitmap OverlayImage { get; set; }
        public DockManager OwnerDockManager { get; set; }
        /// <summary>
        /// Renders the control at its current size into a 96 DPI Pbgra32 bitmap, and returns null
        /// when the control has no size yet or rendering throws. Convert.ToInt32 rounds to the
        /// nearest whole number with ties going to even, so a width of 800.5 becomes 800.
        /// </summary>
        public virtual RenderTargetBitmap Snapshot
        {
            get
            {
                RenderTargetBitmap bmp = null;

                try
                {
                    if (this.ActualWidth > 0 && this.ActualHeight > 0)
                    {
                        bmp = new RenderTargetBitmap(Convert.ToInt32(this.ActualWidth), Convert.ToInt32(this.ActualHeight), 96, 96, PixelFormats.Pbgra32);
                        bmp.Render(this);
                    }

                }
                catch (Exception)
                {
                }


                return bmp;
            }
        }
        public virtual string FilterValue
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        /// <summary>
        /// Returns "enterprise" only when there is a cached session and the enterprise search
        /// manager for that session exists and reports CanSearch; in every other case it returns
        /// "menu".
        /// </summary>
        public virtual string SearchKey
        {
            get
            {
                var cachedSession = SessionMgr.SessionCache.CurrentSession;

                if (cachedSession != null)
                {
                    var entSearchAllowed = EnterpriseSearchManager.ForSession(cachedSession);
                    if (entSearchAllowed != null && entSearchAllowed.CanSearch)
                    {
                        return "enterprise";
                    }
                }

                return "menu";
            }
        }

        public SearchManager ActiveSearchManager { get; set; }

        public virtual bool AutoFilter => false;

        /// <summary>
        /// Shared by all apps. BaseApp_Loaded, AppClosing and SetLogoImageSource use it without a
        /// null check, so it must be assigned before any app loads.
        /// </summary>
        internal static SessionManager SessionMgr { get; set; }

        public virtual void AppBarButtonClicked(string key)
        {

        }

        public virtual void SetupContextItems()
        {
            ShellApp.AppBar.Reset();
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and in BaseApp_Loaded; overrides must
        /// call the base, or a closed app keeps receiving those events.
        /// </summary>
        public virtual void AppClosing()
        {
            UIHelper.ShellApp.ColorPaletteChanged -= Shell_ColorPaletteChanged;
            SessionMgr.CurrentCompanyPlantChanged -= SessionMgr_CurrentCompanyPlantChanged;
        }

        public virtual void AppActivated()
        {

        }

        public virtual void AppInactivated()
        {

        }

        /// <summary>
        /// Finds the logo by the name registered in BaseApp_Loaded. Apps whose header has no logo,
        /// such as those in web home page mode or the web home page itself, find nothing and are
        /// left unchanged.
        /// </summary>
        public void UpdateLogo()
        {
          Image logoImage = (Image)FindName("AppLogo");
          if (logoImage != null)
          {
            this.SetLogoImageSource(logoImage);  
          }
        }

        /// <summary>
        /// The snapshot is taken while the live panel is still visible. If the app bar or current
        /// bar is open, an overlay cached by an earlier freeze is reused; otherwise a fresh
        /// snapshot is taken and replaces the cache.
        /// </summary>
        public virtual void FreezeApp()
        {
            if (!this.IsHwnd)
            {
                return;
            }

            IHWnd hWndApp = this as IHWnd;

            Image img = hWndApp.GetContentImage();

            if (img == null || hWndApp.GetContentPanel() == null)
            {
                return;
            }

            if (ShellApp.AppBar.IsOpen || ShellApp.CurrentBar.IsOpen)
            {
                if (OverlayImage != null)
                {
                    img.Source = OverlayImage;
                }
                else
                {
                    img.Source = OverlayImage = this.Snapshot;
                }
            }
            else
            {
                img.Source = OverlayImage = this.Snapshot;
            }

            // The image is shown first, and the content panel is hidden only after
            // DispatcherHelper.WaitForPriority returns, so the swap happens in that order.
            img.Visibility = Visibility.Visible;

            DispatcherHelper.WaitForPriority();

            hWndApp.GetContentPanel().Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reverses FreezeApp: shows the panel, hides the image and asks the panel to remeasure.
        /// OverlayImage is kept, so the next freeze with a bar open shows this same snapshot.
        /// </summary>
        public virtual void UnfreezeApp()
        {
            IHWnd hWndApp = this as IHWnd;

            if (hWndApp == null)
            {
                return;
            }

            if (hWndApp.GetContentImage() == null || hWndApp.GetContentPanel() == null)
            {
                return;
            }

            hWndApp.GetContentPanel().Visibility = Visibility.Visible;
            hWndApp.GetContentImage().Visibility = Visibility.Hidden;
            hWndApp.GetContentPanel().InvalidateMeasure();
        }

        public virtual void Tap(object sender, InputEventArgs e)
        {

        }

        public virtual void Hold(object sender, InputEventArgs e)
        {

        }

        public virtual void SaveLastState()
        {
            
        }

        /// <summary>
        /// Each call builds a new menu, replaces the element's ContextMenu and opens it at once. A
        /// single handler for the bubbling MenuItem.ClickEvent serves every item.
        /// </summary>
        public void ShowContextMenu(FrameworkElement elem, IEnumerable<MenuItem> items)
        {
            ContextMenu cm = new ContextMenu();

            foreach (MenuItem mi in items)
            {
                cm.Items.Add(mi);
            }

            cm.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(ContextMenuItem_Click));

            elem.ContextMenu = cm;
            elem.ContextMenu.IsOpen = true;
        }


        internal virtual void DoSearch(string searchString)
        {
            
        }

        internal virtual void DoSearch(string searchString, WinFormApp winApp)
        {

        }

        protected virtual void OnLoaded()
        {
            
        }

        /// <summary>
        /// The clicked item's Tag becomes the key passed to AppBarButtonClicked, so every item
        /// given to ShowContextMenu needs a non-null Tag.
        /// </summary>
        void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.AppBarButtonClicked(((FrameworkElement)e.Source).Tag.ToString());
        }

        /// <summary>
        /// Loaded fires each time the control enters the visual tree. This flag limits header
        /// building to the first time, which also stops RegisterName from throwing on a name that
        /// is already registered.
        /// </summary>
        bool loaded = false;
        private ImageButton backImage;
        void BaseApp_Loaded(object sender, RoutedEventArgs e)
        {
            if (loaded)
                return;

            if (ShowBars)
            {
                // The header goes into the first Grid the helper returns; if no Grid is found, no
                // header is built.
                List<Grid> CappGrid = UIHelper.FindVisualChildren<Grid>(this, true);
                if (CappGrid.Count > 0)
                {
                    Grid cAppGrid = CappGrid[0];

                    // A grid with no rows gets an Auto row for the header and a star row for the
                    // content below it.
                    if (cAppGrid.RowDefinitions.Count == 0)
                    {
                        cAppGrid.RowDefinitions.Add(new RowDefinition()
                        {
                            Height = GridLength.Auto
                        });
                        cAppGrid.RowDefinitions.Add(new RowDefinition());
                    }

                    // In web home page mode, except on the web home page itself, an 8-unit
                    // gradient strip sits just below the 56-unit header; its z-index of -1 draws
                    // it behind the other children.
                    if(SessionMgr.WebHomePageMode && this.Key != WebHomePageToggler.WebHomePageKey)
                    {
                        Border theBorder = new Border();
                        theBorder.Height = 8;
                        theBorder.Margin = new Thickness(0, 56, 0, 0);
                        LinearGradientBrush lgb = new LinearGradientBrush(ColorUtilities.GetColorFromHex("#FFC4C4C4"), ColorUtilities.GetColorFromHex("#FFF4F4F4"), 90);
                        theBorder.Background = lgb;
                        Panel.SetZIndex(theBorder, -1);
                        cAppGrid.Children.Add(theBorder);
                    }

                    Grid appHeaderGrid = new Grid();
                    appHeaderGrid.Name = "AppHeaderGrid";
                    appHeaderGrid.Margin = new Thickness(0);
                    appHeaderGrid.SetValue(Grid.RowProperty, 0);
                    appHeaderGrid.Background = Brushes.Transparent;

                    if (SessionMgr.WebHomePageMode && this.Key != WebHomePageToggler.WebHomePageKey)
                    {
                        appHeaderGrid.Height = 56;
                        // An angle of 0 runs this gradient horizontally across the header, while
                        // the strip above uses 90 to run top to bottom.
                        LinearGradientBrush lgb = new LinearGradientBrush(ColorUtilities.GetColorFromHex("#FF109ad3"), ColorUtilities.GetColorFromHex("#FF0064A3"), 00);
                        appHeaderGrid.Background = lgb;
                    }

                    // These handlers use _shellNavBar, which is created only under the same
                    // condition further down; keep the two conditions in step.
                    if (!SessionMgr.WebHomePageMode)
                    {
                      appHeaderGrid.MouseEnter += headerGrid_MouseEnter;
                      appHeaderGrid.MouseLeave += headerGrid_MouseLeave;
                    }

                    // The header has two rows (Auto, star) and three columns (Auto, star, Auto):
                    // the home button on the left, the logo and title sharing the middle column,
                    // and the navigation bar and company/plant picker on the right.
                    appHeaderGrid.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = GridLength.Auto
                    });

                    appHeaderGrid.RowDefinitions.Add(new RowDefinition());

                    appHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = GridLength.Auto
                    });

                    appHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition());

                    appHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = GridLength.Auto
                    });

                    if (!SessionMgr.WebHomePageMode)
                    {
                      _shellNavBar = new ShellNavigationBar(this, false);
                      _shellNavBar.HorizontalAlignment = HorizontalAlignment.Right;
                      _shellNavBar.VerticalAlignment = VerticalAlignment.Center;
                      _shellNavBar.Margin = new Thickness(0, 0, 25, 0);
                      _shellNavBar.SetValue(Grid.RowProperty, 0);
                      _shellNavBar.SetValue(Grid.ColumnProperty, 2);

                      appHeaderGrid.Children.Add(_shellNavBar);
                    }

                    // The home button appears only in web home page mode, and not on the home app
                    // or the web home page app.
                    if (SessionMgr.WebHomePageMode && this.Key != "home" && this.Key != WebHomePageToggler.WebHomePageKey)
                    {
                        backImage = new ImageButton();
                        backImage.Image = "Home-24.png";
                        backImage.BgColorName = "ShellBarsColor";
                        backImage.SetValue(Grid.RowProperty, 0);
                        backImage.SetValue(Grid.RowSpanProperty, 2);
                        backImage.SetValue(Grid.ColumnProperty, 0);
                        backImage.ImageHeight = 20;
                        backImage.ImageWidth = 20;
                        backImage.Margin = new Thickness(19, 0, 0, 0);
                        backImage.Visibility = Visibility.Visible;
                        appHeaderGrid.Children.Add(backImage);
                        backImage.ButtonClick += backImage_Click;
                    }

                    if (!SessionMgr.WebHomePageMode && this.Key != WebHomePageToggler.WebHomePageKey)
                    {
                      Image logoImage = new Image();
                      SetLogoImageSource(logoImage);
                      logoImage.HorizontalAlignment = HorizontalAlignment.Right;
                      logoImage.VerticalAlignment = VerticalAlignment.Top;
                      logoImage.Margin = new Thickness(0, 4, 0, 12);
                      logoImage.Name = "AppLogo";
                      logoImage.SetValue(Grid.RowProperty, 0);
                      logoImage.SetValue(Grid.RowSpanProperty, 2);
                      logoImage.SetValue(Grid.ColumnProperty, 1);
                      // Registering the name lets UpdateLogo find this image later through
                      // FindName.
                      NameScope.GetNameScope(this).RegisterName(logoImage.Name, logoImage);
                      appHeaderGrid.Children.Add(logoImage);
                    }


                    if (!string.IsNullOrEmpty(this.Title))
                    {
                        TextBlock tbAppTitle = new TextBlock();
                        tbAppTitle.HorizontalAlignment = HorizontalAlignment.Left;
                        tbAppTitle.VerticalAlignment = VerticalAlignment.Top;

                        if (SessionMgr.WebHomePageMode)
                        {
                            tbAppTitle.FontSize = 18;
                            tbAppTitle.Margin = new Thickness(18, 16, 0, 0);
                            tbAppTitle.Foreground = Brushes.White;
                        }
                        else
                        {
                            tbAppTitle.FontSize = 48;
                            tbAppTitle.Margin = new Thickness(44, 4, 0, 12);
                        }


                        tbAppTitle.Name = "AppTitle";
                        tbAppTitle.Text = this.Title;
                        tbAppTitle.SetValue(Grid.RowProperty, 0);
                        tbAppTitle.SetValue(Grid.RowSpanProperty, 2);
                        tbAppTitle.SetValue(Grid.ColumnProperty, 1);
                        NameScope.GetNameScope(this).RegisterName(tbAppTitle.Name, tbAppTitle);
                        appHeaderGrid.Children.Add(tbAppTitle);
                    }

                    // The company/plant picker sits in the header's second row, under the
                    // navigation bar, and receives the content grid it belongs to.
                    if (this.HasChangeCompanyLink && !SessionMgr.WebHomePageMode)
                    {
                        CompanyPlant cpApp = new CompanyPlant(cAppGrid);
                        cpApp.HorizontalAlignment = HorizontalAlignment.Right;
                        cpApp.VerticalAlignment = VerticalAlignment.Top;
                        cpApp.Margin = new Thickness(4, 4, 25, 0);
                        cpApp.SetValue(Grid.RowProperty, 1);
                        cpApp.SetValue(Grid.ColumnProperty, 2);
                        appHeaderGrid.Children.Add(cpApp);
                    }

                    NameScope.GetNameScope(this).RegisterName(appHeaderGrid.Name, appHeaderGrid);
                    cAppGrid.Children.Add(appHeaderGrid);
                }
            }

            // The app is added to the content bar even when ShowBars is false or no Grid was
            // found.
            if (ShellApp != null)
            {
                ShellApp.AddToContentBar(this, this.IsSelectedOnLoad);
            }

            // Subscribed here instead of in the constructor; AppClosing removes it.
            SessionMgr.CurrentCompanyPlantChanged += SessionMgr_CurrentCompanyPlantChanged;
            OnLoaded();
            // Set last, after OnLoaded, so the guard takes effect only once the whole setup has
            // run.
            loaded = true;
        }

        void SessionMgr_CurrentCompanyPlantChanged(object sender, EventArgs e)
        {
          UpdateLogo();
        }

        /// <summary>
        /// With no session logo, the image shrinks to 0 by 0. Otherwise its box is capped at 200
        /// high and 600 wide, and Uniform stretch keeps the aspect ratio inside that box; an 800 by
        /// 300 logo gets a 600 by 200 box and shows at about 533 by 200.
        /// </summary>
        private void SetLogoImageSource(Image logoImage)
        {
          logoImage.Source = SessionMgr.LogoImage;
          if (logoImage.Source == null)
          {
            logoImage.Height = 0;
            logoImage.Width = 0;
            return;
          }
          logoImage.Height = 200 < logoImage.Source.Height ? 200 : logoImage.Source.Height;
          logoImage.Width = 600 < logoImage.Source.Width ? 600 : logoImage.Source.Width;
          logoImage.Stretch = Stretch.Uniform;
        }

        void headerGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            _shellNavBar.DimNavigationBar();
        }

        void headerGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            _shellNavBar.ActivateNavigationBar();
        }

        /// <summary>
        /// The button is created only in web home page mode, so that branch is the usual path; the
        /// "home" load applies only if the mode has been turned off since.
        /// </summary>
        void backImage_Click(object sender,InputEventArgs e)
        {
            if (backImage.Visibility == Visibility.Visible)
            {
                if (SessionMgr.WebHomePageMode)
                {
                    this.ShellApp.Load(WebHomePageToggler.WebHomePageKey, null, true);
                    return;
                }
                this.ShellApp.Load("home", null, true);
            }
        }

        /// <summary>
        /// Passes gesture-manager events on to the virtual Tap and Hold hooks that subclasses
        /// override.
        /// </summary>
        void BaseApp_Tap(object sender, InputEventArgs e)
        {
            Tap(sender, e);
        }

        void BaseApp_Hold(object sender, InputEventArgs e)
        {
            Hold(sender, e);
        }
    }
}
