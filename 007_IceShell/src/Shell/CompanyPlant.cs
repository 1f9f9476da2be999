using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IceShell
{
    /// <summary>
    /// The company and site switcher in an app's header: it shows the current company and site,
    /// and a click lists the user's companies and sites; choosing one switches the session to it.
    /// </summary>
    public class CompanyPlant : UserControl
    {
        private readonly Grid contentGrid;
        private readonly TextBlock currentText = new TextBlock { Cursor = Cursors.Hand, FontSize = 14 };

        /// <summary>
        /// contentGrid is the app's content grid the switcher belongs to.
        /// </summary>
        public CompanyPlant(Grid contentGrid)
        {
            this.contentGrid = contentGrid;
            Content = currentText;
            currentText.MouseLeftButtonUp += CurrentText_MouseLeftButtonUp;
            Loaded += (s, e) =>
            {
                Refresh();
                BaseApp.SessionMgr.CurrentCompanyPlantChanged += SessionMgr_CurrentCompanyPlantChanged;
            };
            Unloaded += (s, e) => BaseApp.SessionMgr.CurrentCompanyPlantChanged -= SessionMgr_CurrentCompanyPlantChanged;
        }

        /// <summary>
        /// The event fires before the menu data marks the new company and site as current, so they
        /// are shown once the change is done.
        /// </summary>
        private void SessionMgr_CurrentCompanyPlantChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Refresh));
        }

        /// <summary>
        /// Shows the current company and site.
        /// </summary>
        private void Refresh()
        {
            CompanyPlantData current = BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.FirstOrDefault(c => c.Company != null && c.IsCurrent && c.Plant != null)
                ?? BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.FirstOrDefault(c => c.Company != null && c.IsCurrent);
            currentText.Text = current != null ? current.CompanyWithPlantName : BaseApp.SessionMgr.CurrentCompanyID;
        }

        private void CurrentText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var menu = new ContextMenu { PlacementTarget = currentText };
            foreach (CompanyPlantData item in BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.Where(c => c.Company != null))
            {
                var menuItem = new MenuItem { Header = item.CompanyWithPlantName, IsChecked = item.IsCurrent && (item.Plant != null || !HasPlants(item)), Tag = item };
                menuItem.Click += CompanyItem_Click;
                menu.Items.Add(menuItem);
            }

            currentText.ContextMenu = menu;
            menu.IsOpen = true;
            e.Handled = true;
        }

        private static bool HasPlants(CompanyPlantData company)
        {
            return BaseApp.SessionMgr.MenuDataManager.CompaniesAndPlants.Any(c => c.Company == company.Company && c.Plant != null);
        }

        private void CompanyItem_Click(object sender, RoutedEventArgs e)
        {
            var item = (CompanyPlantData)((MenuItem)sender).Tag;
            string plantID = item.Plant != null ? item.Plant.Plant : item.Company.CurPlant;
            BaseApp.SessionMgr.ChangeSession(this, item.Company.AppserverUrl, item.Company.CompanyID, plantID);
        }
    }

    /// <summary>
    /// Shows the logon dialog's caps lock warning while the password box has the focus and caps
    /// lock is on.
    /// </summary>
    internal class LogonDialogCapsLockManager
    {
        private readonly Apps.LogonDialog dialog;

        public LogonDialogCapsLockManager(Apps.LogonDialog dialog)
        {
            this.dialog = dialog;
            dialog.txtPassword.GotKeyboardFocus += (s, e) => Update();
            dialog.txtPassword.LostKeyboardFocus += (s, e) => Update();
            dialog.txtPassword.PreviewKeyUp += (s, e) => Update();
            dialog.txtPassword.PreviewKeyDown += (s, e) => Update();
        }

        private void Update()
        {
            bool show = dialog.txtPassword.IsKeyboardFocusWithin && Keyboard.IsKeyToggled(Key.CapsLock);
            dialog.lblCapsLockOn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
