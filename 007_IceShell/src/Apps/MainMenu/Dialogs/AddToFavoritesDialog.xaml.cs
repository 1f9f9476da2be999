/*
 * Files a menu item under a favorites folder the user picks, or under a new folder that also gets
 * a home-page tile. Open records which home page called it, looks up the menu row, clears the
 * cached company flag and rebuilds the choices through resetAll before showing the dialog. The
 * radio handlers keep selectedFolderSeq in step with the checked button, with -1 standing for a
 * new folder. The save handler may check the chosen company and site, creates any new folder and
 * tile, adds the menu item, notifies the calling home page and closes.
 */
using IceShell.Apps.Adapters;
using Ice.BO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Controls.Editors;
using System.Linq;
using System;

namespace IceShell.Apps.MainMenu.Dialogs
{
    public partial class AddToFavoritesDialog : UserControl
    {
        /// <summary>
        /// Open sets this field or homeWebApp depending on the caller's type. The save handler
        /// checks homeApp first.
        /// </summary>
        private Home.HomePageApp homeApp;
        private HomePageWeb.IWebHomePage homeWebApp;
        /// <summary>
        /// Comes from homeApp when it is set, otherwise a new HomePageAdapter. Only the new-folder
        /// path of the save handler uses it.
        /// </summary>
        private HomePageAdapter adapter;
        private string menuID;
        /// <summary>
        /// Null when GetByMenuID finds nothing, and ShowCompanyContext then returns false. It is
        /// passed to AddFavoriteMenuItem unchanged.
        /// </summary>
        private Menu menuRow;
        /// <summary>
        /// -1 means a new folder is created on save. Any other value is the FolderSeq of the
        /// checked existing folder.
        /// </summary>
        private int selectedFolderSeq = -1;
        /// <summary>
        /// Null until first read, then fixed until Open runs again, which clears it for the new
        /// menu.
        /// </summary>
        private bool? showCompanyContext;

        public AddToFavoritesDialog()
        {
            InitializeComponent();
            // The company list is bound once here. resetAll only chooses the selected item.
            CompanyCombo.ItemsSource = BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants;
            CompanyCombo.DisplayMemberPath = "CompanyWithPlantName";
            Canvas.SetZIndex(this, 10000);
        }

        private bool ShowCompanyContext
        {
            get
            {
                // Computed once per Open: hidden when the user has a single company/site, when the menu row
                // is unknown, or when the menu belongs to a company other than the current one.
                if (showCompanyContext.HasValue)
                    return (bool)showCompanyContext;
                else
                {
                    // Starts true, and each test can only turn it false. Example: with two
                    // company/site entries, a menu whose company is "B" while the current company
                    // is "A" gives false. An empty menu company leaves it true.
                    showCompanyContext = true;
                    if (BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.Count == 1)
                    {
                        showCompanyContext = false;
                    }
                    else if (menuRow != null)
                    {
                        string menuCompany = menuRow.MenuRow.Company;
                        if (!String.IsNullOrEmpty(menuCompany) && menuCompany != BaseApp.SessionMgr.CurrentCompanyID)
                        {
                            showCompanyContext = false;
                        }
                    }
                    else
                        showCompanyContext = false;

                    return (bool)showCompanyContext;
                }
            }
        }

        public void Open(BaseApp homeApp, string menuID)
        {
            if (homeApp is Home.HomePageApp)
                this.homeApp = homeApp as Home.HomePageApp;
            else if (homeApp is HomePageWeb.IWebHomePage)
                this.homeWebApp = homeApp as HomePageWeb.IWebHomePage;

            this.adapter = this.homeApp == null ? new HomePageAdapter() : this.homeApp.Adapter;
			this.menuID = menuID;
            this.menuRow = BaseApp.SessionMgr.MenuDataManager.GetByMenuID(this.menuID);
            // Must come before resetAll, which reads ShowCompanyContext. Without it, the answer
            // for the previous menu would be reused.
            this.showCompanyContext = null;
            resetAll();
            dialog.Open();
        }

