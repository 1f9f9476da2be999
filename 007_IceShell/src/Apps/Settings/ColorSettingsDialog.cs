namespace IceShell.Apps.Settings
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using IceShell.Apps.Controls;
    using static IceShell.Resources.Strings;

    /// <summary>
    /// Logic for ColorSettingsDialog.xaml
    /// </summary>
    public partial class ColorSettingsDialog : UserControl
    {
        #region Fields

        private ColorDialogViewModel vm;
        private UserControl[] _colorCtrls;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSettingsDialog"/> class.
        /// </summary>
        public ColorSettingsDialog()
        {
            InitializeComponent();
            // Shown by its window without Open, so the dialog is made visible here.
            Color.Visibility = System.Windows.Visibility.Visible;

            // Closing the inner BaseDialog is forwarded as this control's Closed event, which lets
            // a host window react.
            Color.DialogClosed += Color_DialogClosed;
            // The result defaults to false, so any close other than OK reports not accepted.
            this.DialogResult = false;

            // Create the view model
            this.vm = new ColorDialogViewModel();
            this.DataContext = vm;
        }

        /// <summary>
        /// SetColorItems must run before this method, because SetColor indexes into the view
        /// model's ColorItems.
        /// </summary>
        public void Init(bool isBg, FontPropertySettings fontSettings)
        {
            //make asssumptions to make the settings dialog useful to tiles and favorites
            if (!isBg)
            {
                //peek color is the default for colored tiles
                SetColor(0);
                TileColors.Visibility = System.Windows.Visibility.Visible;
                BgColors.Visibility = System.Windows.Visibility.Collapsed;

                vm.Title = SettingsTileColors;
                vm.TileColorGroupTitle = GroupTitleTile;
            }
            else
            {
                //assumption...the first bg color is the custom background color and selected in the settings control
                SetColor(5);
                TileColors.Visibility = System.Windows.Visibility.Collapsed;
                BgColors.Visibility = System.Windows.Visibility.Visible;

                vm.Title = SettingsBgColors;
                vm.TileColorGroupTitle = GroupTitleBg;
            }

            //Feed tooltips the selected fontsettings here so that its not hard binded - which don't support cascade
            this.Resources["CurrentFontName"] = fontSettings.CurrentFontFamily;
            this.Resources["CurrentFontWeight"] = fontSettings.CurrentFontWeight;
            this.Resources["CurrentFontSize"] = fontSettings.CurrentFontSize;
        }

        private void Color_DialogClosed(object sender, EventArgs e)
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        #endregion Construction

        #region Event Handlers

        /// <summary>
        /// Gets or sets a nullable value indicating whether the dialog was closed with the OK button.
        /// </summary>
        public bool? DialogResult { get; set; }

        /// <summary>
        /// Allows the colorsettings dialog to replicate a window if needed
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Event handler for the <see cref="Closed"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments passed when raising the event.</param>
        protected virtual void OnClosed(object sender, EventArgs e)
        {
            this.Closed?.Invoke(sender, e);
        }

        private void btnOK_ButtonClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            DialogResult = true;
            Color.Close();
        }
        #endregion Event Handlers

        internal void SetColorItems(ObservableCollection<ColorItem> colorItems)
        {
            vm.ColorItems = colorItems;
        }

        private void BtnOK_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Space on key-up acts like a click; the event args are null, so the click handler
                // must not read them.
                btnOK_ButtonClick(btnOK, null);
            }
        }

        #region Color Mgt

        private void Color_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ColorClicked(sender, e);
        }

        private void ColorClicked(object sender, InputEventArgs e)
        {
            if (sender is UserControl)
            {
                var colorControl = (UserControl)sender;

                // Only controls listed in ColorCtrls count, and clicks on other controls are
                // ignored.
                int colorIndex = System.Array.FindIndex(this.ColorCtrls, (ctrl) => ctrl == colorControl);
                if (colorIndex < 0)
                {
                    return;
                }

                SetColor(colorIndex);
                e.Handled = true;
            }
        }

        private UserControl[] ColorCtrls
        {
            get
            {
                if (this._colorCtrls == null)
                {
                    // The order defines the colour index and must match the tooltip list in
                    // ColorDialogViewModel; the array is built lazily after InitializeComponent.
                    this._colorCtrls = new UserControl[]
                    {
                        Color1,
                        Color2,
                        Color3,
                        Color4,
                        Color5,
                        MainBgColor,
                        BgColor1,
                        BgColor2,
                        BgColor3,
                        ShellBarsColor
                    };
                }

                return this._colorCtrls;
            }
        }
        private void SetColor(int colorIndex)
        {
            var selectedColor = ColorCtrls[colorIndex];
            //unselect whichever colour was selected and select a new one
            ColorCtrls[vm.CurrentColorIndex].BorderBrush = new SolidColorBrush(Colors.Transparent);
            selectedColor.BorderBrush = (SolidColorBrush)FindResource("OffsetColor");
            vm.CurrentColorIndex = colorIndex;
        }
        #endregion Color Mgt
    }
}
