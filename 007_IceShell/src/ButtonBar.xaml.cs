/*
 * Builds a one-row strip of image buttons and separators, each in its own auto-width column in the
 * order added, and tracks the buttons by key. A click raises BarButtonClicked and, when
 * ShowsActive is on, moves ActiveButton; the ActiveButton setter recolors the old and new buttons
 * through ChangeColor and raises ActiveButtonChanged. Colors are System.Drawing values: the
 * highlight comes from the HighlightColor resource and is refreshed by NotifyColorChange, and the
 * alternate color depends on the session's web home page mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IceShell
{
    /// <summary>
    /// Interaction logic for ButtonBar.xaml
    /// </summary>
    public partial class ButtonBar : UserControl
    {
        #region Private vars

        private Dictionary<string, ImageButton> buttonsList = new Dictionary<string, ImageButton>();
        /// <summary>
        /// Passed to each ImageButton when it is created, so BarBaseApp must be set before
        /// AddButton; buttons added earlier get null.
        /// </summary>
        private BaseApp baseApp;
        private System.Drawing.Color highlightColor;
        private System.Drawing.Color altColor;
        private string _activeButton = null;
        private bool _showsActive = true;

        #endregion

        public event EventHandler<string> ActiveButtonChanged;
        public event EventHandler<string> BarButtonClicked;
        

        public ButtonBar()
        {
            InitializeComponent();
            // FindResource throws if HighlightColor is missing, and the cast requires it to be a
            // SolidColorBrush.
            var colorResource = (System.Windows.Media.SolidColorBrush)this.FindResource("HighlightColor");
            System.Windows.Media.Color c = colorResource.Color;
            // Channels are copied one to one; for example, WPF A 255, R 0, G 120, B 215 gives the
            // same ARGB drawing color.
            highlightColor = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);

            if (BaseApp.SessionMgr.WebHomePageMode)
            {
                altColor = System.Drawing.Color.LightGray;
            }
            else
            {
                altColor = System.Drawing.Color.White;
            }
        }

        public ImageButton AddButton(string imageStr, string key,
            string toolTip = null, string bgColorName = "")
        {
            if (ButtonBarGrid.RowDefinitions.Count == 0)
            {
                ButtonBarGrid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
            }
            ButtonBarGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

            ImageButton newImgButton = new ImageButton(baseApp, key, imageStr, toolTip, bgColorName);
            newImgButton.ImageWidth = 24;
            newImgButton.ImageHeight = 24;
            newImgButton.Margin = new Thickness(5);
            newImgButton.ButtonClick += new System.Windows.Input.InputEventHandler(newImgButton_ButtonClick);
            newImgButton.ChangeColor(System.Drawing.Color.White, altColor);

            ButtonBarGrid.Children.Add(newImgButton);
            Grid.SetRow(newImgButton, 0);
            // The new item goes in the column just added, so the third item added sits in column
            // 2.
            Grid.SetColumn(newImgButton, ButtonBarGrid.ColumnDefinitions.Count - 1);
            // A duplicate key makes Dictionary.Add throw ArgumentException after the button is
            // already in the grid.
            buttonsList.Add(key, newImgButton);

            return newImgButton;
        }

        public void AddSeperator()
        {
            if (ButtonBarGrid.RowDefinitions.Count == 0)
            {
                ButtonBarGrid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
            }
            ButtonBarGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            
            Separator seperator = new Separator();
            ButtonBarGrid.Children.Add(seperator);
            Grid.SetRow(seperator, 0);
            Grid.SetColumn(seperator, ButtonBarGrid.ColumnDefinitions.Count - 1);
        }

        #region Button click event
        private void newImgButton_ButtonClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            ImageButton ibtn = sender as ImageButton;
            // Skips the setter when the clicked button is already active or when the bar does not
            // show an active button.
            if (_activeButton != ibtn.Key && _showsActive)
                ActiveButton = ibtn.Key;
            if (BarButtonClicked != null)
                BarButtonClicked(this, ibtn.Key);

            // Marks the input as handled, so it stops routing past the bar.
            e.Handled = true;
        }
        #endregion

        #region Public properties
        public BaseApp BarBaseApp { set { baseApp = value; } }
        public bool ShowsActive { set { _showsActive = value; } }
        public string ActiveButton
        {
            get { return _activeButton; }
            set
            {
                if (_activeButton != null)
                {
                    // Setting the current key again returns before any recoloring or event.
                    if (_activeButton == value)
                    {
                        return;
                    }
                    // The ChangeColor calls for the previous button pass altColor as the second
                    // argument; those for the new button pass highlightColor.
                    ImageButton oldBtn = buttonsList[_activeButton];
                    oldBtn.ChangeColor(highlightColor, altColor);
                    oldBtn.ChangeColor(System.Drawing.Color.White, altColor);
                }

                _activeButton = value;

                // The key must have come from AddButton; otherwise the indexer throws
                // KeyNotFoundException, with _activeButton already changed.
                ImageButton newBtn = buttonsList[_activeButton];
                newBtn.ChangeColor(altColor, highlightColor);
                newBtn.ChangeColor(System.Drawing.Color.White, highlightColor);
                if (ActiveButtonChanged != null)
                    ActiveButtonChanged(this, _activeButton);
            }
        }
        #endregion

        public void NotifyColorChange()
        {
            // Only acts while a button is shown as active: the old highlight is passed first, then
            // the resource is read again and passed as the new highlight.
            if (_activeButton != null && _showsActive)
            {
                ImageButton oldBtn = buttonsList[_activeButton];
                oldBtn.ChangeColor(highlightColor, altColor);

                var colorResource = (System.Windows.Media.SolidColorBrush)this.FindResource("HighlightColor");
                System.Windows.Media.Color c = colorResource.Color;
                highlightColor = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);

                oldBtn.ChangeColor(altColor, highlightColor);
            }
        }
    }
}
