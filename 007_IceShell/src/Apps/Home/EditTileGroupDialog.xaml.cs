/*
 * Edits a tile group's title in a popup: Open copies the group's current title into the text box,
 * hides the home page's browser tiles and opens the dialog. Saving writes the new title through
 * the adapter, then updates the in-memory group and closes. Open must run first, because the
 * handlers use the fields it sets.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;

namespace IceShell.Apps.Home
{
    public partial class EditTileGroupDialog : UserControl
    {
        HomePageApp homeApp;
        TileGroup tileGroup;

        public EditTileGroupDialog()
        {
            InitializeComponent();

            Panel.SetZIndex(this, 10000);
        }

        public void Open(HomePageApp home, TileGroup tileGroup)
        {
            this.homeApp = home;
            this.tileGroup = tileGroup;
            this.TitleTextBox.Text = tileGroup.Title;
            this.homeApp.HideBrowserTiles();
            dialog.Open();
            TitleTextBox.Focus();
        }

        private void ImageSave_ButtonClick(object sender, InputEventArgs e)
        {
            homeApp.Adapter.SetTileGroupTitle(tileGroup.GroupID, TitleTextBox.Text);
            tileGroup.Title = TitleTextBox.Text;
            dialog.Close();
        }

        private void NewTileDialog_DialogClosed(object sender, EventArgs e)
        {
            // Undoes the HideBrowserTiles call made in Open.
            homeApp.ShowBrowserTiles();
        }
    }
}
