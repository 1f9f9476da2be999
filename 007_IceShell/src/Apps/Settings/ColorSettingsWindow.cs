using System;
using System.Collections.ObjectModel;
using System.Windows;
using IceShell.Apps.Controls;

namespace IceShell.Apps.Settings
{
    /// <summary>
    /// This can be removed at some point if the settings windows that contain <seealso cref="ColorSettingsDialog"/>
    /// get out of infragistic tabcontrol and have their own dragmarginalvalues
    /// </summary>
    public partial class ColorSettingsWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSettingsWindow"/> class.
        /// </summary>
        public ColorSettingsWindow()
        {
            InitializeComponent();
            // The inner dialog's Closed event drives the window's close and hands over the result.
            colorSettings.Closed += ColorSettings_Closed;
        }

        private void ColorSettings_Closed(object sender, EventArgs e)
        {
            // DialogResult is copied before Close so that ShowDialog returns the dialog's choice.
            this.DialogResult = colorSettings.DialogResult;
            Close();
        }

        internal void SetCurrentColorList(ObservableCollection<ColorItem> colorItems, bool isBgColor, FontPropertySettings fontSettings)
        {
            // The items are set before Init, because Init selects a colour by index into them.
            colorSettings.SetColorItems(colorItems);
            colorSettings.Init(isBgColor, fontSettings);
        }
    }
}
