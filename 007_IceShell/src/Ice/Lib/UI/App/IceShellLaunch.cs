/*
 * Opens the shell's menu window for the user and picks the initial license type from the base
 * launcher's menu flags. ShowMenuDialog installs a fresh SessionManager, builds the form through
 * CreateMenuUI, caches the passed session and then runs the returned message loop. It always shuts
 * the WinForms manager down afterwards. InitializeShowDialog installs the manager for the
 * ShowMenuForm path. After the loop ends, a version mismatch recorded by LogonDialog is rethrown
 * to the caller.
 */
using System;
using System.Threading;
using System.Windows;
using Ice.Common;
using Ice.Core;
using Ice.Lib.Framework.WebHosting;
using Ice.Lib.UI.App;
using IceShell;
using IceShell.Apps;

namespace Ice.Lib.UI.App
{
	public class IceShellLaunch : LaunchBase
	{
		public IceShellLaunch() : base()
		{
		}

		public override void ShowMenuDialog(object sender)
		{
			// A null sender or a sender that is not a Session fails here, before any state
			// changes.
			Session session = (sender as Session);
			if (session == null)
			{
				throw new InvalidOperationException("ShowMenuDialog called with invalid Session");
			}
			try
			{
				// CreateMenuUI writes StartMenuID and MenuPositioner onto this manager, so it must
				// exist first.
				BaseApp.SessionMgr = new SessionManager()
				{
					LaunchedWithSession = true,
					MenuLauncher = this
				};
				// The form is built before the session is cached; the blocking loop only starts
				// when runDialog is invoked.
				Action runDialog = CreateMenuUI();
				BaseApp.SessionMgr.SessionCache.CurrentSession = session;

				// run the dialog
				runDialog();

				// check for a version mismatch exception
				if (LogonDialog.VersionMismatchException != null)
				{
					throw LogonDialog.VersionMismatchException;
				}
			}
			catch (UnauthorizedAccessException)
			{
				// user is not allowed to use the menu
			}
			catch (VersionMismatchException)
			{
				// expected error, re-throw to let the caller handle it
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure is shown to the user and swallowed; the finally block still
				// runs.
				ExceptionBox.Show(ex);
			}
			finally
			{
				WinFormsManager.Shutdown();
			}
		}

		protected override bool InitializeShowDialog()
		{
			BaseApp.SessionMgr = new SessionManager();
			BaseApp.SessionMgr.MenuLauncher = this;
			return true;
		}

		protected override void ShowMenuForm()
		{
			Action runDialog = CreateMenuUI();
			runDialog();
			// check for a version mismatch exception
			if (LogonDialog.VersionMismatchException != null)
			{
				throw LogonDialog.VersionMismatchException;
			}
		}

		internal Session.LicenseType InitialLicenseType
		{
			get
			{
				return this.initialLicenseType;
			}
		}

		private Action CreateMenuUI()
		{
			// A non-MES menu is refused when DataCollectionUser is anything but "false" in any
			// case, e.g. "true" or "1". ShowMenuDialog swallows this exception.
			if (!base.MESMenu && AppSettingsHandler.GetValue("DataCollectionUser", "false").ToLower() != "false")
			{
				LormevexMessageBox.ShowLocale("UserNotAllowed", Array.Empty<object>());
				throw new UnauthorizedAccessException();
			}
			// Flags are checked in order, so TE wins over CRM and MES; only TE also sets a start
			// menu.
			if (base.TEMenu)
			{
				BaseApp.SessionMgr.StartMenuID = "TIMEEXP";
				this.initialLicenseType = Session.LicenseType.TimeAndExpense;
			}
			else if (base.CrmMenu)
			{
				this.initialLicenseType = Session.LicenseType.CRM;
			}
			else if (base.MESMenu)
			{
				this.initialLicenseType = Session.LicenseType.MES;
			}
			else
			{
				this.initialLicenseType = Session.LicenseType.Normal;
			}

			WpfResourceLoader.EnsureResourcesLoaded();

			// The main window is a WinForms form, so WPF must not end the application when its own
			// windows close.
			Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
			ShellMenuForm form = new ShellMenuForm();
			suspend.MainForm = form;
			WinFormsManager.MainForm = form;
			BaseApp.SessionMgr.MenuPositioner = MenuPositioner.Create(form);
			System.Windows.Forms.ApplicationContext context = new System.Windows.Forms.ApplicationContext(form);

			// initialize the engine for web tab pages
			ThreadPool.QueueUserWorkItem(delegate (object state)
			{
				// Runs on a pool thread so the menu does not wait for the web engine.
				EngineMethods.InitializeEngine(true);
			});

			// return Action to start application loop
			return delegate ()
			{
				// Deferred so the caller can act between building the form and entering the
				// blocking loop.
				ApplicationWatcher.Current.StartApplication(context);
			};
		}

		public void setInitialSession(Session initialSession)
		{
			Startup.PreStart(initialSession, true);
		}

		protected override bool RemoteRunShortcut(ShortcutInformation shortcutInfo)
		{
			// Opens the shortcut through the shell app's home page host and always reports
			// success.
			WinFormsManager.LaunchWinFormHostApp(BaseApp.SessionMgr.ShellApp.HomePage, null, true, null, null, shortcutInfo, null, null, null);
			return true;
		}

		private Session.LicenseType initialLicenseType;
	}
}
