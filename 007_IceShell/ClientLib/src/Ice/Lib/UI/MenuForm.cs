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
		/// Keeps the menu IDs of the user's history on the server, in chunks, as the history string.
		/// </summary>
		public static void SaveHistory(IEnumerable<string> menuIDs, Session session, string userID)
		{
			FormFunctions.SetChunkedStringByIDWithCompany(session, string.Empty, session.ProductCode, "MainMenuHistory", userID, string.Empty, string.Empty, string.Join("~", menuIDs));
		}

		/// <summary>
		/// Asks each open session whether it may close and logs off those that may; false when one may not.
		/// </summary>
		public static bool CloseAllSessions()
		{
			foreach (var session in SessionCollection.Current.ToList())
			{
				if (session.OnSessionClosing())
				{
					return false;
				}
			}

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
