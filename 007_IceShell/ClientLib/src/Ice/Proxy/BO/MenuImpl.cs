/*
 * Fetches one page of menu rows through the base class's Call and passes the filter, page size and
 * page number to the service unchanged.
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
	/// Client proxy of the menu service.
	/// </summary>
	public class MenuImpl : ProxyBase<MenuSvcContract>
	{
		public MenuImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public MenuDataSet GetRows(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			// The more-pages flag goes through a local because a lambda may not capture an out
			// parameter.
			bool more = false;
			var ds = this.Call("GetRows", service => service.GetRows(whereClause, pageSize, absolutePage, out more));
			morePages = more;
			return ds;
		}
	}
}
