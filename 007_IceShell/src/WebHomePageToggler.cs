/*
 * Supplies shared home page keys and the current web home page instance, and flags a session as
 * being in the web home page.
 */
using Ice.Core;

namespace IceShell
{
	public class WebHomePageToggler
	{
		public static string HomePageUrlKey
		{
			get
			{
				return "HomePageUrl";
			}
		}

		public static string WebHomePageKey
		{
			get
			{
				return "homekinetic";
			}
		}

		public static BaseApp HomePageWebInstance
		{
			get;
			set;
		}

		public static void SetWebHomePageFeatureFlag(Session currentSession)
		{
			currentSession["InKineticHomepage"] = true;
		}
	}
}
