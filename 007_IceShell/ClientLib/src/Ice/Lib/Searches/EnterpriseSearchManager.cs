using Ice.Core;

namespace Ice.Lib.Searches
{
	/// <summary>
	/// Whether a session may use the enterprise search: only when the server licensed the module.
	/// </summary>
	public class EnterpriseSearchManager
	{
		private EnterpriseSearchManager(bool canSearch)
		{
			this.CanSearch = canSearch;
		}

		public bool CanSearch { get; }

		public static EnterpriseSearchManager ForSession(Session session)
		{
			return new EnterpriseSearchManager(session != null && session.ModuleLicensed(Ice.License.LicensableModules.EnterpriseSearchPremium));
		}
	}
}
