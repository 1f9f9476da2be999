using System;
using System.Data;
using System.Windows.Forms;

namespace Ice.Lib.UI.App
{
	/// <summary>
	/// The start of a client menu. The launcher creates the menu's launch class by name and calls
	/// ShowDialog: the class prepares (InitializeShowDialog) and then runs its menu form
	/// (ShowMenuForm). A caller that already holds a session calls ShowMenuDialog with it.
	/// </summary>
	public abstract class LaunchBase
	{
		/// <summary>
		/// Decides whether an error stops the menu with a message (on) or is passed over quietly.
		/// </summary>
		protected readonly MenuSuspender suspend = new MenuSuspender();

		protected LaunchBase()
		{
		}

		/// <summary>
		/// True when the command line asks for the Time and Expense menu (/TE).
		/// </summary>
		public bool TEMenu
		{
			get { return CommandArguments.Current.FindArgument("TE") != null; }
		}

		/// <summary>
		/// True when the command line asks for the CRM menu (/CRM).
		/// </summary>
		public bool CrmMenu
		{
			get { return CommandArguments.Current.FindArgument("CRM") != null; }
		}

		/// <summary>
		/// True when the command line asks for the MES menu.
		/// </summary>
		public bool MESMenu
		{
			get { return CommandArguments.Current.LaunchType == LaunchType.MESMenu; }
		}

		/// <summary>
		/// True while the menu is being built again (after a user change) rather than for the first time.
		/// </summary>
		public bool RestartingMenu { get; set; }

		/// <summary>
		/// The external companies read from the server on the first load, kept for restarts.
		/// </summary>
		public DataSet ExternalCompanies { get; set; }

		/// <summary>
		/// True when the command line asks for performance tracing (/PERF).
		/// </summary>
		public bool PerformanceMode
		{
			get { return CommandArguments.Current.FindArgument("PERF") != null; }
		}

		/// <summary>
		/// Runs the menu: prepares it and, when that succeeds, shows the menu form until it closes.
		/// </summary>
		public void ShowDialog()
		{
			if (this.InitializeShowDialog())
			{
				this.ShowMenuForm();
			}
		}

		/// <summary>
		/// Runs the menu in the session sender, without a logon.
		/// </summary>
		public virtual void ShowMenuDialog(object sender)
		{
			throw new NotSupportedException(this.GetType().Name + " cannot run with a session.");
		}

		/// <summary>
		/// Errors from here on are passed over without a message.
		/// </summary>
		public void DontSuspend()
		{
			this.suspend.Enabled = false;
		}

		protected abstract bool InitializeShowDialog();

		protected abstract void ShowMenuForm();

		/// <summary>
		/// Runs a shortcut another client process forwarded to this menu; true when it was run.
		/// </summary>
		protected virtual bool RemoteRunShortcut(ShortcutInformation shortcutInfo)
		{
			return false;
		}
	}

	/// <summary>
	/// Whether an error in the menu stops it with a message shown over MainForm.
	/// </summary>
	public class MenuSuspender
	{
		public bool Enabled { get; set; } = true;

		public Form MainForm { get; set; }
	}
}
