using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

using Brironix.Hosting;
using Brironix.ServiceModel.Headers;

using Ice.Shared.Wcf.Channels;

namespace Brironix.ServiceModel.Channels
{
	/// <summary>
	/// Provides methods for obtaining channel layer implementation instances.
	/// </summary>
	public static class ImplFactory
	{
		/// <summary>
		/// Set the allowMultipleDnsEntriesInSanCertificate switch to allow/disallow UPN and DNS entries in SAN certificates.
		/// </summary>
		static ImplFactory()
		{
			// A static constructor runs before any member of this class is first used, so the
			// switch starts out false (the DNS-entries check is disabled). A later call to
			// AllowMultipleDnsEntriesInSanCertificate replaces that value process-wide.
			AllowMultipleDnsEntriesInSanCertificate(false);

			// The helper calls back into SetUpImpl while it builds proxies. It is wired here, so
			// this class must be touched before the helper creates any proxy, or this setup step
			// will not be in place.
			ImplFactoryHelper.SetUpImpl = SetUpImpl;
		}

		public static void AllowMultipleDnsEntriesInSanCertificate(bool allowed)
		{
			// The switch name describes disabling, so it is set to the inverse of the argument.
			// Passing true stores false; passing false stores true.
			AppContext.SetSwitch("Switch.System.IdentityModel.DisableMultipleDNSEntriesInSANCertificate", !allowed);
		}

		/// <summary>
		/// Creates a channel layer object instance for the specified service contract.
		/// </summary>
		/// <typeparam name="TImpl">The server component.</typeparam>
		/// <param name="implUriPath">The URL of the server component.</param>
		/// <param name="appServerUrl">The WCF URL of the AppServer.</param>
		/// <param name="submitUser">The identity the request is submmited on behalf of.</param>
		/// <param name="bindingName">The name of the custom WCF BINDING used by the client proxy.</param>
		/// <param name="sessionId">The object's session GUID.</param>
		/// <param name="userId">The Windows user used by the service proxy.</param>
		/// <param name="password">The password corresponding to the Windows user used by the service proxy.</param>
		/// <param name="operationTimeout">The service proxy operation timeout in milliseconds.</param>
		/// <param name="validateWcfCertificate">A value inidicating whether to validate the (self signed) server certificate.</param>
		/// <param name="dnsIdentity">A value identifying the DNS on the server certificate.</param>
		/// <param name="licenseTypeId">The identifier for the license type the object will use to process requests.</param>
		/// <param name="useCachedEntry">Specifies whether in-memory caching of the impl is permitted.</param>
		/// <param name="closeTimeout">Time in milliseconds.</param>
		/// <param name="openTimeout">Time in milliseconds.</param>
		/// <param name="getAccessTokenFunc">Function to supply an access token for user authentication.</param>
		/// <returns>An object implementing the service contract.</returns>
		public static TImpl CreateImpl<TImpl>(string implUriPath, string appServerUrl, string submitUser, string bindingName, Guid sessionId, string userId, string password, int operationTimeout, bool validateWcfCertificate, string dnsIdentity, Guid licenseTypeId, bool useCachedEntry = true, int? closeTimeout = null, int? openTimeout = null, Func<bool, string> getAccessTokenFunc = null)
			where TImpl : ImplBase
		{
			// The cast relies on the helper returning an instance of the requested type. Because
			// typeof(TImpl) is passed as the proxy type, a mismatch would surface here as
			// InvalidCastException.
			return (TImpl) CreateImpl(typeof(TImpl), implUriPath, appServerUrl, submitUser, bindingName, sessionId, userId, password, operationTimeout, validateWcfCertificate, dnsIdentity, licenseTypeId, useCachedEntry, closeTimeout, openTimeout, getAccessTokenFunc);
		}

