using System;
using System.Linq;
using System.ServiceModel.Channels;

namespace Ice.Shared.Wcf.StandardBindings
{
	/// <summary>
	/// The names of the standard client bindings (the binding name a configuration file carries)
	/// and the checks that tell which kind of authentication and transport a name or a binding uses.
	/// </summary>
	public static class BindingName
	{
		/// <summary>HTTP, text encoding, user name credentials secured by the server certificate.</summary>
		public const string UsernameSslChannel = "UsernameSslChannel";
		/// <summary>HTTP, text encoding, Windows credentials.</summary>
		public const string Windows = "Windows";
		/// <summary>HTTP, text encoding, user name credentials secured by Windows negotiation.</summary>
		public const string UsernameWindowsChannel = "UsernameWindowsChannel";
		/// <summary>net.tcp, binary encoding, user name credentials secured by the server certificate.</summary>
		public const string TcpBinaryUsernameSslChannel = "TcpBinaryUsernameSslChannel";
		/// <summary>net.tcp, binary encoding, Windows credentials.</summary>
		public const string TcpBinaryWindowsChannel = "TcpBinaryWindowsChannel";
		/// <summary>net.tcp, binary encoding, user name credentials secured by Windows negotiation.</summary>
		public const string TcpBinaryUsernameWindowsChannel = "TcpBinaryUsernameWindowsChannel";
		/// <summary>HTTP, binary encoding, user name credentials secured by the server certificate.</summary>
		public const string HttpBinaryUsernameSslChannel = "HttpBinaryUsernameSslChannel";
		/// <summary>HTTPS, binary encoding, Windows credentials.</summary>
		public const string HttpsBinaryWindowsChannel = "HttpsBinaryWindowsChannel";
		/// <summary>HTTPS, binary encoding, user name credentials over the transport.</summary>
		public const string HttpsBinaryUsernameChannel = "HttpsBinaryUsernameChannel";
		/// <summary>Binary encoding, user name credentials; SSL ends in front of the server, so the transport may be plain.</summary>
		public const string HttpsOffloadBinaryUserNameChannel = "HttpsOffloadBinaryUserNameChannel";
		/// <summary>HTTPS, binary encoding, Azure AD access token header.</summary>
		public const string HttpsBinaryAzureChannel = "HttpsBinaryAzureChannel";
		/// <summary>HTTPS, binary encoding, identity provider access token header.</summary>
		public const string HttpsBinaryIdpChannel = "HttpsBinaryIdpChannel";
		/// <summary>Binary encoding, Azure AD access token header; SSL ends in front of the server.</summary>
		public const string HttpsOffloadBinaryAzureChannel = "HttpsOffloadBinaryAzureChannel";
		/// <summary>Binary encoding, identity provider access token header; SSL ends in front of the server.</summary>
		public const string HttpsOffloadBinaryIdpChannel = "HttpsOffloadBinaryIdpChannel";

		/// <summary>
		/// Every standard binding name.
		/// </summary>
		internal static readonly string[] All =
		{
			UsernameSslChannel, Windows, UsernameWindowsChannel,
			TcpBinaryUsernameSslChannel, TcpBinaryWindowsChannel, TcpBinaryUsernameWindowsChannel,
			HttpBinaryUsernameSslChannel, HttpsBinaryWindowsChannel, HttpsBinaryUsernameChannel, HttpsOffloadBinaryUserNameChannel,
			HttpsBinaryAzureChannel, HttpsBinaryIdpChannel, HttpsOffloadBinaryAzureChannel, HttpsOffloadBinaryIdpChannel,
		};

		/// <summary>
		/// Returns the standard name that matches bindingName, ignoring case, or null when it is none of them.
		/// </summary>
		internal static string Find(string bindingName)
		{
			return All.FirstOrDefault(name => string.Equals(name, bindingName?.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// True for the bindings that log on with an Azure AD token.
		/// </summary>
		public static bool IsAzure(string bindingName)
		{
			var name = Find(bindingName);
			return name == HttpsBinaryAzureChannel || name == HttpsOffloadBinaryAzureChannel;
		}

		/// <summary>
		/// True for the bindings that log on with the Windows account (single sign-on).
		/// </summary>
		public static bool IsSingleSignOn(string bindingName)
		{
			var name = Find(bindingName);
			return name == Windows || name == TcpBinaryWindowsChannel || name == HttpsBinaryWindowsChannel;
		}

		/// <summary>
		/// True for the bindings that log on with an identity provider token.
		/// </summary>
		public static bool IsIdP(string bindingName)
		{
			var name = Find(bindingName);
			return name == HttpsBinaryIdpChannel || name == HttpsOffloadBinaryIdpChannel;
		}

		/// <summary>
		/// True for the bindings whose server is checked by an SSL certificate, either in the
		/// message security or in the HTTPS transport.
		/// </summary>
		public static bool IsSsl(string bindingName)
		{
			var name = Find(bindingName);
			return name != null && (name.EndsWith("SslChannel", StringComparison.Ordinal) || name.StartsWith("Https", StringComparison.Ordinal));
		}

		/// <summary>
		/// True when the binding checks the server by a certificate: an HTTPS transport, an SSL
		/// stream upgrade or message security with a certificate.
		/// </summary>
		public static bool IsSslUsed(CustomBinding customBinding)
		{
			if (customBinding == null)
			{
				return false;
			}

			return customBinding.Elements.Find<HttpsTransportBindingElement>() != null
				|| customBinding.Elements.Find<SslStreamSecurityBindingElement>() != null
				|| customBinding.Elements.Find<SymmetricSecurityBindingElement>() != null
				|| customBinding.Elements.Find<AsymmetricSecurityBindingElement>() != null;
		}

		/// <summary>
		/// True when nothing in the binding protects what is sent: a plain HTTP or TCP transport
		/// with neither message security nor a secure stream upgrade.
		/// </summary>
		public static bool IsInsecureTransport(CustomBinding customBinding)
		{
			if (customBinding == null)
			{
				return false;
			}

			var transport = customBinding.Elements.Find<TransportBindingElement>();
			if (transport == null || transport is HttpsTransportBindingElement)
			{
				return false;
			}

			if (customBinding.Elements.Find<SslStreamSecurityBindingElement>() != null
				|| customBinding.Elements.Find<WindowsStreamSecurityBindingElement>() != null
				|| customBinding.Elements.Find<SymmetricSecurityBindingElement>() != null
				|| customBinding.Elements.Find<AsymmetricSecurityBindingElement>() != null)
			{
				return false;
			}

			return true;
		}
	}
}
