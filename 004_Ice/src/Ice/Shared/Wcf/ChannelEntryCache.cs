using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Ice.Shared.Wcf
{
	/// <summary>
	/// Keeps one channel entry per contract, endpoint, binding and credentials, so proxies for
	/// the same service share one channel factory (and its shared channel).
	/// </summary>
	public static class ChannelEntryCache
	{
		private static readonly ConcurrentDictionary<string, ChannelEntry> entries = new ConcurrentDictionary<string, ChannelEntry>();
		private static readonly BindingIds bindingIds = new BindingIds();

		public static ChannelEntry<TContract> GetChannelEntry<TContract>(Binding binding, EndpointAddress address, ClientCredentials credentials)
			where TContract : class
		{
			var key = GetKey(typeof(TContract), binding, address, credentials);
			return (ChannelEntry<TContract>)entries.GetOrAdd(key, k => new ChannelEntry<TContract>(binding, address, credentials));
		}

		private static string GetKey(Type contractType, Binding binding, EndpointAddress address, ClientCredentials credentials)
		{
			string user = null, password = null, windowsUser = null;
			if (credentials != null)
			{
				user = credentials.UserName.UserName;
				password = credentials.UserName.Password;
				var windows = credentials.Windows.ClientCredential;
				windowsUser = windows == null ? null : windows.Domain + "\\" + windows.UserName;
			}

			return string.Join("|",
				contractType.AssemblyQualifiedName,
				address.Uri.AbsoluteUri,
				address.Identity == null ? string.Empty : address.Identity.ToString(),
				bindingIds.GetId(binding),
				user, password, windowsUser,
				credentials == null ? string.Empty : credentials.ServiceCertificate.Authentication.CertificateValidationMode.ToString());
		}

		/// <summary>
		/// A number per binding object that lives as long as the binding, so equal settings
		/// given by two binding objects give two entries.
		/// </summary>
		private sealed class BindingIds
		{
			private readonly System.Runtime.CompilerServices.ConditionalWeakTable<Binding, object> ids = new System.Runtime.CompilerServices.ConditionalWeakTable<Binding, object>();
			private long next;

			public string GetId(Binding binding)
			{
				return this.ids.GetValue(binding, b => System.Threading.Interlocked.Increment(ref this.next)).ToString();
			}
		}
	}
}