		/// <summary>
		/// Creates a channel layer object instance for the specified service contract.
		/// </summary>
		/// <param name="proxyType">The proxy type.</param>
		/// <param name="implUriPath">The URL of the server component.</param>
		/// <param name="appServerUrl">The WCF URL of the AppServer.</param>
		/// <param name="submitUser">The identity the request is submmited on behalf of.</param>
		/// <param name="bindingName">The name of the custom WCF BINDING used by the client proxy.</param>
		/// <param name="sessionId">The object's session GUID.</param>
		/// <param name="userId">The Windows user used by the service proxy.</param>
		/// <param name="password">The password corresponding to the Windows user used by the service proxy.</param>
		/// <param name="operationTimeout">The service proxy operation timeout in milliseconds.</param>
		/// <param name="validateWcfCertificate">A value inidicating whether to validate the (self signed) server certificate.</param>
		/// <param name="dnsIdentity">A value identifying the DNS on the server certificate.</param>
		/// <param name="licenseTypeId">The identifier for the license type the object will use to process requests.</param>
		/// <param name="useCachedEntry">Specifies whether in-memory caching of the impl is permitted.</param>
		/// <param name="closeTimeout">Time in milliseconds.</param>
		/// <param name="openTimeout">Time in milliseconds.</param>
		/// <param name="getAccessTokenFunc">Function to supply an access token for user authentication.</param>
		/// <returns>An object implementing the service contract.</returns>
		public static ImplBase CreateImpl(Type proxyType, string implUriPath, string appServerUrl, string submitUser, string bindingName, Guid sessionId, string userId, string password, int operationTimeout, bool validateWcfCertificate, string dnsIdentity, Guid licenseTypeId, bool useCachedEntry = true, int? closeTimeout = null, int? openTimeout = null, Func<bool, string> getAccessTokenFunc = null)
		{
			// All argument handling, such as binding, credentials, caching and timeouts, takes
			// place in the helper. This overload only narrows the result to ImplBase.
			return (ImplBase) ImplFactoryHelper.CreateImpl(proxyType, implUriPath, appServerUrl, submitUser, bindingName, sessionId, userId, password, operationTimeout, validateWcfCertificate, dnsIdentity, licenseTypeId, useCachedEntry, closeTimeout, openTimeout, getAccessTokenFunc);
		}
		#region Backward compatibility

		/// <summary>
		/// Creates a channel layer object instance for the specified service contract.
		/// </summary>
		/// <typeparam name="TImpl">The server component.</typeparam>
		/// <param name="implUriPath">The URL of the server component.</param>
		/// <param name="appServerUrl">The WCF URL of the AppServer.</param>
		/// <param name="submitUser">The identity the request is submmited on behalf of.</param>
		/// <param name="bindingName">The name of the custom WCF BINDING used by the client proxy.</param>
		/// <param name="sessionId">The object's session GUID.</param>
		/// <param name="userId">The Windows user used by the service proxy.</param>
		/// <param name="password">The password corresponding to the Windows user used by the service proxy.</param>
		/// <param name="operationTimeout">The service proxy operation timeout in milliseconds.</param>
		/// <param name="validateWcfCertificate">A value inidicating whether to validate the (self signed) server certificate.</param>
		/// <param name="dnsIdentity">A value identifying the DNS on the server certificate.</param>
		/// <param name="licenseTypeId">The identifier for the license type the object will use to process requests.</param>
		/// <param name="useCachedEntry">Specifies whether in-memory caching of the impl is permitted.</param>
		/// <param name="closeTimeout">Time in milliseconds.</param>
		/// <param name="getAccessTokenFunc">Function to supply an access token for user authentication.</param>
		/// <returns>An object implementing the service contract.</returns>
		[Obsolete("Use an overload of CreateImpl() with an openTimeout parameter.")]
		public static TImpl CreateImpl<TImpl>(string implUriPath, string appServerUrl, string submitUser, string bindingName, Guid sessionId, string userId, string password, int operationTimeout, bool validateWcfCertificate, string dnsIdentity, Guid licenseTypeId, bool useCachedEntry, int? closeTimeout, Func<bool, string> getAccessTokenFunc)
			where TImpl : ImplBase
		{
			// Passing default(int?) for openTimeout makes this call behave the same as the current
			// overload with openTimeout omitted.
			return CreateImpl<TImpl>(implUriPath, appServerUrl, submitUser, bindingName, sessionId, userId, password, operationTimeout, validateWcfCertificate, dnsIdentity, licenseTypeId, useCachedEntry, closeTimeout, default(int?), getAccessTokenFunc);
		}
		#endregion

