/*
 * Looks up the client framework's texts by string ID in a fixed table and falls back to the ID
 * itself when no text exists. Format builds on Get, so an unknown ID is used as its own format
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ice.Lib
{
	/// <summary>
	/// The client framework's texts by string ID (the untranslated ones).
	/// </summary>
	public static class ClientStrings
	{
		/// <summary>
		/// IDs are matched ignoring case, so "invalidlogon" finds the same text as "InvalidLogOn".
		/// </summary>
		private static readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "ProductCaption", "Lormevex" },
			{ "UserNotAllowed", "You are not allowed to use this menu." },
			{ "ThemeMenuNotFound", "The menu item {0} was not found." },
			{ "AlertClosingForms", "All open forms of this session will be closed. Do you want to continue?" },
			{ "WorkstationChanged", "Workstation Changed" },
			{ "SingleSessionRestriction", "Single Session" },
			{ "InvalidLogOn", "The user name or password is not valid." },
			{ "UnableToLogOn", "Unable to log on." },
			{ "ErrorCaption", "Error" },
			{ "Warning", "Warning" },
			{ "AreYouSure", "Are you sure?" },
			{ "SureDeleteTile", "Do you want to delete this tile?" },
			{ "SureDeleteTileGroup", "Do you want to delete this tile group and all its tiles?" },
			{ "FavGroupMissing", "Some favorite folders have no tile on the home page. Do you want to add a Favorites group with their tiles?" },
		};

		/// <summary>
		/// The text of the string ID; the ID itself when there is no text for it.
		/// </summary>
		public static string Get(string id)
		{
			string text;
			// A null ID returns null without a lookup, since the dictionary would throw on a null
			// key.
			return id != null && texts.TryGetValue(id, out text) ? text : id;
		}

		public static string Format(string id, params object[] args)
		{
			var text = Get(id);
			// With no arguments the text is returned unformatted, so its braces stay literal;
			// Format("ThemeMenuNotFound", "M1") gives "The menu item M1 was not found."
			return args == null || args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
		}
	}
}
