using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.Contracts;
using Ice.Proxy;

namespace AppServer.Tests
{
	/// <summary>
	/// Client proxy of the stand-in's generic service, written as the client library's proxies are.
	/// </summary>
	public class CallStoreImpl : ProxyBase<CallStoreSvcContract>
	{
		public CallStoreImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		public void Put(string key, string value)
		{
			this.Call("Put", service => service.Put(key, value));
		}

		public string Get(string key)
		{
			return this.Call("Get", service => service.Get(key));
		}
	}
}
