using System;
using System.Collections.Generic;
using System.Linq;

using Ice.Core;
using Ice.Lib.Broadcast;
using Ice.Lib.Framework;

namespace Ice.Lib.UI
{
	/// <summary>
	/// The menu window's title, history and closing.
	/// </summary>
	public static class MenuForm
	{
		/// <summary>
		/// The title: the custom title, or the product name; "(Mobile)" added for a mobile connection.
		/// </summary>
		public static string GetMenuUITitle(string productName, string customTitle, bool mobileConnect)
		{
			string title = string.IsNullOrWhiteSpace(customTitle) ? productName : customTitle;
			return mobileConnect ? title + " (Mobile)" : title;
		}

		/// <summary>
		/// The title set in the sysconfig (MenuTitle); empty when none.
		/// </summary>
		public static string GetCustomTitle()
		{
			return AppSettingsHandler.GetValue("MenuTitle", string.Empty);
		}

		/// <summary>
		/// Keeps the menu IDs of the user's history on the server, in chunks, as the history string
		/// the shell reads back: each ID after a "\n".
		/// </summary>
		public static void SaveHistory(IEnumerable<string> menuIDs, Session session, string userID)
		{
			FormFunctions.SetChunkedStringByIDWithCompany(session, string.Empty, session.ProductCode, "MainMenuHistory", userID, string.Empty, string.Empty, string.Concat(menuIDs.Select(id => "\n" + id)));
		}

		/// <summary>
		/// Asks each open session whether it may close; when all may, runs beforeLogOff (what is saved
		/// on exit) and logs them off; false when one may not.
		/// </summary>
		public static bool CloseAllSessions(Action beforeLogOff)
		{
			foreach (var session in SessionCollection.Current.ToList())
			{
				if (session.OnSessionClosing())
				{
					return false;
				}
			}

			beforeLogOff();
			foreach (var session in SessionCollection.Current.ToList())
			{
				Framework.Common.CloseAllForms(session, false);
				session.Dispose();
				SessionCollection.Current.Remove(session);
			}

			return true;
		}
	}
}
