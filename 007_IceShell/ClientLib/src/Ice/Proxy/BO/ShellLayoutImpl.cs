/*
 * Wraps the shell layout operations: reading, publishing, importing, exporting and resetting
 * layouts, and reading or saving a user's home page and options. Almost every method forwards its
 * arguments to the service through the base class's Call and returns what the service returns.
 * ImportShellLayout does more: it unpacks the first returned layout row into three DataSets the
 * caller passes in. GetHomePageForUser carries a ref string both ways.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.BO;
using Ice.Contracts;

namespace Ice.Proxy.BO
{
	/// <summary>
	/// Client proxy of the shell layout service.
	/// </summary>
	public class ShellLayoutImpl : ProxyBase<ShellLayoutSvcContract>
	{
		public ShellLayoutImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public ShellLayoutDataSet GetDefaultLayout(string homePageType, string homePageSubType)
		{
			return this.Call("GetDefaultLayout", service => service.GetDefaultLayout(homePageType, homePageSubType));
		}

		public bool IsLayoutPublished(string layoutID, string homePageType, string homePageSubType)
		{
			// The service's answer is returned as is; nothing here caches it.
			return this.Call("IsLayoutPublished", service => service.IsLayoutPublished(layoutID, homePageType, homePageSubType));
		}

		public void PublishLayout(string personalLayoutID, string publishLayoutID, string securityCode, string homePageType, string homePageSubType)
		{
			this.Call("PublishLayout", service => service.PublishLayout(personalLayoutID, publishLayoutID, securityCode, homePageType, homePageSubType));
		}

		public void UnpublishLayout(string layoutID, string homePageType, string homePageSubType)
		{
			this.Call("UnpublishLayout", service => service.UnpublishLayout(layoutID, homePageType, homePageSubType));
		}

		public ShellLayoutDataSet SelectPublishedLayoutForUser(string layoutID, string homePageType, string homePageSubType, bool replaceFavorites)
		{
			return this.Call("SelectPublishedLayoutForUser", service => service.SelectPublishedLayoutForUser(layoutID, homePageType, homePageSubType, replaceFavorites));
		}

		public ShellLayoutListDataSet GetPublishedShellLayouts(string homePageType, string homePageSubType, bool onlyAccessible)
		{
			return this.Call("GetPublishedShellLayouts", service => service.GetPublishedShellLayouts(homePageType, homePageSubType, onlyAccessible));
		}

		public void SaveShellLayoutAsPersonal(string homePageType, string homePageSubType, string personalLayoutID)
		{
			this.Call("SaveShellLayoutAsPersonal", service => service.SaveShellLayoutAsPersonal(homePageType, homePageSubType, personalLayoutID));
		}

		public bool IsCurrentPersonalLayoutReadonly(string homePageType, string homePageSubType, string personalLayoutID)
		{
			return this.Call("IsCurrentPersonalLayoutReadonly", service => service.IsCurrentPersonalLayoutReadonly(homePageType, homePageSubType, personalLayoutID));
		}

		/// <summary>
		/// Imports a layout exported before as the user's personal layout and fills the three
		/// DataSets with the home page, user options and favourites it held.
		/// </summary>
		public void ImportShellLayout(string data, string homePageType, string homePageSubType, string personalLayoutID, bool replaceFavorites, HomePageDataSet homePage, UserOptionsDataSet userOptions, FavoriteDataSet favorites)
		{
			// The exported text goes to the service unchanged; the reply is a ShellLayoutDataSet
			// whose first row carries the parts as strings.
			var layout = this.Call("ImportShellLayout", service => service.ImportShellLayout(data, homePageType, homePageSubType, personalLayoutID, replaceFavorites));
			// With no reply or no rows the three target DataSets are left exactly as the caller
			// passed them.
			if (layout == null || layout.ShellLayout.Count == 0)
			{
				return;
			}

			// Only the first layout row is read; any further rows are ignored.
			var row = layout.ShellLayout[0];
			// Each column holds XML for one target DataSet; a null target or an empty string skips
			// just that part, so the other two still load.
			ReadInto(homePage, row.ShellHomePage);
			ReadInto(userOptions, row.ShellUserOptions);
			ReadInto(favorites, row.FavoriteItems);
		}

		public string ExportShellLayout(string homePageType, string homePageSubType, string personalLayoutID)
		{
			return this.Call("ExportShellLayout", service => service.ExportShellLayout(homePageType, homePageSubType, personalLayoutID));
		}

		public ShellLayoutDataSet ResetToDefaultLayout(string homePageType, string homePageSubType, string personalLayoutID)
		{
			return this.Call("ResetToDefaultLayout", service => service.ResetToDefaultLayout(homePageType, homePageSubType, personalLayoutID));
		}

		public byte[] GetCurrentCompanySiteLogo()
		{
			// The logo comes back as raw bytes with no decoding here.
			return this.Call("GetCurrentCompanySiteLogo", service => service.GetCurrentCompanySiteLogo());
		}

		public void UpdateSecurityCodeForPublishedLayout(string layoutID, string securityCode, string homePageType, string homePageSubType)
		{
			this.Call("UpdateSecurityCodeForPublishedLayout", service => service.UpdateSecurityCodeForPublishedLayout(layoutID, securityCode, homePageType, homePageSubType));
		}

		public void SetAsSystemDefaultLayout(string layoutID, string homePageType, string homePageSubType)
		{
			this.Call("SetAsSystemDefaultLayout", service => service.SetAsSystemDefaultLayout(layoutID, homePageType, homePageSubType));
		}

		public HomePageDataSet GetHomePageForUser(string homePageType, string homePageSubType, string personalLayoutID, ref string noAccessWarning)
		{
			// A ref parameter cannot be captured by a lambda, so the incoming warning is copied
			// into a local, sent to the service, and whatever the service writes there is copied
			// back to noAccessWarning.
			string warning = noAccessWarning;
			var ds = this.Call("GetHomePageForUser", service => service.GetHomePageForUser(homePageType, homePageSubType, personalLayoutID, ref warning));
			noAccessWarning = warning;
			return ds;
		}

		public void UpdateHomePageForUser(string homePageType, string homePageSubType, string personalLayoutID, HomePageDataSet ds)
		{
			this.Call("UpdateHomePageForUser", service => service.UpdateHomePageForUser(homePageType, homePageSubType, personalLayoutID, ds));
		}

		public UserOptionsDataSet GetUserOptionsForUser(string homePageType, string homePageSubType, string personalLayoutID)
		{
			return this.Call("GetUserOptionsForUser", service => service.GetUserOptionsForUser(homePageType, homePageSubType, personalLayoutID));
		}

		public void UpdateUserOptionsForUser(string homePageType, string homePageSubType, string personalLayoutID, UserOptionsDataSet ds)
		{
			this.Call("UpdateUserOptionsForUser", service => service.UpdateUserOptionsForUser(homePageType, homePageSubType, personalLayoutID, ds));
		}

		private static void ReadInto(DataSet target, string xml)
		{
			// Skipping null or empty input avoids handing ReadXml a reader with no document in it.
			if (target != null && !string.IsNullOrEmpty(xml))
			{
				// ReadXml loads into target without clearing it first, so rows already in target
				// stay alongside the ones read.
				target.ReadXml(new System.IO.StringReader(xml));
			}
		}
	}
}
