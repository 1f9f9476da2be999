using System;
using System.Linq;
using System.Windows.Forms;
using Ice.Lib.Framework;
using System.Windows;
using Ice.Menu.Main;
using Ice.Lib.UI;
using System.Diagnostics.CodeAnalysis;

namespace IceShell
{
    public partial class ShellMenuForm : LormevexForm
    {
        /// <summary>
        /// Hosts the WPF Shell inside this WinForms window; the shell's close request routes back
        /// through Close so the closing handlers still run.
        /// </summary>
        public ShellMenuForm()
        {
            InitializeComponent();
            Shell shell = new Shell();
            shell.CloseMenuUI = new Action(() =>
            {
                this.Close();
            });
            // Only the first merged dictionary of the WPF application is shared; with none present
            // the shell keeps its own resources.
            if (System.Windows.Application.Current.Resources.MergedDictionaries.Any() == true)
                shell.Resources.MergedDictionaries.Add(System.Windows.Application.Current.Resources.MergedDictionaries[0]);
            this.shellControlHost.Child = shell;
        }

        /// <summary>
        /// The shell's last state is saved even when the menu is restarting; settings and active
        /// forms are skipped in that case. Runs while the sessions are still logged on.
        /// </summary>
        private void SaveOnExit()
        {
            // An app is current once it has loaded (Shell.Show); a window closed before that, as
            // after a cancelled logon, has no app state to save.
            (shellControlHost.Child as Shell).CurrentShellApp?.SaveLastState();
            if (BaseApp.SessionMgr.MenuLauncher.RestartingMenu)
                return;
            try
            {
                // A failure while saving settings or forms is traced and does not stop the window
                // from closing.
                BaseApp.SessionMgr.saveUserSettings(false);
                StartupActiveFormsManager.AutoSaveActiveForms(BaseApp.SessionMgr.SessionCache, true);
            }
            catch(Exception ex)
            {
                Ice.Lib.TraceProvider.TraceException(ex);
            }
        }

        private void ShellMenuForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Size and location are recorded even when the close is cancelled.
            BaseApp.SessionMgr.MenuPositioner.SetCurrentSizeAndLocation();
            // Closing is cancelled when any session refuses to close; otherwise the shell saves
            // before the sessions are logged off.
            e.Cancel = MenuForm.CloseAllSessions(SaveOnExit) == false;
        }

        private void ShellMenuForm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                Shell shell = shellControlHost.Child as Shell;

                // Both shortcuts act only while a session is current; any exception from them is
                // swallowed so a key press never surfaces an error.
                if (e.KeyData == Keys.F1)
                {
                    if (BaseApp.SessionMgr.SessionCache.CurrentSession != null)
                    {
                        shell.ShowHelp();
                    }
                }
                else if (e.KeyData == (Keys.Control | Keys.Shift | Keys.D))
                {
                    if (BaseApp.SessionMgr.SessionCache.CurrentSession != null)
                    {
                        shell.AppBarButtonClicked("developer");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
