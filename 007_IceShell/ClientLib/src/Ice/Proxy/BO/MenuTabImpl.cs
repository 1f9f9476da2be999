/*
 * Reads pages of menu tab rows and saves edited rows, each through the base class's Call, with the
 * saved result merged back into the caller's DataSet.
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
	/// Client proxy of the menu tab service.
	/// </summary>
	public class MenuTabImpl : ProxyBase<MenuTabSvcContract>
	{
		public MenuTabImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public MenuTabDataSet GetRows(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			bool more = false;
			var ds = this.Call("GetRows", service => service.GetRows(whereClause, pageSize, absolutePage, out more));
			morePages = more;
			return ds;
		}

		public void Update(MenuTabDataSet ds)
		{
			// Refill puts the saved rows back into ds: with keys A and B sent and B and C
			// returned, A goes, B is updated in place and C is added.
			Refill(ds, this.Call("Update", service => service.Update(ds)));
		}
	}
}
