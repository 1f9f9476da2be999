using System;
using System.Diagnostics;

using Ice.Core;

namespace Ice.Lib
{
	/// <summary>
	/// The help and support pages, at the addresses the sysconfig gives (HelpServer,
	/// CustomerCenterUrl, OnlineSupportUrl, LearningCenterUrl; featureSummaryHomePage in the menu
	/// section).
	/// </summary>
	public static class Help
	{
		public static string LinkHomeUrl { get; private set; } = string.Empty;

		public static string CustomerCenterUrl { get; private set; } = string.Empty;

		public static string OnlineSupportUrl { get; private set; } = string.Empty;

		public static string LearningCenterUrl { get; private set; } = string.Empty;

		public static void SetUpDefaults(Session session)
		{
			LinkHomeUrl = AppSettingsHandler.GetValue("HelpServer", string.Empty);
			CustomerCenterUrl = AppSettingsHandler.GetValue("CustomerCenterUrl", string.Empty);
			OnlineSupportUrl = AppSettingsHandler.GetValue("OnlineSupportUrl", string.Empty);
		}

		public static void SetUpLinks(Session session)
		{
			SetUpDefaults(session);
			LearningCenterUrl = AppSettingsHandler.GetValue("LearningCenterUrl", string.Empty);
		}

		/// <summary>
		/// Opens the help page of a program (or the help home page when none is named).
		/// </summary>
		public static void ShowHelp(Session session, string programName, string formName, string helpTopic)
		{
			SetUpDefaults(session);
			string url = LinkHomeUrl;
			if (!string.IsNullOrEmpty(helpTopic))
			{
				url = url.TrimEnd('/') + "/" + Uri.EscapeDataString(helpTopic);
			}

			Open(url);
		}

		/// <summary>
		/// Opens the summary of the features of the release.
		/// </summary>
		public static void ShowFeatureSummary(Session session)
		{
			Open(AppSettingsHandler.GetValue(AppSettingsSections.MENU, "featureSummaryHomePage", string.Empty));
		}

		private static void Open(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				LormevexMessageBox.Show("No help address is set in the client's configuration.");
				return;
			}

			Process.Start(url);
		}
	}
}
