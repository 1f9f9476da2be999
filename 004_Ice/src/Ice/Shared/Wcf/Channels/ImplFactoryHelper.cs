using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

using Ice.Shared.Wcf.StandardBindings;

namespace Ice.Shared.Wcf.Channels
{
	/// <summary>
	/// Builds the client proxies (impls) of the application server services: the binding from
	/// its name and the server address, the endpoint address of a service, the credentials,
	/// and the proxy object itself.
	/// </summary>
	public static class ImplFactoryHelper
	{
		private const string ServiceExtension = ".svc";
		private const int MaxMessageSize = int.MaxValue;
		private const string BindingNamespace = "http://tempuri.org/";

		private static readonly ConcurrentDictionary<string, CustomBinding> bindings = new ConcurrentDictionary<string, CustomBinding>();

		/// <summary>
		/// Called for every proxy created, with the proxy, the submit user, the access token
		/// function, the session id, the licence type id and the operation timeout in seconds.
		/// </summary>
		public static Action<object, string, Func<bool, string>, Guid, Guid, int> SetUpImpl { get; set; }

		/// <summary>
		/// Resolves the binding for a binding name that is none of the standard names.
		/// </summary>
		public static Func<CustomBinding> ResolveCustomBindingFunc { get; set; }

		/// <summary>
		/// Creates a proxy of proxyType for the service at implUriPath on the application server.
		/// </summary>
		public static object CreateImpl(Type proxyType, string implUriPath, string appServerUrl, string submitUser, string bindingName, Guid sessionId, string userId, string password, int operationTimeout, bool validateWcfCertificate, string dnsIdentity, Guid licenseTypeId, bool useCachedEntry = true, int? closeTimeout = null, int? openTimeout = null, Func<bool, string> getAccessTokenFunc = null)
		{
			var implUri = GetImplUri(appServerUrl, implUriPath);
			var binding = GetCustomBinding(implUri, bindingName, closeTimeout, openTimeout);
			var endpointIdentity = GetEndpointIdentity(dnsIdentity, binding);
			var credentials = GetCredentials(bindingName, userId, password, validateWcfCertificate);
			var endpointAddress = GetEndpointAddress(implUri, endpointIdentity);

			return CreateImpl(proxyType, endpointAddress, binding, credentials, useCachedEntry, submitUser, sessionId, licenseTypeId, operationTimeout, getAccessTokenFunc);
		}

		public static TImpl CreateImpl<TImpl>(Uri implUri, string submitUser, Guid sessionId, ClientCredentials credentials, int operationTimeout, Binding binding, EndpointIdentity endpointIdentity, Guid licenseTypeId, bool useCachedEntry, Func<bool, string> getAccessTokenFunc = null)
			where TImpl : class
		{
			var endpointAddress = GetEndpointAddress(implUri, endpointIdentity);
			return CreateImpl<TImpl>(endpointAddress, binding, credentials, useCachedEntry, submitUser, sessionId, licenseTypeId, operationTimeout, getAccessTokenFunc);
		}

		public static TImpl CreateImpl<TImpl>(EndpointAddress endpointAddress, Binding binding, ClientCredentials credentials, bool useCachedEntry, string submitUser, Guid sessionId, Guid licenseTypeId, int operationTimeout, Func<bool, string> getAccessTokenFunc = null)
			where TImpl : class
		{
			return (TImpl)CreateImpl(typeof(TImpl), endpointAddress, binding, credentials, useCachedEntry, submitUser, sessionId, licenseTypeId, operationTimeout, getAccessTokenFunc);
		}

		/// <summary>
		/// Creates the proxy through its (EndpointAddress, Binding, ClientCredentials, bool)
		/// constructor and hands it to SetUpImpl.
		/// </summary>
		public static object CreateImpl(Type proxyType, EndpointAddress endpointAddress, Binding binding, ClientCredentials credentials, bool useCachedEntry, string submitUser, Guid sessionId, Guid licenseTypeId, int operationTimeout, Func<bool, string> getAccessTokenFunc = null)
		{
			if (proxyType == null)
			{
				throw new ArgumentNullException(nameof(proxyType));
			}

			var constructor = proxyType.GetConstructor(new[] { typeof(EndpointAddress), typeof(Binding), typeof(ClientCredentials), typeof(bool) });
			if (constructor == null)
			{
				throw new MissingMethodException(proxyType.FullName, ".ctor(EndpointAddress, Binding, ClientCredentials, bool)");
			}

