/*
 * Runs the shell's app bar, which has two sets of buttons: a fixed set of shell buttons in the
 * BaseButtons panel on the left and a replaceable set of context buttons in the ContextButtons
 * panel on the right. Each set is also kept in a dictionary keyed by button Key. EnableButton,
 * DisableButton and UpdateButtonTooltip use these dictionaries to find buttons, and buttonClicked
 * uses them to decide whether a click goes to the owning Shell or to the button's ContextApp.
 * Favourite-related buttons start disabled when the session may not maintain favourite programs.
 * Session and palette events keep the developer button icon and the slide arrow images current.
 */
using Ice.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IceShell
{
    public partial class ShellAppBar : UserControl
    {
        /// <summary>
        /// Backing field for IsOpen; only its setter changes it, and the setter also decides which
        /// slide image is shown.
        /// </summary>
        bool _isOpen;

        /// <summary>
        /// Context buttons currently shown, by Key; Reset empties it at the start of every
        /// SetContextButtons call.
        /// </summary>
        Dictionary<string, ImageButton> contextButtons = new Dictionary<string, ImageButton>();
        /// <summary>
        /// Shell buttons by Key; AddButton puts a button into this map and into BaseButtons at most
        /// once per key, until ClearShellButtons empties both.
        /// </summary>
        Dictionary<string, ImageButton> shellButtons = new Dictionary<string, ImageButton>();

        public ShellAppBar()
        {
            InitializeComponent();

            // These subscriptions let the developer icon and the arrow images follow later mode
            // and palette changes without the caller refreshing them.
            BaseApp.SessionMgr.ToggleDeveloperMode += new System.EventHandler(SessionMgr_ToggleDeveloperMode);
            SetupArrowImage();
            UIHelper.ShellApp.ColorPaletteChanged += new EventHandler(Shell_ColorPaletteChanged);
        }

        /// <summary>
        /// Used to indicate if the AppBar is scrolled up/down.
        /// </summary>
        public bool IsOpen
        {
            get { return this._isOpen; }
            set
            {
                this._isOpen = value;

                // Exactly one of the two slide images is visible at a time: true shows
                // SlideClosedImage, false shows SlideOpenImage.
                if (this._isOpen)
                {
                    this.SlideClosedImage.Visibility = Visibility.Visible;
                    this.SlideOpenImage.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.SlideClosedImage.Visibility = Visibility.Hidden;
                    this.SlideOpenImage.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The Shell that holds this AppBar.
        /// </summary>
        public Shell Shell { get; set; }

        /// <summary>
        /// Adds button to shell buttons. Shell butons are always present so use "AddButton" only once to Add the button to ui. Next time one can use "Enable/Disable Button" LNs
        /// </summary>
        /// <param name="button">Button to add</param>
        public void AddButton(ImageButton button)
        {
            button.VerticalAlignment = VerticalAlignment.Bottom;

            // A key that is already registered is not added again, so the panel keeps the first
            // instance with that key; the click handler at the end is attached to the passed
            // button in either case.
            if (shellButtons.ContainsKey(button.Key) == false)
            {
                // Delete, Edit and AddToFav, matched in any case, start disabled when the session
                // may not maintain favourite programs; EnableButton can still turn them on later.
                if ((BaseApp.SessionMgr.CanMaintainFavPrograms == false) && (IsFavButton(button.Key) == true))
                    button.Enabled = false;

                button.Margin = new Thickness(10, 0, 0, 10);
                button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                BaseButtons.Children.Add(button);
                shellButtons.Add(button.Key, button);
            }

            button.ButtonClick += new System.Windows.Input.InputEventHandler(buttonClicked);
        }

        public void ClearShellButtons()
        {
            // Clears the lookup and the panel together, so a later AddButton with the same key
            // adds the button again.
            shellButtons.Clear();
            BaseButtons.Children.Clear();
        }

        public void UpdateButtonTooltip(ImageButton button)
        {
            // Copies only the tooltip text from the passed button onto the stored instance with
            // the same key, which may be a different object; unknown keys are ignored.
            if (shellButtons.ContainsKey(button.Key) == true)
                shellButtons[button.Key].TooltipString = button.TooltipString;
        }

        /// <summary>
        /// Sets the context buttons for AppBar.
        /// </summary>
        /// <param name="buttons">List of buttons to add.</param>
        public void SetContextButtons(IEnumerable<ImageButton> buttons)
        {
            // Context buttons from the previous call are detached and removed first, so each call
            // replaces the set instead of adding to it.
            Reset();

            foreach (ImageButton button in buttons)
            {
                if ((BaseApp.SessionMgr.CanMaintainFavPrograms == false) && (IsFavButton(button.Key) == true))
                    button.Enabled = false;

                button.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                button.Margin = new Thickness(0, 0, 10, 10);
                button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                this.ContextButtons.Children.Add(button);
                // Keys must be unique within one call: a repeated key makes Dictionary.Add throw
                // ArgumentException.
                this.contextButtons.Add(button.Key, button);

                // Reset detaches this handler, so a button instance can be reused in a later call.
                button.ButtonClick += new System.Windows.Input.InputEventHandler(buttonClicked);
            }
        }

        /// <summary>
        /// Clears the context buttons.
        /// </summary>
        public void Reset()
        {
            foreach (KeyValuePair<string, ImageButton> kvp in this.contextButtons)
            {
                ImageButton button = kvp.Value;
                // Removing a freshly created delegate works because delegates compare by target
                // and method, so it matches the one added in SetContextButtons.
                button.ButtonClick -= new System.Windows.Input.InputEventHandler(buttonClicked);
                this.ContextButtons.Children.Remove(button);
            }

            this.contextButtons.Clear();
        }

        /// <summary>
        /// Enables a button (shell or context) on the AppBar.
        /// </summary>
        /// <param name="key">Button key.</param>
        /// <param name="isShell">True if a shell button; false if a context button.</param>
        public void EnableButton(string key, bool isShell)
        {
            // A key that is not in the chosen map is ignored without error; DisableButton behaves
            // the same way.
            if (isShell == true)
            {
                if (shellButtons.ContainsKey(key) == true)
                    shellButtons[key].Enabled = true;
            }
            else
            {
                if (contextButtons.ContainsKey(key) == true)
                    contextButtons[key].Enabled = true;
            }
        }

        /// <summary>
        /// Disables a button (shell or context) on the AppBar.
        /// </summary>
        /// <param name="key">Button key.</param>
        /// <param name="isShell">True if a shell button; false if a context button.</param>
        public void DisableButton(string key, bool isShell)
        {
            if (isShell == true)
            {
                if (shellButtons.ContainsKey(key) == true)
                    shellButtons[key].Enabled = false;
            }
            else
            {
                if (contextButtons.ContainsKey(key) == true)
                    contextButtons[key].Enabled = false;
            }
        }

        void SessionMgr_ToggleDeveloperMode(object sender, EventArgs e)
        {
            // Acts only when the session allows customizing and a shell button keyed "developer"
            // exists, which is the same test CanToggleDeveloperMode makes.
            if (BaseApp.SessionMgr.SessionCache.CurrentSession.CanCustomize == true &&
                  shellButtons.ContainsKey("developer") == true)
            {
                // With developer mode on the button shows the CustomizeOff icon, and with it off
                // the CustomizeOn icon.
                shellButtons["developer"].Image = BaseApp.SessionMgr.DeveloperMode == true
                  ? "Metro-CustomizeOff-32.png"
                  : "Metro-CustomizeOn-32.png";
            }
        }

        void buttonClicked(object sender, System.Windows.Input.InputEventArgs e)
        {
            ImageButton button = (ImageButton)sender;

            // The button's owner decides the target: shell buttons go to Shell.AppBarButtonClicked
            // and context buttons to their own ContextApp. ContainsValue scans each map linearly.
            if (shellButtons.ContainsValue(button) == true && this.Shell != null)
            {
                this.Shell.AppBarButtonClicked(button.Key);
            }
            else if (contextButtons.ContainsValue(button) == true && button.ContextApp != null)
            {
                button.ContextApp.AppBarButtonClicked(button.Key);
            }

            // The event is marked handled even when neither branch ran, for example for a shell
            // button while Shell is null.
            e.Handled = true;

        }
        /// <summary>
        /// Ordinal, case-insensitive comparison, so "edit" and "EDIT" both count as favourite
        /// buttons.
        /// </summary>
        bool IsFavButton(string key) { return key.Equals("Delete", StringComparison.OrdinalIgnoreCase) || key.Equals("Edit", StringComparison.OrdinalIgnoreCase) || key.Equals("AddToFav", StringComparison.OrdinalIgnoreCase); }

        internal bool CanToggleDeveloperMode()
        {
            // Any exception, such as a null along the chained session property reads, turns into
            // false instead of propagating to the caller.
            try
            {
                return BaseApp.SessionMgr.SessionCache.CurrentSession.CanCustomize == true && shellButtons.ContainsKey("developer") == true;
            }
            catch
            {
                return false;
            }

        }

        internal void SetupArrowImage()
        {
            // Both images are resolved against the ShellBarsColor palette entry, which is why the
            // palette-changed handler calls this method again.
            SlideOpenImage.Source = new BitmapImage(new Uri(UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Scroll-ArrowUp-19.png", "ShellBarsColor", false)));

            SlideClosedImage.Source = new BitmapImage(new Uri(UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, "Scroll-ArrowUp-19.png", "ShellBarsColor", false)));
        }

        void Shell_ColorPaletteChanged(object sender, EventArgs e)
        {
            SetupArrowImage();
        }
    }
}
