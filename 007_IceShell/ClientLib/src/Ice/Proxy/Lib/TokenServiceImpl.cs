/*
 * Asks the token service for an access token for a client id, secret and scope, and returns the
 * DataSet the service sends back.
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
	/// Client proxy of the token service.
	/// </summary>
	public class TokenServiceImpl : ProxyBase<TokenServiceSvcContract>
	{
		public TokenServiceImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public TokenServiceDataSet GetAccessToken(Guid clientID, string clientSecret, string scope)
		{
			// The secret is passed to the service as given and not kept by this object.
			return this.Call("GetAccessToken", service => service.GetAccessToken(clientID, clientSecret, scope));
		}
	}
}
