using System.Data;
using System.Diagnostics;

using Ice.Core;

namespace Ice.Lib.UI
{
	/// <summary>
	/// The education courses: on the course server the sysconfig names (courseServer in the
	/// EpiloggingPreferences section).
	/// </summary>
	public static class EducationHelper
	{
		public static bool CanAccessEducationCourses(Session session)
		{
			return CourseServer.Length > 0;
		}

		/// <summary>
		/// Opens the course server for the session's user and company.
		/// </summary>
		public static void Launch(Session session, DataTable menu)
		{
			if (!CanAccessEducationCourses(session))
			{
				LormevexMessageBox.Show("No course server is set in the client's configuration.");
				return;
			}

			Process.Start(CourseServer.TrimEnd('/') + "/?user=" + System.Uri.EscapeDataString(session.UserID) + "&company=" + System.Uri.EscapeDataString(session.CompanyID ?? string.Empty));
		}

		private static string CourseServer
		{
			get { return AppSettingsHandler.GetValue(AppSettingsSections.EpiloggingPreferences, "courseServer", string.Empty); }
		}
	}
}
