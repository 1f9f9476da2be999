/*
 * Reads a list from any business object the server exposes, named by serviceNamespace, and returns
 * the plain DataSet it sends back.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.BO;
using Ice.Contracts;

namespace Ice.Proxy.Lib
{
	/// <summary>
	/// Client proxy of the generic business object reader.
	/// </summary>
	public class BOReaderImpl : ProxyBase<BOReaderSvcContract>
	{
		public BOReaderImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public DataSet GetList(string serviceNamespace, string whereClause, string columnList)
		{
			// columnList is a comma-separated list; Lookups builds it as the id column, a comma
			// and the description column.
			return this.Call("GetList", service => service.GetList(serviceNamespace, whereClause, columnList));
		}
	}
}
