using System;
using System.Windows;
using System.Windows.Controls;

using static Ice.Core.Session;

using Infragistics.Controls.Editors;

namespace IceShell.Apps.Home
{
    public partial class RenameShortcutDialog : UserControl
    {
        /// <summary>
        /// Set in Open and assumed non-null by the save and close handlers, so Open must run before
        /// the dialog can be saved or closed.
        /// </summary>
        private HomePageApp homeApp;
        private IconTile iconTile;

        public RenameShortcutDialog()
        {
            InitializeComponent();
            // Keeps the dialog above the home page content it overlays.
            Panel.SetZIndex(this, 10000);

            if (!DesignerModeHelper.IsInDesignMode)
            {
                //EntityDataResponse.Rows is not currently updated when a company is added or deleted,
                //therefore all the available companies must be obtained from the MenuDataManager,which is updated.
                CompanyCombo.ItemsSource = BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants;
                CompanyCombo.DisplayMemberPath = "CompanyWithPlantName";
            }
        }

        public void Open(HomePageApp home, IconTile iconTile)
        {
            homeApp = home;
            this.iconTile = iconTile;
            TitleTextBox.Text = iconTile.Title;
            // Browser tiles are hidden while the dialog is open and shown again only in the
            // DialogClosed handler, so every close path must go through the dialog.
            homeApp.HideBrowserTiles();
            updateCompanyCombo();
            dialog.Open();
            TitleTextBox.Focus();
        }

        /// <summary>
        /// The combo is only visible if the user has permissions to maintain shortcuts and different companies or plants
        /// are available to choose from.
        /// </summary>
        private void updateCompanyCombo()
        {
            //bypass the dialog's internal security check because the 'Save' button normally enables permissions and this dialog
            //does not have a 'Save' button - which means everything else is disabled.
            if (!BaseApp.SessionMgr.CanMaintainFavPrograms)
            {
                // The combo stays collapsed, so saving clears the company, plant and server of the
                // shortcut.
                return;
            }

            //Setting the visibility of the combo to visible causes an exception if there's a
            //security issue. So either way (if the combo is visible or not) the combo 
            // should only use the options available to the user.
            if (BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.Count == 1)
            {
                // With a single choice the combo stays hidden and a save clears any stored company
                // and plant rather than keeping them.
                CompanySel.Visibility = Visibility.Collapsed;
                return;
            }

            //If the user is here, is allowed to edit shortcuts and there are companies or plants to choose from,
            //make the combo visible and select the current company and plant (if any)
            CompanySel.Visibility = Visibility.Visible;

            string companyID = null;
            string plantID = null;

            // A tile without a Menu tag or favourite row leaves both IDs null, which is passed on
            // as a lookup for no company and plant.
            if (iconTile.Tag != null)
            {
                var menu = iconTile.Tag as Menu;

                if (menu != null && menu.FavItemRow != null)
                {
                    companyID = menu.FavItemRow.CompanyID;
                    plantID = menu.FavItemRow.PlantID;
                }
            }

            selectCompanyPlantInCombo(companyID, plantID);
        }

        private void ImageSave_ButtonClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            var menu = iconTile.Tag as Menu;

            // A Menu tag without a favourite row has no shortcut to edit, and the dialog just closes.
            if (menu != null && menu.FavItemRow != null)
            {
                // The folder and item sequence identify which favourite is edited.
                int seq1 = menu.FavItemRow.FolderSeq;
                int seq2 = menu.FavItemRow.ItemSeq;
                string companyID = null;
                string plantID = null;
                string appServerUrl = null;

                //if there is more than one company or plant to display then the combo is visible,
                //so only use the combo selection when the combo is visible
                //(the visibility is expected to match the ability to select from the combo),
                //otherwise just let the company and plant be cleared (clear them by leaving them as null)
                if (CompanySel.Visibility == Visibility.Visible && CompanyCombo.SelectedItem != null)
                {
                    //a company must be selected,  a plant is optional 
                    var data = (CompanyPlantData)CompanyCombo.SelectedItem;

                    if (data.Company != null)
                    {
                        companyID = data.Company.CompanyID;

                        // A server URL is only stored when it differs from the current session's
                        // server, so shortcuts on the current server keep a null URL.
                        if (!string.IsNullOrEmpty(data.Company.AppserverUrl)
                            && data.Company.AppserverUrl != BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer)
                        {
                            appServerUrl = data.Company.AppserverUrl;
                        }

                        if (data.Plant != null)
                        {
                            plantID = data.Plant.Plant;
                        }
                    }
                }

                // The title is saved as typed, including an empty or unchanged title.
                BaseApp.SessionMgr.MenuDataManager.EditShortcut(seq1, seq2, TitleTextBox.Text, companyID, appServerUrl, plantID);

                // The tile is only updated locally after the edit is sent, so a tile without a
                // Menu tag keeps its old title.
                iconTile.Title = TitleTextBox.Text;
            }

            dialog.Close();
        }

        private void RenameShortcutDialog_DialogClosed(object sender, EventArgs e)
        {
            homeApp.ShowBrowserTiles();
        }

        private void selectCompanyPlantInCombo(string companyID, string plantID)
        {
            // Must run after the visibility is set in updateCompanyCombo, otherwise no selection
            // is made.
            if (CompanySel.Visibility == Visibility.Visible)
            {
                CompanyCombo.SelectedItem = BaseApp.SessionMgr.MenuDataManager.GetCompanyPlantData(companyID, plantID);
            }
        }
    }
}
