using System;
using System.Diagnostics;
using System.Windows.Forms;

using Ice.Core;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// Logging on to the application server.
	/// </summary>
	public static class LogOn
	{
		/// <summary>
		/// Logs the user on to appServerUri with the licence kind asked; the server refuses an
		/// unknown user, a wrong password and a licence the user does not hold.
		/// </summary>
		public static Session CreateSession(string userID, string password, string appServerUri, Session.LicenseType licenseType, SessionTokenType sessionTokenType, IWin32Window owner)
		{
			if (sessionTokenType != SessionTokenType.None)
			{
				throw new NotSupportedException("Logging on with a " + sessionTokenType + " token is not available; log on with a user name and password.");
			}

			return new Session(userID, password, appServerUri, licenseType);
		}

		/// <summary>
		/// The question put to the user when conversions are pending on the server.
		/// </summary>
		public static string GetRunConversionWorkbenchMessage(bool isMultitenant)
		{
			return isMultitenant
				? "Conversions are pending for this tenant. Do you want to log on to run the Conversion Workbench?"
				: "Conversions are pending. Do you want to log on to run the Conversion Workbench?";
		}

		public static void ShowPendingConversionsError()
		{
			LormevexMessageBox.Show("Conversions are pending on the application server. Ask your system administrator to run them.", "Conversions Pending", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Opens the server's login status page in the browser.
		/// </summary>
		public static void RedirectToLoginStatus(string appServerUri)
		{
			if (string.IsNullOrEmpty(appServerUri))
			{
				return;
			}

			try
			{
				Process.Start(appServerUri.TrimEnd('/') + "/LoginStatus");
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.ComponentModel.Win32Exception)
			{
				// no browser to show the page in
			}
		}
	}
}