        private void resetAll()
        {
            // Removes the buttons left over from the previous Open.
            FavoritesRadioSet.Children.Clear();

            //create list of existing groups
            var groups = BaseApp.SessionMgr.LayoutManager.FavoritesManager.GetAllFavFolderRowsOrderedByYPos(true).ToArray();

            // Checking the first folder raises FaveChecked, so selectedFolderSeq holds that
            // folder's FolderSeq from the start.
            bool firstItem = true;
            foreach (FavoriteDataSet.FavFolderRow grp in groups)
            {
                RadioButton rb = new RadioButton();
                rb.Tag = grp.FolderSeq;
                rb.Content = grp.Description == "" ? IceShell.Resources.Strings.App_Common_NoTitle : grp.Description;
                rb.Checked += new RoutedEventHandler(FaveChecked);
                if (firstItem)
                {
                    rb.IsChecked = true;
                    firstItem = false;
                }
                FavoritesRadioSet.Children.Add(rb);
            }

            //radio button for new group option
            RadioButton rb2 = new RadioButton();
            // Marks the new-folder choice. Its own Checked handler sets selectedFolderSeq to -1
            // without reading this Tag.
            rb2.Tag = -1;
            // Uses "tile" wording for a HomePageApp caller and "group" wording otherwise.
            if (this.homeApp != null)
            {
                rb2.Content = IceShell.Resources.Strings.App_AddToFavoritesDlg_CreatesNewFavTile;
                NewFavoriteGroupTitle.Text = IceShell.Resources.Strings.App_AddToFavoritesDlg_WhatFavoriteTitleTile;
            }
            else
            {
                rb2.Content = IceShell.Resources.Strings.App_AddToFavoritesDlg_CreatesNewFavGroup;
                NewFavoriteGroupTitle.Text = IceShell.Resources.Strings.App_AddToFavoritesDlg_WhatFavoriteTitleGroup;
            }
            rb2.Checked += NewTileRadio_Checked;
            rb2.Unchecked += NewTileRadio_Unchecked;

           FavoritesRadioSet.Children.Add(rb2);
            NewTileTitleTextBox.Text = "";
            // Hides the title area with no transition. NewTileRadio_Checked shows it again with
            // transitions.
            VisualStateManager.GoToState(this, "HideNewTileVisualState", false);

            // With no folders, the new-folder choice is the only one. Checking it runs
            // NewTileRadio_Checked, which shows the title box.
            if (!groups.Any())
            {
                rb2.IsChecked = true;
            }

            if (ShowCompanyContext)
            {
                CompanyCombo.SelectedItem = BaseApp.SessionMgr.MenuDataManager.GetCompanyPlantData(null, null);
                CompanySel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Collapsed here; the branch above shows the selector again on a later Open.
                CompanySel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void NewTileRadio_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            selectedFolderSeq = -1;

            VisualStateManager.GoToState(this, "ShowNewTileVisualState", true);
            // The new-folder choice is added last, so scrolling to the bottom keeps it and the
            // title box in view.
            FaveScroller.ScrollToBottom();
            NewTileTitleTextBox.Focus();
        }

        private void NewTileRadio_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "HideNewTileVisualState", true);
        }

        private void FaveChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.selectedFolderSeq = (int)((RadioButton)sender).Tag;
        }

        private void ImageSave_ButtonClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            //Don't allow "add to favorites" if no valid offline database
            if (!BaseApp.SessionMgr.LayoutManager.FavoritesManager.TestAccessToFavoriteBO())
            {
                // Closes without adding anything when the favorites store cannot be reached.
                dialog.Close();
                return;
            }

            // These stay null when the selector is hidden or nothing usable is selected, and the
            // nulls are passed on to AddFavoriteMenuItem.
            string company = null;
            string server = null;
            string plant = null;
            if (ShowCompanyContext)
            {
                CompanyPlantData cd = CompanyCombo.SelectedItem as CompanyPlantData;
                if (cd != null && cd.Company != null)
                {
                    company = cd.Company.CompanyID;
                    server = cd.Company.AppserverUrl;
                    plant = cd.Plant == null ? null : cd.Plant.Plant;

                    // The access check runs only when the chosen company or site differs from the
                    // current session.
                    if (company != BaseApp.SessionMgr.CurrentCompanyID ||
                        plant != BaseApp.SessionMgr.CurrentPlantID)
                    {
                        Ice.Core.Session cachedSession = BaseApp.SessionMgr.GetCachedSession(server, company, plant, true);
                        // If no cached session comes back, the check is skipped and the menu is
                        // added.
                        if (cachedSession != null &&
                            !MenuHelper.UserCanAccessMenu(cachedSession, this.menuID))
                        {
                            System.Windows.Forms.DialogResult result = Ice.Lib.LormevexMessageBox.Show(
                                "This menu is not valid for the selected Company and Site '" + cd.CompanyWithPlantName + "'." + Environment.NewLine +
                                "Do you want to continue adding the menu?",
                                "Menu not available", System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                            // Cancel closes the dialog without adding. No returns with the dialog
                            // still open so another company can be picked. Yes falls through and
                            // adds the menu.
                            if (result == System.Windows.Forms.DialogResult.Cancel)
                            {
                                dialog.Close();
                                return;
                            }
                            else if (result == System.Windows.Forms.DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            int folderSeq = this.selectedFolderSeq;

            // A new folder is needed. The tile group row supplies the GroupID that the new tile
            // goes under.
            if (folderSeq == -1)
            {
                //New tile
                HomePageDataSet.HomeTileGroupRow row = this.adapter.GetFavoritesTileGroup();
                string title = this.NewTileTitleTextBox.Text;
                // A blank or whitespace title falls back to HomePageAdapter.FavTileGroupName for
                // both the folder and the tile.
                if(String.IsNullOrWhiteSpace(title))
                {
                    title = HomePageAdapter.FavTileGroupName;
                }

                // The folder is created first because its sequence is stored on the new tile and
                // used again below for the menu item.
                folderSeq = BaseApp.SessionMgr.MenuDataManager.AddFavoriteFolder(title);

                // Add Tile
                HomePageDataSet.HomeTileRow tile = this.adapter.AddFavoritesTile(row.GroupID, title
                    , "FaveColor5"
                    , new Home.TileSize(1, 1), new Home.TileSize(2, 3), folderSeq);

                // Only used by HomePageApp : then create a button for the tile
                if (this.homeApp != null)
                    this.homeApp.AddTile(row, tile);
            }

            // folderSeq now always refers to a real folder, either the checked one or the one just
            // created.
            BaseApp.SessionMgr.MenuDataManager.AddFavoriteMenuItem(this.menuRow, folderSeq, company, server, plant);

            // A HomePageApp caller is told which folder gained the menu. A web home page only gets
            // a general change notice.
            if(this.homeApp != null)
                this.homeApp.AddFormToFavoritesTile(folderSeq, menuRow);
            else if (homeWebApp != null)
                homeWebApp.NotifyFavoritesChanged();

            dialog.Close();
        }
    }
}
