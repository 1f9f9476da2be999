using System;
using System.IO;
using System.Linq;

using Ice.Core;
using Ice.Lib.Broadcast;
using Ice.Lib.UI;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// How the forms open at the end of a session are kept for the next start.
	/// </summary>
	public enum StartupActiveFormsSaveType
	{
		None,
		Manual,
		Auto,
	}

	/// <summary>
	/// Keeps the program forms open in a session so the startup manager opens them again: a file
	/// per user, server and company with one menu ID a line.
	/// </summary>
	public static class StartupActiveFormsManager
	{
		/// <summary>
		/// How forms are kept (sysconfig StartupActiveFormsSaveType; manual when unset).
		/// </summary>
		public static StartupActiveFormsSaveType SaveType
		{
			get
			{
				StartupActiveFormsSaveType type;
				return Enum.TryParse(AppSettingsHandler.GetValue("StartupActiveFormsSaveType", "Manual"), true, out type) ? type : StartupActiveFormsSaveType.Manual;
			}
		}

		/// <summary>
		/// Keeps the forms open in the current session.
		/// </summary>
		public static void SaveActiveForms(SessionCache sessionCache, bool overwrite)
		{
			var session = sessionCache.CurrentSession;
			if (session == null)
			{
				return;
			}

			var path = FilePath(session);
			var menuIDs = BroadcastClient.FormStacker.GetCachedForms(session).OfType<System.Windows.Forms.Form>()
				.Select(f => f.Tag as string).Where(id => !string.IsNullOrEmpty(id)).ToArray();
			if (!overwrite && File.Exists(path))
			{
				menuIDs = File.ReadAllLines(path).Concat(menuIDs).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
			}

			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, menuIDs);
		}

		/// <summary>
		/// Keeps the open forms when they are kept automatically.
		/// </summary>
		public static void AutoSaveActiveForms(SessionCache sessionCache, bool overwrite)
		{
			if (SaveType == StartupActiveFormsSaveType.Auto)
			{
				SaveActiveForms(sessionCache, overwrite);
			}
		}

		/// <summary>
		/// Forgets the forms kept for the session's user and company.
		/// </summary>
		public static void PurgeActiveForms(Session session)
		{
			var path = FilePath(session);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		internal static string[] GetSavedForms(Session session)
		{
			var path = FilePath(session);
			return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
		}

		private static string FilePath(Session session)
		{
			string name = string.Join("_", session.UserID, new Uri(session.AppServer).Host, session.CompanyID).Replace(Path.DirectorySeparatorChar, '_');
			return Path.Combine(FileExtensionMapProvider.Current.GetPath(session, "ActiveForms", true, false), name + ".txt");
		}
	}
}
