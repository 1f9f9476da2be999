using System;

using Ice.Core;

namespace Ice.Lib
{
	/// <summary>
	/// The language the client shows its texts in.
	/// </summary>
	public static class Translation
	{
		private const string InvariantLanguageID = "enu";

		private static string languageID = InvariantLanguageID;

		/// <summary>
		/// Makes languageID the language of the session and of the client.
		/// </summary>
		public static void ChangeLanguage(Session session, string languageID)
		{
			if (string.IsNullOrEmpty(languageID))
			{
				languageID = InvariantLanguageID;
			}

			if (session != null)
			{
				session.LanguageID = languageID;
			}

			Translation.languageID = languageID;
		}

		/// <summary>
		/// True when the client shows its own texts untranslated.
		/// </summary>
		public static bool IsInvariantLanguage()
		{
			return string.Equals(languageID, InvariantLanguageID, StringComparison.OrdinalIgnoreCase);
		}
	}
}