		/// <summary>
		/// Creates a new instance of the channel layer server component. The new instance is equivalent to the original instance but uses the specified URL.
		/// </summary>
		/// <typeparam name="TImpl">The server component.</typeparam>
		/// <param name="service">An application server component.</param>
		/// <param name="uriPath">The URL of the new component instance to create.</param>
		/// <returns>A new instance of the server component identified by the specified URL.</returns>
		public static TImpl CreateImpl<TImpl>(ImplBase service, string uriPath)
			where TImpl : ImplBase
		{
			// The new address is built from the existing service's server address, so the clone
			// always targets the same application server with a different path.
			var implUri = ImplFactoryHelper.GetImplUri(service.AppServerUri, uriPath);

			// Clone produces the new instance from the existing service and the new address,
			// rather than creating it from scratch through the factory.
			return service.Clone<TImpl>(implUri);
		}

		internal static void SetUpImpl(ImplBase impl, string submitUser, Func<bool, string> getAccessTokenFunc, Guid sessionId, Guid licenseTypeId, int operationTimeout)
		{
			// The session is always assigned, even when it is Guid.Empty.
			impl.SessionID = sessionId;

			// The token source is always assigned, so a null argument replaces any function
			// already on the proxy with null.
			impl.GetAccessTokenFunc = getAccessTokenFunc;

			// Guid.Empty means no license type was given, and the proxy's current LicenseType is
			// left as it is.
			if (licenseTypeId != Guid.Empty)
			{
				impl.LicenseType = licenseTypeId.ToString();
			}

			// Zero or a negative value leaves the proxy's existing operation timeout unchanged.
			if (operationTimeout > 0)
			{
				impl.SetOperationTimeout(TimeSpan.FromSeconds(operationTimeout));
			}

			// An on-behalf-of header is added only when a user name has visible characters. Null,
			// empty or whitespace-only values add no header.
			if (!string.IsNullOrWhiteSpace(submitUser))
			{
				var behalfOfTokenHeader = new OnBehalfOfToken { Username = submitUser };

				// The header goes on the proxy's request headers, so it is attached to the calls
				// that proxy makes on behalf of submitUser.
				impl.RequestHeaders.Add(behalfOfTokenHeader);
			}
		}

		/// <summary>
		/// This overload takes object, so it can be assigned to the helper's callback. The cast
		/// throws InvalidCastException if the helper passes anything that is not an ImplBase.
		/// </summary>
		private static void SetUpImpl(object impl, string submitUser, Func<bool, string> getAccessTokenFunc, Guid sessionId, Guid licenseTypeId, int operationTimeout)
		{
			SetUpImpl((ImplBase) impl, submitUser, getAccessTokenFunc, sessionId, licenseTypeId, operationTimeout);
		}

		#region Other stuff not patterned after the others for creating wcf objects. To be removed sometime later.

		[Obsolete("Use an overload of CreateImpl() that does not take WCF types as parameters.")]
		public static TImpl CreateImpl<TImpl>(Uri implUri, string submitUser, Guid sessionId, ClientCredentials credentials, int operationTimeout, Binding binding, EndpointIdentity endpointIdentity, Guid licenseTypeId, bool useCachedEntry, Func<bool, string> getAccessTokenFunc = null)
			where TImpl : ImplBase
		{
			// This forwards the WCF-typed arguments unchanged. Callers build the binding,
			// credentials and identity themselves.
			return ImplFactoryHelper.CreateImpl<TImpl>(implUri, submitUser, sessionId, credentials, operationTimeout, binding, endpointIdentity, licenseTypeId, useCachedEntry, getAccessTokenFunc);
		}

