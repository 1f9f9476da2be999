using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.Contracts;

namespace Ice.Proxy.Lib
{
	/// <summary>
	/// Client proxy of the session service. Every call runs through ImplBase: headers, BPM call
	/// context, retries of failed connections and translation of faults into exceptions.
	/// </summary>
	public class SessionModImpl : ProxyBase<SessionModSvcContract>
	{
		public SessionModImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		public Guid Login()
		{
			return this.Call("Login", service => service.Login());
		}

		public void Logout()
		{
			this.Call("Logout", service => service.Logout());
		}

		public SessionModData GetSessionInfo()
		{
			return this.Call("GetSessionInfo", service => service.GetSessionInfo());
		}

		public SessionModData SetCompany(string companyID)
		{
			return this.Call("SetCompany", service => service.SetCompany(companyID));
		}
	}
}
