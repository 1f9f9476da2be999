/*
 * Asks whether to export the current layout before loading another. Open stores two callbacks and
 * shows the inner dialog, and each button either runs one of those callbacks or does nothing
 * before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using IceShell.Resources;

namespace IceShell.Apps.Settings
{
    /// <summary>
    /// Logic for ExportPersonalLayoutDialog.xaml
    /// </summary>
    public partial class ExportPersonalLayoutDialog : System.Windows.Controls.UserControl
    {
        public DialogResult DialogResult { get; private set; }
        private Action exportAndLoadLayout;
        private Action loadLayout;

        public ExportPersonalLayoutDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before any button is clicked, because Export and Discard invoke the stored
        /// callbacks without a null check.
        /// </summary>
        public void Open(Action exportAndLoadLayout, Action loadLayout)
        {
            this.exportAndLoadLayout = exportAndLoadLayout;
            this.loadLayout = loadLayout;

            this.DialogResult = DialogResult.None;
            this.dialog.Open();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Runs before Close, so if the callback throws, the dialog stays open.
            this.exportAndLoadLayout();
            this.dialog.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.dialog.Close();
        }

        private void Discard_Click(object sender, RoutedEventArgs e)
        {
            this.loadLayout();
            this.dialog.Close();
        }
    }
}