		[Obsolete("Use an overload of CreateImpl() that does not take WCF types as parameters.")]
		public static TImpl CreateImpl<TImpl>(EndpointAddress endpointAddress, Binding binding, ClientCredentials credentials, bool useCachedEntry, string submitUser, Guid sessionId, Guid licenseTypeId, int operationTimeout, Func<bool, string> getAccessTokenFunc = null)
			where TImpl : ImplBase
		{
			// This is the same forwarding as above, but with a ready-made endpoint address instead
			// of a URI and identity.
			return (TImpl) ImplFactoryHelper.CreateImpl<TImpl>(endpointAddress, binding, credentials, useCachedEntry, submitUser, sessionId, licenseTypeId, operationTimeout, getAccessTokenFunc);
		}

		[Obsolete("Use an overload of CreateImpl() that does not take WCF types as parameters.")]
		public static ImplBase CreateImpl(Type proxyType, EndpointAddress endpointAddress, Binding binding, ClientCredentials credentials, bool useCachedEntry, string submitUser, Guid sessionId, Guid licenseTypeId, int operationTimeout, Func<bool, string> getAccessTokenFunc = null)
		{
			// This is the non-generic form for callers that have the proxy type only at run time.
			// The result is narrowed to ImplBase.
			return (ImplBase) ImplFactoryHelper.CreateImpl(proxyType, endpointAddress, binding, credentials, useCachedEntry, submitUser, sessionId, licenseTypeId, operationTimeout, getAccessTokenFunc);
		}

		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.GetImplUri() instead.")]
		public static Uri GetImplUri(string appServerUrl, string implUriPath)
		{
			return ImplFactoryHelper.GetImplUri(appServerUrl, implUriPath);
		}

		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.GetCustomBinding() instead.")]
		public static CustomBinding GetCustomBinding(Uri serverUri, string bindingName, int? closeTimeout = null, int? openTimeout = null)
		{
			return ImplFactoryHelper.GetCustomBinding(serverUri, bindingName, closeTimeout, openTimeout);
		}

		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.CreateCustomBinding() instead.")]
		public static CustomBinding CreateCustomBinding(string appServerUrl, string bindingName, int? closeTimeout)
		{
			return ImplFactoryHelper.CreateCustomBinding(appServerUrl, bindingName, closeTimeout);
		}

		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.GetEndpointIdentity() instead.")]
		public static EndpointIdentity GetEndpointIdentity(string dnsEndpointIdentity, CustomBinding binding)
		{
			return ImplFactoryHelper.GetEndpointIdentity(dnsEndpointIdentity, binding);
		}

		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.GetCredentials() instead.")]
		public static ClientCredentials GetCredentials(string bindingName, string userId, string password, bool validateWcfCertificate)
		{
			return ImplFactoryHelper.GetCredentials(bindingName, userId, password, validateWcfCertificate);
		}

		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.GetEndpointAddress() instead.")]
		public static EndpointAddress GetEndpointAddress(Uri uriPath, EndpointIdentity endpointIdentity)
		{
			return ImplFactoryHelper.GetEndpointAddress(uriPath, endpointIdentity);
		}

		/// <summary>
		/// Func delegate for for resolving a custom binding that no longer requires a reference to Ice.Lib.
		/// </summary>
		[Obsolete("Use Ice.Shared.Wcf.Channels.ImplFactoryHelper.ResolveCustomBindingFunc instead.")]
		public static Func<CustomBinding> ResolveCustomBindingFunc
		{
			// This property stores nothing itself. Reading and writing both go straight to the
			// helper's value, so a change made through either class is seen by both.
			get => ImplFactoryHelper.ResolveCustomBindingFunc;
			set => ImplFactoryHelper.ResolveCustomBindingFunc = value;
		}

		#endregion
	}
}
