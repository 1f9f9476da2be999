/*
 * Classifies a binding name into an authentication mode and lists the binding names offered for
 * selection, using BindingName for both.
 */
using Ice.Security;
using Ice.Shared.Wcf.StandardBindings;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brironix.ServiceModel.Wcf.Security
{
	internal class AuthenticationWcf : IAuthentication
	{
		/// <summary>
		/// The three Is methods each compare against the single mode GetMode returns, so a name
		/// counts as at most one mode.
		/// </summary>
		public bool IsAzureAD(string modeName)
		{
			return GetMode(modeName) == AuthenticationMode.AzureAD;
		}

		public bool IsIdP(string modeName)
		{
			return GetMode(modeName) == AuthenticationMode.IdentityProvider;
		}

		public bool IsWindows(string modeName)
		{
			return GetMode(modeName) == AuthenticationMode.Windows;
		}

		/// <summary>
		/// Checks run in a fixed order: Windows first, then AzureAD, then IdentityProvider. A name
		/// matching several checks takes the first match, anything matching none is Basic, and
		/// Token is never returned.
		/// </summary>
		public AuthenticationMode GetMode(string modeName)
		{
			if (BindingName.IsSingleSignOn(modeName))
			{
				return AuthenticationMode.Windows;
			}

			if (BindingName.IsAzure(modeName))
			{
				return AuthenticationMode.AzureAD;
			}

			if (BindingName.IsIdP(modeName))
			{
				return AuthenticationMode.IdentityProvider;
			}

			return AuthenticationMode.Basic;
		}

		/// <summary>
		/// Returns the same text as GetModeName. Values outside the listed enum members throw
		/// InvalidEnumArgumentException.
		/// </summary>
		public string GetModeDescription(AuthenticationMode authenticationMode)
		{
			return GetModeName(authenticationMode);
		}

		public string GetModeName(AuthenticationMode authenticationMode)
		{
			switch (authenticationMode)
			{
				case (AuthenticationMode.AzureAD):
					return nameof(AuthenticationMode.AzureAD);

				case (AuthenticationMode.Basic):
					return nameof(AuthenticationMode.Basic);

				case (AuthenticationMode.IdentityProvider):
					return nameof(AuthenticationMode.IdentityProvider);

				case (AuthenticationMode.Token):
					return nameof(AuthenticationMode.Token);

				case (AuthenticationMode.Windows):
					return nameof(AuthenticationMode.Windows);

				default:
					throw new InvalidEnumArgumentException(nameof(authenticationMode), (int)authenticationMode, typeof(AuthenticationMode));
			}
		}

		/// <summary>
		/// Names come in a fixed order: https bindings, then offload bindings, then the http and
		/// plain bindings, with TCP last. includeIdP and includeAzureAD each add two names, and
		/// includeTcpBinary adds three. With all flags false the list has 7 names; with all true it
		/// has 14.
		/// </summary>
		public IEnumerable<string> GetModeNames(bool includeIdP, bool includeToken, bool includeAzureAD, bool includeTcpBinary)
		{
			var retList = new List<string>();
			retList.Add(BindingName.HttpsBinaryUsernameChannel);
			retList.Add(BindingName.HttpsBinaryWindowsChannel);
			if (includeAzureAD)
			{
				retList.Add(BindingName.HttpsBinaryAzureChannel);
			}
			if (includeIdP)
			{
				retList.Add(BindingName.HttpsBinaryIdpChannel);
			}
			retList.Add(BindingName.HttpsOffloadBinaryUserNameChannel);
			if (includeAzureAD)
			{
				retList.Add(BindingName.HttpsOffloadBinaryAzureChannel);
			}
			if (includeIdP)
			{
				retList.Add(BindingName.HttpsOffloadBinaryIdpChannel);
			}
			retList.Add(BindingName.HttpBinaryUsernameSslChannel);
			retList.Add(BindingName.UsernameWindowsChannel);
			retList.Add(BindingName.UsernameSslChannel);
			retList.Add(BindingName.Windows);
			if (includeTcpBinary)
			{
				retList.Add(BindingName.TcpBinaryUsernameWindowsChannel);
			}
			if (includeTcpBinary)
			{
				retList.Add(BindingName.TcpBinaryUsernameSslChannel);
			}
			if (includeTcpBinary)
			{
				retList.Add(BindingName.TcpBinaryWindowsChannel);
			}
			return retList;
		}
	}
}