			var impl = constructor.Invoke(new object[] { endpointAddress, binding, credentials, useCachedEntry });
			SetUpImpl?.Invoke(impl, submitUser, getAccessTokenFunc, sessionId, licenseTypeId, operationTimeout);
			return impl;
		}

		/// <summary>
		/// The address of a service: the application server URL, a "/" and the service's
		/// relative path, ending in ".svc".
		/// </summary>
		public static Uri GetImplUri(string appServerUrl, string implUriPath)
		{
			if (string.IsNullOrWhiteSpace(appServerUrl))
			{
				throw new ArgumentException("The application server URL is empty.", nameof(appServerUrl));
			}

			var path = (implUriPath ?? string.Empty).Trim().TrimStart('/');
			if (!path.EndsWith(ServiceExtension, StringComparison.OrdinalIgnoreCase))
			{
				path += ServiceExtension;
			}

			return new Uri(appServerUrl.Trim().TrimEnd('/') + "/" + path);
		}

		/// <summary>
		/// Returns the binding for the server address and binding name; one binding object is
		/// kept per scheme, name and timeouts, so proxies built alike share channel entries.
		/// </summary>
		public static CustomBinding GetCustomBinding(Uri serverUri, string bindingName, int? closeTimeout = null, int? openTimeout = null)
		{
			if (serverUri == null)
			{
				throw new ArgumentNullException(nameof(serverUri));
			}

			var standardName = BindingName.Find(bindingName);
			if (standardName == null)
			{
				return ResolveNonStandardBinding(bindingName);
			}

			var key = string.Join("|", serverUri.Scheme, standardName, closeTimeout, openTimeout);
			return bindings.GetOrAdd(key, k => BuildBinding(serverUri.Scheme, standardName, closeTimeout, openTimeout));
		}

		/// <summary>
		/// Builds a new binding for the application server URL and binding name.
		/// </summary>
		public static CustomBinding CreateCustomBinding(string appServerUrl, string bindingName, int? closeTimeout)
		{
			var standardName = BindingName.Find(bindingName);
			if (standardName == null)
			{
				return ResolveNonStandardBinding(bindingName);
			}

			return BuildBinding(new Uri(appServerUrl).Scheme, standardName, closeTimeout, null);
		}

		/// <summary>
		/// A binding name that is none of the standard ones: the resolver's binding when one is set.
		/// </summary>
		private static CustomBinding ResolveNonStandardBinding(string bindingName)
		{
			if (ResolveCustomBindingFunc != null)
			{
				return ResolveCustomBindingFunc();
			}

			throw new ArgumentException("Unknown binding name: " + bindingName, nameof(bindingName));
		}

		/// <summary>
		/// The DNS identity the server certificate must carry, or null when none is given.
		/// </summary>
		public static EndpointIdentity GetEndpointIdentity(string dnsEndpointIdentity, CustomBinding binding)
		{
			if (string.IsNullOrWhiteSpace(dnsEndpointIdentity))
			{
				return null;
			}

			return EndpointIdentity.CreateDnsIdentity(dnsEndpointIdentity.Trim());
		}

		/// <summary>
		/// The client credentials for the binding: the Windows account (or the given Windows user)
		/// for single sign-on bindings, none for token bindings, else the user name and password.
		/// When validateWcfCertificate is false the server certificate is not checked.
		/// </summary>
		public static ClientCredentials GetCredentials(string bindingName, string userId, string password, bool validateWcfCertificate)
		{
			var credentials = new ClientCredentials();

			if (BindingName.IsSingleSignOn(bindingName))
			{
				credentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Impersonation;
				if (!string.IsNullOrEmpty(userId))
				{
					credentials.Windows.ClientCredential = CreateNetworkCredential(userId, password);
				}
			}
			else if (!BindingName.IsAzure(bindingName) && !BindingName.IsIdP(bindingName))
			{
				credentials.UserName.UserName = userId;
				credentials.UserName.Password = password;

				var name = BindingName.Find(bindingName);
				if (name == BindingName.UsernameWindowsChannel || name == BindingName.TcpBinaryUsernameWindowsChannel)
				{
					credentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Identification;
				}
			}

			if (!validateWcfCertificate)
			{
				credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
				credentials.ServiceCertificate.Authentication.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
			}

			return credentials;
		}

		public static EndpointAddress GetEndpointAddress(Uri uriPath, EndpointIdentity endpointIdentity)
		{
			return endpointIdentity == null ? new EndpointAddress(uriPath) : new EndpointAddress(uriPath, endpointIdentity);
		}

