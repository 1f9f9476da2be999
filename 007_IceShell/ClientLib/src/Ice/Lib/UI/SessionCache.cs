using System;

using Ice.BO;
using Ice.Core;
using Ice.Lib.Framework;

namespace Ice.Lib.UI
{
	/// <summary>
	/// The sessions a menu works with: the initial session (the one the user logged on with) and
	/// the current one (the company/site the user works in now). Sessions for other companies are
	/// asked of the owner through the function given.
	/// </summary>
	public class SessionCache
	{
		private readonly Func<string, string, string, bool, Session> getCachedSession;
		private Session currentSession;
		private Session initialSession;

		public SessionCache(Func<string, string, string, bool, Session> getCachedSession)
		{
			this.getCachedSession = getCachedSession;
			this.MenuCache = new MenuCache();
		}

		public event EventHandler<SessionChangedEventArgs> CurrentSessionChanged;

		public event EventHandler<SessionChangedEventArgs> InitialSessionChanged;

		/// <summary>
		/// The session the user works in. The first session set is also the initial session.
		/// </summary>
		public Session CurrentSession
		{
			get
			{
				return this.currentSession;
			}

			set
			{
				if (ReferenceEquals(this.currentSession, value))
				{
					return;
				}

				// Stored first: the handlers of the initial session read the current one.
				var old = this.currentSession;
				this.currentSession = value;
				if (this.initialSession == null && value != null)
				{
					this.InitialSession = value;
				}

				this.CurrentSessionChanged?.Invoke(this, new SessionChangedEventArgs(old, value));
			}
		}

		/// <summary>
		/// The session the user logged on with.
		/// </summary>
		public Session InitialSession
		{
			get
			{
				return this.initialSession;
			}

			set
			{
				if (ReferenceEquals(this.initialSession, value))
				{
					return;
				}

				var old = this.initialSession;
				this.initialSession = value;
				this.InitialSessionChanged?.Invoke(this, new SessionChangedEventArgs(old, value));
			}
		}

		/// <summary>
		/// The menus read for the sessions, per server, company, licence and language.
		/// </summary>
		public MenuCache MenuCache { get; }

		/// <summary>
		/// The menu rows of the current session.
		/// </summary>
		public MenuDataSet CurrentSessionMenus
		{
			get { return this.currentSession == null ? null : this.MenuCache.GetMenu(this.currentSession); }
		}

		/// <summary>
		/// A session on appServer in company/site, reusing an open one where the owner allows.
		/// </summary>
		public Session GetCachedSession(string appServer, string companyID, string plantID)
		{
			return this.getCachedSession(appServer, companyID, plantID, true);
		}
	}
}
