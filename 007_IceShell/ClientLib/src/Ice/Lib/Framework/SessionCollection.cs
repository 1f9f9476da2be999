using System;
using System.Collections.ObjectModel;
using System.Linq;

using Ice.Core;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The sessions open in this process.
	/// </summary>
	public class SessionCollection : Collection<Session>
	{
		private static readonly SessionCollection current = new SessionCollection();

		public static SessionCollection Current
		{
			get { return current; }
		}

		/// <summary>
		/// An open session on appServerUrl, or null.
		/// </summary>
		public Session GetSessionForAppServer(string appServerUrl)
		{
			return this.FirstOrDefault(s => string.Equals(s.AppServer.TrimEnd('/'), (appServerUrl ?? string.Empty).TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The licence kind a further session asks for: that of the first open session, or the
		/// default one when none is open.
		/// </summary>
		public Session.LicenseType DetermineLicenseTypeToUse()
		{
			return this.Count == 0 ? Session.LicenseType.Default : this[0].License;
		}
	}
}
