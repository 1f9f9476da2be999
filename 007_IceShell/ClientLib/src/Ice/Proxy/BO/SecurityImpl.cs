/*
 * Fetches one page of the security list through the base class's Call and hands back the resulting
 * DataSet together with the more-pages flag.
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
	/// Client proxy of the security service.
	/// </summary>
	public class SecurityImpl : ProxyBase<SecuritySvcContract>
	{
		public SecurityImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public SecurityListDataSet GetListEx(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			// The flag is written to a local inside the lambda and copied to morePages afterwards,
			// since an out parameter cannot be captured.
			bool more = false;
			var ds = this.Call("GetListEx", service => service.GetListEx(whereClause, pageSize, absolutePage, out more));
			morePages = more;
			return ds;
		}
	}
}
