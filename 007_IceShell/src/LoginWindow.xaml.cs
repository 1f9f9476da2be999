/*
 * Hosts a logon control in a window that either runs as a modal dialog or performs a silent
 * automatic logon. Both constructors set the static LogonDialog.HasSession flag before building
 * the control, subscribe to its LogonEnded event, and pass it the starting data. Show chooses
 * between the two modes. The LogonEnded handler closes the window once the control reports a
 * result, and NewSession exposes the session the control produced.
 */
using IceShell.Apps;
using System;
using System.Windows;


namespace IceShell
{
	/// <summary>
	/// Interaction logic for LoginWindow.xaml
	/// </summary>
	public partial class LoginWindow : Window
	{
		#region Constructors

        private bool _isModal = true;
		public LoginWindow(string appServerUrl, Ice.Core.Session.LicenseType licenseType, string userID, bool disableUserID)
		{
            LogonDialog.HasSession = false;
			this.InitializeComponent();
			logon.LogonEnded += new EventHandler(logon_LogonEnded);
			logon.ShowLoginDialog(appServerUrl, licenseType, userID, disableUserID);
		}
		public LoginWindow(Ice.Core.Session session)
			: this(session, null, false)
		{
		}
		public LoginWindow(Ice.Core.Session session, string userID, bool disableUserID)
		{
            LogonDialog.HasSession = session != null;
			this.InitializeComponent();
			logon.LogonEnded += new EventHandler(logon_LogonEnded);
			logon.ShowLoginDialog(session, userID, disableUserID);
		}

		#endregion

		#region Public Methods

		public bool? Show(bool autoLogon) 
		{
            // In WPF, setting DialogResult on a window not opened through ShowDialog throws
            // InvalidOperationException, so the handler below needs to know which mode was used.
            _isModal = !autoLogon;
			if (autoLogon) return this.AutoLogonUser();
			return this.ShowDialog();
		}

        public void Cleanup()
        {
            logon.HideLoginDialog();
            this.Close();
        }
		
		#endregion

		#region Event Handlers

		private void logon_LogonEnded(object sender, EventArgs e)
		{
			// A null result means logon has not finished yet, so the window stays open.
			if (logon.DialogResult != null)
			{
                if(_isModal)
				    this.DialogResult = logon.DialogResult;
				this.Close();
			}
		}
		
		#endregion

		#region Public Properties

		public Ice.Core.Session NewSession
		{
			get { return logon.NewSession; }
		}

		#endregion

        public bool? AutoLogonUser()
        {
            logon.LogOnUser();
            return logon.DialogResult;
        }
    }
}
