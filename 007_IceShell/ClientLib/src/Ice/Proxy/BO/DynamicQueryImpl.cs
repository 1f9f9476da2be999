/*
 * Wraps the query service contract so that callers make each service call through the base proxy's
 * Call method, by name.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.Contracts;

namespace Ice.Proxy.BO
{
	/// <summary>
	/// Client proxy of the query service.
	/// </summary>
	public class DynamicQueryImpl : ProxyBase<DynamicQuerySvcContract>
	{
		public DynamicQueryImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		public DataSet GetList(string whereClause, int pageSize, int absolutePage, out bool morePages)
		{
			// An out parameter cannot be set from inside a lambda, so the value goes through a
			// local and is copied to morePages after the call returns.
			bool more = false;
			var ds = this.Call("GetList", service => service.GetList(whereClause, pageSize, absolutePage, out more));
			morePages = more;
			return ds;
		}

		public DataSet GetByID(string queryID)
		{
			return this.Call("GetByID", service => service.GetByID(queryID));
		}
	}
}