		private static NetworkCredential CreateNetworkCredential(string userId, string password)
		{
			int slash = userId.IndexOf('\\');
			if (slash > 0)
			{
				return new NetworkCredential(userId.Substring(slash + 1), password, userId.Substring(0, slash));
			}

			return new NetworkCredential(userId, password);
		}

		/// <summary>
		/// Builds the binding: [security] [stream upgrade] encoding transport. The encoding is
		/// binary for the "Binary" names and text otherwise; the transport follows the URL scheme
		/// (net.tcp, https or http).
		/// </summary>
		private static CustomBinding BuildBinding(string scheme, string bindingName, int? closeTimeout, int? openTimeout)
		{
			bool tcp = string.Equals(scheme, Uri.UriSchemeNetTcp, StringComparison.OrdinalIgnoreCase);
			bool https = string.Equals(scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
			bool binary = bindingName.IndexOf("Binary", StringComparison.Ordinal) >= 0;
			bool windows = BindingName.IsSingleSignOn(bindingName);

			var elements = new List<BindingElement>();

			// Message security
			if (bindingName == BindingName.UsernameSslChannel || bindingName == BindingName.HttpBinaryUsernameSslChannel || bindingName == BindingName.TcpBinaryUsernameSslChannel)
			{
				elements.Add(SecurityBindingElement.CreateUserNameForCertificateBindingElement());
			}
			else if (bindingName == BindingName.UsernameWindowsChannel || bindingName == BindingName.TcpBinaryUsernameWindowsChannel)
			{
				var security = SecurityBindingElement.CreateSspiNegotiationBindingElement();
				security.EndpointSupportingTokenParameters.SignedEncrypted.Add(new System.ServiceModel.Security.Tokens.UserNameSecurityTokenParameters());
				elements.Add(security);
			}
			else if (bindingName == BindingName.Windows && !tcp && !https)
			{
				elements.Add(SecurityBindingElement.CreateSspiNegotiationBindingElement());
			}
			else if (bindingName == BindingName.HttpsBinaryUsernameChannel || bindingName == BindingName.HttpsOffloadBinaryUserNameChannel)
			{
				// User name over the transport. With SSL offloading the server side sees plain
				// HTTP; the user name then goes as a message header only.
				if (https)
				{
					elements.Add(SecurityBindingElement.CreateUserNameOverTransportBindingElement());
				}
			}

			// Stream upgrade for net.tcp
			if (tcp && windows)
			{
				elements.Add(new WindowsStreamSecurityBindingElement());
			}

			// Encoding
			if (binary)
			{
				var encoding = new BinaryMessageEncodingBindingElement();
				encoding.ReaderQuotas.MaxArrayLength = MaxMessageSize;
				encoding.ReaderQuotas.MaxStringContentLength = MaxMessageSize;
				encoding.ReaderQuotas.MaxBytesPerRead = MaxMessageSize;
				encoding.ReaderQuotas.MaxDepth = 128;
				elements.Add(encoding);
			}
			else
			{
				var encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, System.Text.Encoding.UTF8);
				encoding.ReaderQuotas.MaxArrayLength = MaxMessageSize;
				encoding.ReaderQuotas.MaxStringContentLength = MaxMessageSize;
				encoding.ReaderQuotas.MaxBytesPerRead = MaxMessageSize;
				encoding.ReaderQuotas.MaxDepth = 128;
				elements.Add(encoding);
			}

			// Transport
			TransportBindingElement transport;
			if (tcp)
			{
				transport = new TcpTransportBindingElement { MaxReceivedMessageSize = MaxMessageSize, MaxBufferSize = MaxMessageSize };
			}
			else if (https)
			{
				var httpsTransport = new HttpsTransportBindingElement { MaxReceivedMessageSize = MaxMessageSize, MaxBufferSize = MaxMessageSize };
				if (windows)
				{
					httpsTransport.AuthenticationScheme = AuthenticationSchemes.Negotiate;
				}

				transport = httpsTransport;
			}
			else
			{
				transport = new HttpTransportBindingElement { MaxReceivedMessageSize = MaxMessageSize, MaxBufferSize = MaxMessageSize };
			}

			elements.Add(transport);

			// The elements are given to the constructor, so the binding's scheme is known from the
			// start (some runtimes read it only there).
			var binding = new CustomBinding(bindingName, BindingNamespace, elements.ToArray());

			if (closeTimeout.HasValue)
			{
				binding.CloseTimeout = TimeSpan.FromMilliseconds(closeTimeout.Value);
			}

			if (openTimeout.HasValue)
			{
				binding.OpenTimeout = TimeSpan.FromMilliseconds(openTimeout.Value);
			}

			return binding;
		}
	}
}
