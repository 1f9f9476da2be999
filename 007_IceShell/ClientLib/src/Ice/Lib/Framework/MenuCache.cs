using System;
using System.Collections.Generic;

using Ice.BO;
using Ice.Core;
using Ice.Proxy.BO;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The menu rows read from the server, kept per server, company, licence kind and language so
	/// each is read once.
	/// </summary>
	public class MenuCache
	{
		private readonly Dictionary<string, MenuDataSet> menus = new Dictionary<string, MenuDataSet>(StringComparer.OrdinalIgnoreCase);

		public MenuCache()
		{
			// The menus a user sees follow the user's rights: they are read again once the rights are.
			Ice.Lib.SecRights.SecRightsHandler.CacheCleared += (sender, e) => this.menus.Clear();
		}

		/// <summary>
		/// The licence kind the menus are read for; a change empties the cache.
		/// </summary>
		public Session.LicenseType LicenseType
		{
			get
			{
				return this.licenseType;
			}

			set
			{
				if (this.licenseType != value)
				{
					this.licenseType = value;
					this.menus.Clear();
				}
			}
		}

		private Session.LicenseType licenseType;

		/// <summary>
		/// Whether menu texts are to be shown translated; a change empties the cache.
		/// </summary>
		public bool TranslateMenus
		{
			get
			{
				return this.translateMenus;
			}

			set
			{
				if (this.translateMenus != value)
				{
					this.translateMenus = value;
					this.menus.Clear();
				}
			}
		}

		private bool translateMenus;

		/// <summary>
		/// The menu rows of the session's company, read from the server the first time.
		/// </summary>
		public MenuDataSet GetMenu(Session session)
		{
			string key = string.Join("|", session.AppServer, session.CompanyID, this.licenseType, this.translateMenus ? session.LanguageID : string.Empty);
			MenuDataSet menu;
			if (!this.menus.TryGetValue(key, out menu))
			{
				using (var impl = WCFServiceSupport.CreateImpl<MenuImpl>(session, MenuImpl.UriPath))
				{
					bool morePages;
					menu = impl.GetRows(string.Empty, 0, 0, out morePages);
				}

				this.menus[key] = menu;
			}

			session.MenuData = menu;
			return menu;
		}
	}
}
